/*
 * Builds a road as a chain of pooled segments along one axis and keeps the chain at numSegments
 * long. Start waits for the SegmentPool, takes numSegments from the override entry that matches
 * the current quality preset, then lays the first segment at roadBeginPos and chains each later
 * one at its predecessor's end point. A segment that leaves range calls DeactivateSegment, which
 * removes it, appends a replacement after the last segment and returns it to the pool.
 * totalMetersPaved is passed to the pool on every spawn, so the pool can pick the starting or a
 * special segment. Reset zeroes that count and rebuilds the chain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Contains information about a generated road consisting of segments
/// </summary>
[RequireComponent( typeof( SegmentPool ) )]
public class RoadManager : MonoBehaviour {

    #region Private variables

    private Quality _quality;
    
    #endregion

    #region Serialized variables

    public RoadAxis roadAxis = RoadAxis.Z;
    public float roadBeginPos = 0;

    public int numSegments = 3;
    /// <summary>
    /// Entries whose quality differs from the active preset are skipped; if several match, the last
    /// one wins.
    /// </summary>
    public RoadManagerSettings[] overrideSettings;

    #endregion

    public enum RoadAxis {
        X,
        Y,
        Z
    }

    #region Public variables and properties

    /// <summary>
    /// Becomes true only after the first InitRoad in Start; WaitUntilReady polls it every frame.
    /// </summary>
    private bool initialized;
    private int segmentIndex = 0;

    private List< RoadSegment > _segments = new List< RoadSegment >();
    private SegmentPool _pool;
    
    private Quality quality {
        get {
            if( _quality == null ) {
                _quality = Utils.GetComponentWithTag<Quality>();
            }
            return _quality;
        }
    }
    
    private Vector3 axis {
        get {
            switch( roadAxis ) {
            case RoadAxis.X:
                return new Vector3( 1, 0, 0 );

            case RoadAxis.Y:
                return new Vector3( 0, 1, 0 );

            //Z-axis
            default:
                return new Vector3( 0, 0, 1 );
            }
        }
    }

    public List< RoadSegment > segments {
        get { return _segments; }
    }

    /// <summary>
    /// Contains the sum length of all segments that have ever been on this road
    /// </summary>
    public uint totalMetersPaved {
        get;
        private set;
    }

    public RoadSegment lastSegment {
        // Both accessors throw ArgumentOutOfRangeException while the list is empty.
        get { return segments[ segments.Count - 1 ]; }
    }

    public RoadSegment firstSegment {
        get { return segments[ 0 ]; }
    }

    private SegmentPool pool {
        get {
            if( _pool == null ) {
                _pool = GetComponent< SegmentPool >();
            }

            return _pool;
        }
    }
    #endregion
    
    private IEnumerator Start() {
        yield return pool.WaitUntilReady();

        QualityPreset setting = quality.quality;

        foreach (RoadManagerSettings roadSettings in overrideSettings) {
            if (roadSettings.quality != setting) {
                continue;
            }
            numSegments = roadSettings.numSegments;
        }

        InitRoad();

        initialized = true;
    }

    /// <summary>
    /// Resets the entire road and all its segments
    /// </summary>
    public Coroutine Reset() {
        totalMetersPaved = 0;
        segmentIndex = 0;

        // Clears each special group's last spawn distance, so special spacing restarts together
        // with totalMetersPaved at 0.
        pool.Reset();

        return RebuildRoad();
    }

    private Coroutine RebuildRoad() {
        // StopCoroutine by name only stops coroutines started by the same name, which is why
        // DoRebuildRoad is started with a string; a second Reset restarts the rebuild instead of
        // running two at once.
        StopCoroutine( "DoRebuildRoad" );
        return StartCoroutine( "DoRebuildRoad" );
    }

    private IEnumerator DoRebuildRoad() {
        // Walks backwards because DeleteSegment removes each entry from the list being iterated.
        for( int i = segments.Count - 1; i >= 0; i-- ) {
            RoadSegment segment = segments[ i ];
            DeleteSegment( segment );
        }

        yield return null;
        InitRoad();
        yield return null;
    }

    public Coroutine WaitUntilReady() {
        return StartCoroutine( WaitUntilInitialzed() );
    }
    
    private IEnumerator WaitUntilInitialzed() {
        while( !initialized ) {
            yield return null;
        }
    }
    
    private void InitRoad() {
        // With the Z axis and roadBeginPos 10 the first segment starts at (0, 0, 10); because
        // totalMetersPaved is 0 here, the pool hands out the starting segment.
        RoadSegment root = SpawnSegment( axis * roadBeginPos );
        
        for( int i = 0; i < numSegments - 1; i++ ) {
            root = SpawnSegment( root );
        }
    }
    
    public RoadSegment SpawnSegment(RoadSegment predecessor) {
        return SpawnSegment( predecessor.endPoint );
    }
    
    private RoadSegment SpawnSegment(Vector3 position) {
        // The pool gets the distance paved before this segment, so the first call passes 0.
        RoadSegment segment = pool.GetFromPool( totalMetersPaved );
        if( segment == null ) {
            return null;
        }

        // The length is truncated to whole meters; a curve of 40.7 adds 40.
        totalMetersPaved += (uint)segment.curveLength;
        segment.beginPoint = position;
        // The index keeps rising across spawns and is only zeroed by Reset.
        segment.Init( this, segmentIndex );
        segments.Add( segment );

        segmentIndex++;
        return segment;
    }

    public RoadSegment NextSegment(RoadSegment segment) {
        int index = segments.IndexOf( segment );
        if( index == -1 ) {
            return null;
        }

        index++;
        if( index >= segments.Count ) {
            return null;
        }

        return segments[ index ];
    }

    public RoadSegment PreviousSegment(RoadSegment segment) {
        int index = segments.IndexOf( segment );
        if( index == -1 ) {
            return null;
        }

        index--;
        if( index < 0 ) {
            return null;
        }

        return segments[ index ];
    }

    public void DeactivateSegment(RoadSegment segment) {
        if( !segments.Contains( segment ) ) {
            return;
        }

        segments.Remove( segment );
        // The replacement is spawned before the removed segment goes back to the pool, so the same
        // object cannot be handed out as its own replacement.
        if( segments.Count < numSegments ) {
            SpawnSegment( lastSegment );
        }

        pool.GiveToPool( segment );
    }

    /// <summary>
    /// Marks a road segment for deletion
    /// and removes it from the road-management
    /// </summary>
    public void DeleteSegment(RoadSegment segment) {
        if( !segments.Contains( segment ) ) {
            return;
        }

        // Unlike DeactivateSegment, no replacement is spawned, and the segment's Life coroutine is
        // stopped here.
        segment.Deactivate();
        segments.Remove( segment );
        pool.GiveToPool( segment );
    }

    public bool IsInRange(RoadSegment segment) {
        // In range while the end point lies past 25 units before roadBeginPos on the road axis;
        // with roadBeginPos 0, an end at -30 is out of range.
        return GetRelevantAxis( segment.endPoint ) > roadBeginPos - 25;
    }

    private float GetRelevantAxis(Vector3 vector) {
        switch( roadAxis ) {
        case RoadAxis.X:
            return vector.x;

        case RoadAxis.Y:
            return vector.y;

        default:
            return vector.z;
        }
    }

    /// <summary>
    /// Per-quality override for the segment count, applied once in Start.
    /// </summary>
    [Serializable]
    public class RoadManagerSettings {
        public QualityPreset quality;
        public int numSegments = 5;
    }
}
