/*
 * Unlocks when offset plus the vehicles overtaken in this race reach threshold. On GAME_ENDED, a
 * persistent achievement first adds the race's count to offset, and the list is then cleared, so
 * progress builds up across races. For example, with threshold 5, three overtakes in one race
 * leave offset 3, and two more in the next race unlock it. A non-persistent achievement is also
 * reset by the base class.
 */
using System.Collections.Generic;
using UnityEngine;

public class OvertakingAchievement : Achievement {
    /// <summary>
    /// Defaults to 0, which makes the very first overtake unlock the achievement.
    /// </summary>
    public int threshold;
    private int offset = 0;

    List<GameObject> overtaken = new List<GameObject>();

    public bool completed {
        get {
            return offset + overtaken.Count >= threshold;
        }
    }

    protected override void Initalize()  {
        base.Initalize();
        RaceEvents.onVehicleOvertaken += OnVehicleOvertaken;
        RaceEvents.onGeneralEvent += OnGeneralEvent;
    }

    public void SetOffset(int offset) {
        this.offset = offset;
    }

    public void OnVehicleOvertaken(GameObject vehicle, float timestamp) {
        overtaken.Add(vehicle);

        if (completed) {
            AchievementUnlocked();
        }
    }

    private void OnGeneralEvent(RaceEvents.EventType eventType, float timestamp) {
        if (eventType == RaceEvents.EventType.GAME_ENDED) {
            if (persistent) {
                offset += overtaken.Count;
            }
            overtaken.Clear();
        }
    }

    protected override void OnReset() {
        offset = 0;
        overtaken.Clear();
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        RaceEvents.onVehicleOvertaken -= OnVehicleOvertaken;
        RaceEvents.onGeneralEvent -= OnGeneralEvent;
    }
}
