using UnityEngine;

/// <summary>
/// Contains logic concerning road lanes
/// </summary>
public static class RoadLanes {

    /// <summary>
    /// Can be modified if a road has more lanes
    /// </summary>
    public static int numberOfLanes = 3;

    /// <summary>
    /// Can be modified if a road has a different width
    /// </summary>
    public static float roadWidth = 15.5f;

    /// <summary>
    /// The width that cars can descent from their road-center progress value before colliding with the other side of the road
    /// </summary>
    public static float collisionWidth = 14.5f;

    /// <summary>
    /// The distance from the road beginpoint where two cars will collide when facing each other
    /// </summary>
    public static float opposingLaneOffset = 5.2f;

    /// <summary>
    /// The width of a single road lane
    /// </summary>
    public static float laneWidth { get { return roadWidth / numberOfLanes; } }

    /// <summary>
    /// Gets a random valid lane
    /// </summary>
    public static LanePosition GetRandomLane() {
        // The integer overload of Random.Range excludes the max, so this gives 0 to numberOfLanes
        // - 1.
        int laneInt = Random.Range( 0, numberOfLanes );
        return (LanePosition)laneInt;
    }

    /// <summary>
    /// Gets a random valid lane except the passed lane
    /// </summary>
    public static LanePosition GetRandomLane(LanePosition lastLane) {
        // Requires numberOfLanes >= 2 and lastLane in 0..numberOfLanes-1; otherwise the loop
        // writes past the end of validLanes.
        int alwaysValidLane = (int)lastLane;

        int[] validLanes = new int[numberOfLanes - 1];
        int validLaneHelper = 0;

        for (int i = 0; i < numberOfLanes; i++) {
            if (i == alwaysValidLane)
                continue;

            validLanes[validLaneHelper] = i;
            validLaneHelper++;
        }

        return (LanePosition)Utils.PickRandom( validLanes );
    }

    /// <summary>
    /// Calculates the lane center for a car on the same road, but facing in the opposite direction
    /// </summary>
    public static float GetLaneCenterForOpposingLane(LanePosition lanePos){
        float laneOffset = GetLaneCenterForLane( lanePos );
        // Lane 0 with defaults: -5.167 + 15.5 + 5.2 = 15.533.
        return laneOffset + roadWidth + opposingLaneOffset;
    }

    /// <summary>
    /// Calculates the offset of a lane relative to the road
    /// </summary>
    /// <returns>The absolute offset from the road center</returns>
    public static float GetLaneCenterForLane(LanePosition lanePos){
        // Lanes run left to right from -roadWidth / 2. With defaults laneWidth is 5.167, so lane 1
        // gives -7.75 + 5.167 + 2.583 = 0.
        float laneOffset = ((int)lanePos) * laneWidth;
        float laneCenter = (laneOffset + laneWidth / 2) ;

        return -roadWidth / 2 + laneCenter;
    }
    
    /// <summary>
    /// Returns the lane position for a road relative offset
    /// </summary>
    public static LanePosition GetLaneForPosition(float laneOffset){
        float normalizedOffset = -roadWidth / 2;
        float translatedOffset = laneOffset - normalizedOffset;
        // Offset 0 with defaults gives 7.75 / 5.167 = 1.5, floored to lane 1. Offsets outside the
        // road give a negative index or one >= numberOfLanes, and the cast does not clamp them.
        float laneIndex = Mathf.Floor( translatedOffset / laneWidth );

        return (LanePosition)laneIndex;
    }
}
