/*
 * Unlocks once boost time reaches threshold seconds. The component is enabled only while boosting,
 * so Update counts only boost time. For a non-persistent achievement the count resets whenever a
 * boost stops, so with the default 15 the boost must last 15 s in one go. A persistent one adds up
 * across boosts until a game end or quit calls OnReset directly.
 */
using UnityEngine;

public class BoostingAchievement : Achievement {

    public float threshold = 15f;
    private float boostTime = 0;

    public bool completed {
        get {
            return boostTime >= threshold;
        }
    }
    
    protected override void Initalize() {
        base.Initalize();
        // Starts disabled so Update counts nothing before the first boost.
        enabled = false;

        RaceEvents.onBoostChange += OnBoostStatusChanged;
        RaceEvents.onGeneralEvent += OnGeneralStatusChanged;
    }

    public void OnBoostStatusChanged(bool boosting, float timestamp) {
        enabled = boosting;

        if (!boosting && !persistent) {
            boostTime = 0;
        }
    }

    public void OnGeneralStatusChanged(RaceEvents.EventType eventType, float timestamp) {
        if (eventType == RaceEvents.EventType.GAME_ENDED ||
            eventType == RaceEvents.EventType.GAME_QUIT) {

            OnReset();
        }
    }

	private void Update() {
        boostTime += Time.deltaTime;
        // Still called every boosting frame after the unlock, but the base guard makes those calls
        // do nothing.
        if (completed) {
            AchievementUnlocked();
        }
	}

    protected override void OnReset() {
        boostTime = 0;
        enabled = false;
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        RaceEvents.onBoostChange -= OnBoostStatusChanged;
        RaceEvents.onGeneralEvent -= OnGeneralStatusChanged;
    }
}
