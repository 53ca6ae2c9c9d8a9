/*
 * A plain object that subscribes to race events when constructed. It logs the level and vehicle
 * names on GAME_START and the rounded play time on GAME_ENDED; a quit or reset only clears the
 * start stamp.
 */
using UnityEngine;

public class RegisterGameAnalytics {

    private float startStamp = 0.0f;

    public RegisterGameAnalytics() {
        RaceEvents.onGeneralEvent += OnStateChange;
    }

    private void OnStateChange(RaceEvents.EventType state, float timeStamp) {
        if (state == RaceEvents.EventType.GAME_START) {
            // When nothing has been selected, default-constructed info objects stand in, so their
            // default name is what gets logged.
            LevelInfo levelInfo = LevelSelection.selectedLevel ?? new LevelInfo();
            VehicleInfo vehicleInfo = VehicleSelection.selectedVehicle ?? new VehicleInfo();

            PelbevikAnalytics.SaveEvent(PelbevikAnalytics.Categories.GameEvent, "LevelStarted", levelInfo.name);
            PelbevikAnalytics.SaveEvent(PelbevikAnalytics.Categories.GameEvent, "GameStarted", vehicleInfo.name);

            startStamp = timeStamp;
        }
        else if (state == RaceEvents.EventType.GAME_ENDED) {
            // Seconds from the last start, rounded to the nearest whole number; for example, a
            // start at 12.4 and an end at 96.0 give 83.6, logged as 84. With no start recorded,
            // the stamp is 0 and the whole timestamp is logged.
            int duration = Mathf.RoundToInt(timeStamp - startStamp);
            PelbevikAnalytics.SaveEvent(PelbevikAnalytics.Categories.GameEvent, "GameEnded", "ended after: ", duration);
            
            startStamp = 0;
        }
        else if (state == RaceEvents.EventType.GAME_QUIT || state == RaceEvents.EventType.GAME_RESET) {
            startStamp = 0;
        }
    }
}
