/*
 * Unlocks when the player goes threshold seconds without a collision of one of the listed types.
 * Timing starts at GAME_START, and each matching collision restarts it and sets offset back to 0.
 * Before GAME_START, and after OnReset, lastCollision is positive infinity, so the elapsed time is
 * negative infinity and nothing can unlock.
 */
using System;
using UnityEngine;

public class CleanAchievement : Achievement {

    private int offset = 0;

    /// <summary>
    /// With the default empty array, no collision ever restarts the timer.
    /// </summary>
    public RaceEvents.CollisionType[] collisionTypes = new RaceEvents.CollisionType[0];
    public int threshold = 60;

    /// <summary>
    /// Infinity makes the elapsed time negative until GAME_START sets a real start.
    /// </summary>
    private float lastCollision = float.PositiveInfinity;

    public bool completed {
        get {
            // Adds offset to the elapsed seconds; for example, offset 20 with a start at t = 10
            // and threshold 60 becomes true at t = 50.
            return offset + (Time.time - lastCollision) >= threshold;
        }
    }


    protected override void Initalize() {
        base.Initalize();

        RaceEvents.onPlayerCollision += OnPlayerCollision;
        RaceEvents.onGeneralEvent += OnGeneralEvent;
    }

    public void SetOffset(int offset) {
        this.offset = offset;
    }

    public void OnPlayerCollision(RaceEvents.CollisionType collisionType, GameObject collisionObject, float timestamp) {
        if (Array.IndexOf(collisionTypes, collisionType) > -1) {
            offset = 0;
            lastCollision = timestamp;
        }
    }

    private void Update() {
        CheckCompletion(Time.time);
    }

    private void CheckCompletion(float timestamp) {
        float time = timestamp - lastCollision;
        // Unlocking uses the elapsed time alone and a strict comparison: with a start at t = 10
        // and threshold 60, it fires on the first frame after t = 70.
        if (time > threshold) {
            AchievementUnlocked();
        }
    }

    public void OnGeneralEvent(RaceEvents.EventType type, float timestamp) {
        if (type == RaceEvents.EventType.GAME_START) {
            lastCollision = timestamp;
        }
    }

    protected override void OnReset() {
        offset = 0;
        lastCollision = float.PositiveInfinity;
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        RaceEvents.onPlayerCollision -= OnPlayerCollision;
        RaceEvents.onGeneralEvent -= OnGeneralEvent;
    }
}
