/*
 * Unlocks when offset plus the matching collisions recorded since the last reset reach threshold.
 * Every matching collision is stored, so hitting the same object twice counts twice. For example,
 * with threshold 10 and offset 4, the sixth matching collision unlocks it. For a non-persistent
 * achievement, the base class clears the count at game end, quit or reset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CollisionAchievement : Achievement
{
    private int offset = 0;

    public RaceEvents.CollisionType[] collisionTypes = new RaceEvents.CollisionType[0];
    public int threshold = 10;

    private List<GameObject> collisions = new List<GameObject>();

    public bool completed {
        get {
            return offset + collisions.Count >= threshold;
        }
    }
    

    protected override void Initalize() {
        base.Initalize();

        RaceEvents.onPlayerCollision += OnPlayerCollision;
    }

    public void SetOffset(int offset) {
        this.offset = offset;
    }

    public void OnPlayerCollision(RaceEvents.CollisionType collisionType, GameObject collisionObject, float timestamp) {
        if (Array.IndexOf(collisionTypes, collisionType) > -1) {
            collisions.Add(collisionObject);

            if (completed) {
                AchievementUnlocked();
            }
        }
    }
    
    protected override void OnReset() {
        offset = 0;
        collisions.Clear();
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        RaceEvents.onPlayerCollision -= OnPlayerCollision;
    }
}
