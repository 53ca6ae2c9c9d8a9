/*
 * Preloads and recycles road segment instances for RoadManager. Start builds three holder objects,
 * instantiates each normal type count times into the free list, builds the special groups and the
 * starting segment, then sets initialized for WaitUntilReady. GetFromPool hands out the starting
 * segment when 0 meters are paved, otherwise a special segment whose meter interval has elapsed,
 * otherwise a weighted random normal segment. GiveToPool moves any returned segment to the storage
 * point and sends it to its group's free list, the normal free list, or nowhere for the starting
 * segment. SpecialSegment is a struct held in a list, so changes to its fields are written back by
 * index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Is used by the RoadManager to generate a road from reusable parts
/// </summary>
public class SegmentPool : MonoBehaviour {

    #region Serialized fields

    /// <summary>
    /// Returned segments are moved to this point instead of being destroyed.
    /// </summary>
    [Tooltip( "offset from origin. Hide in world" )]
    public Vector3 segmentStorage = new Vector3( -5000, -5000, -5000 );

    public GameObject startingSegmentPrefab;

    /// <summary>
    /// Contains a number of GameObjects to preload before the road is generated
    /// </summary>
    public SegmentType[] segments;
    public SpecialSegmentType[] specialSegments;
    #endregion

    private bool initialized;

    /// <summary>
    /// Holds only free normal segments; handed-out ones are removed and come back through
    /// GiveToPool.
    /// </summary>
    private List< RoadSegment > pool = new List< RoadSegment >();
    private List< SpecialSegment > specialPool = new List< SpecialSegment >();

    private RoadSegment startingSegment;
    private Transform activeParent;
    private Transform inactiveParent;
    private Transform specialParent;

    private void Start() {
        activeParent = CreateHolderGameobject( "Active" );
        inactiveParent = CreateHolderGameobject( "Inactive" );
        specialParent = CreateHolderGameobject( "Special" );

        InitializePool();
        InitializeSpecialSegments();
        InitializeStartingSegment();
        
        initialized = true;
    }

    public void Reset() {
        // SpecialSegment is a struct, so the copy is changed and written back; changing the list
        // element in place would not compile, and dropping the write-back would lose the reset.
        for( int i = 0; i < specialPool.Count; i++ ) {
            SpecialSegment temp = specialPool[ i ];
            temp.lastTotalMeters = 0;

            specialPool[ i ] = temp;
        }
    }

    private void InitializePool() {
        int segmentIndex = 0;

        for( int i = 0; i < segments.Length; i++ ){
            SegmentType type = segments[ i ];

            for( int j = 0; j < type.count; j++ ) {
                GameObject segObj = (GameObject)Instantiate( type.prefab );
                // The running index spans all types: after three segments of the first type, the
                // next instance is named "3_" plus the clone's name.
                segObj.name = string.Format( "{0}_{1}", segmentIndex, segObj.name );

                RoadSegment seg = segObj.GetComponent< RoadSegment >();
                // The type is the index into segments, set before the segment enters the pool;
                // GetSegmentFromPool matches on it.
                seg.type = i;

                GiveToPool( seg );
                segmentIndex++;
            }
        }
    }

    private void InitializeSpecialSegments() {
        foreach( SpecialSegmentType type in specialSegments ) {
            List< RoadSegment > specialSegs = new List< RoadSegment >();

            foreach( GameObject prefab in type.prefabs ) {
                GameObject specialObj = (GameObject)Instantiate( prefab );
                RoadSegment specialSeg = specialObj.GetComponent< RoadSegment >();
                specialSeg.transform.parent = specialParent;

                specialSegs.Add( specialSeg );
                // Special instances never enter the normal free list and keep type -1; they are
                // only moved to storage.
                DeactivateSegment( specialSeg );
            }

            specialPool.Add( new SpecialSegment( specialSegs, type.meterInterval ) );
        }
    }

    private void InitializeStartingSegment() {
        GameObject startObj = (GameObject)Instantiate( startingSegmentPrefab );
        startObj.name = "StartingSegment";
        // Parented directly under the pool, since GiveToPool never moves it to a holder.
        startObj.transform.parent = this.transform;
        
        startingSegment = startObj.GetComponent< RoadSegment >();
        DeactivateSegment( startingSegment );
    }

    private Transform CreateHolderGameobject(string name) {
        GameObject holder = new GameObject( name ){
            transform = { parent = this.transform}
        };

        return holder.transform;
    }

    private RoadSegment GetStartingSegment(){
        // Always the same instance, so the road holds at most one starting segment at a time.
        startingSegment.visible = true;
        return startingSegment;
    }

    public RoadSegment GetFromPool(uint totalMeters) {
        // totalMeters is unsigned, so this is true only at exactly 0.
        if( totalMeters <= 0 ){
            return GetStartingSegment();
        }

        RoadSegment segment;
        if( GetSpecialSegment( totalMeters, out segment ) ){
            return segment;
        }

        return GetNormalSegment();
    }

    private bool GetSpecialSegment(uint totalMeters, out RoadSegment segment) {
        for( int i = 0; i < specialPool.Count; i++ ) {
            SpecialSegment item = specialPool[ i ];
            // With a 500 meter interval last taken at 0, a call at 520 picks a segment and stores
            // 520; the next one qualifies at 1020.
            uint relevantDistance = totalMeters - item.lastTotalMeters;
            if( relevantDistance >= item.meterInterval ) {
                segment = item.randomSegment;
                // A group with no free instance is skipped and the next group is tried.
                if( segment == null ) {
                    continue;
                }

                segment.visible = true;
                item.lastTotalMeters = totalMeters;
                // Write the modified struct copy back, or the new last distance would be lost.
                specialPool[ i ] = item;
                return true;
            }
        }

        segment = null;
        return false;
    }

    private RoadSegment GetNormalSegment() {
        if( pool.Count <= 0 ) {
            // Only thrown when no free normal segment is left.
            throw new Exception( "We have run out of segments in the pool, add more segments to the pool or reduce the active segments count" );
        }

        RoadSegment segment = null;

        List< SegmentType > availableTypes = segments.ToList();
        // When the drawn type has no free instance it is dropped from the choices and another type
        // is drawn, so rarer types can still be handed out once the drawn ones run out.
        while( segment == null ) {
            SegmentType randomType = GetRandomSegmentType( availableTypes.ToArray() );
            segment = GetSegmentFromPool( randomType );
            availableTypes.Remove( randomType );
        }

        pool.Remove( segment );

        segment.transform.parent = activeParent;
        segment.visible = true;

        return segment;
    }

    private SegmentType GetRandomSegmentType(SegmentType[] segmentTypes) {
        int totalWeight = GetSumFromArray( segmentTypes, ( c ) => c.weight );
        // Weights 3, 1 and 6 give a total of 10; a pick of 5 passes the first type (5 to 2),
        // passes the second (2 to 1) and lands on the third. When the total is 0 the pick is -1,
        // so the first type is returned.
        int pick = totalWeight > 0 ? UnityEngine.Random.Range( 0, totalWeight ) : -1;
        
        foreach( SegmentType segType in segmentTypes ) {
            if( pick < segType.weight ){
                return segType;
            }
            
            pick -= segType.weight;
        }

        throw new Exception( "An error occured in the GetRandomSegment algorithm" );
    }

    private int SegmentTypeToIndex(SegmentType type) {
        for( int i = 0; i < segments.Length; i++ ) {
            SegmentType x = segments[ i ];
            
            // Matches by reference; availableTypes is built from the same array, so its entries
            // are always found.
            if( type == x ) {
                return i;
            }
        }
        
        throw new Exception( "Cant find the index of a segment-type, this should not happen" );
    }

    private RoadSegment GetSegmentFromPool(SegmentType type) {
        int typeIndex = SegmentTypeToIndex( type );

        for( int i = 0; i < pool.Count; i++ ) {
            RoadSegment x = pool[ i ];
            // Returns the first free match but leaves it in the list; GetNormalSegment removes it.
            if( x.type == typeIndex ) {
                //Segment is in the pool
                return x;
            }
        }

        //Cant find a segment of the given type
        return null;
    }

    private int GetSumFromArray< T >(T[] array, Func< T, int > selectValue) {
        int sum = 0;

        foreach( T x in array ) {
            sum += selectValue( x );
        }

        return sum;
    }

    public void GiveToPool(RoadSegment segment) {
        // Handing back a segment already in the free list does nothing.
        if( pool.Contains( segment ) ) {
            return;
        }

        if( IsSpecialSegment( segment ) ) {
            //The segment is elligible for reuse now
            DeactivateSegment( segment );

            // The foreach copy of the struct shares the same List reference, so ReturnToPool
            // reaches the stored group's free list.
            foreach( var special in specialPool ) {
                if( special.ContainsSegment( segment ) ){
                    special.ReturnToPool( segment );
                }
            }

            return;
        }

        // The starting segment is only moved to storage and never joins the free list, so normal
        // draws never return it.
        if( segment == startingSegment ) {
            //Is always visible
            DeactivateSegment( segment );
            return;
        }

        DeactivateSegment( segment );
        segment.transform.parent = inactiveParent;
        pool.Add( segment );
    }

    private bool IsSpecialSegment(RoadSegment segment) {
        foreach( var specSeg in specialPool ) {
            if( specSeg.ContainsSegment( segment ) ) {
                return true;
            }
        }

        return false;
    }

    private void DeactivateSegment(RoadSegment segment) {
        // Only the position changes; the visible flag is left as it was.
        segment.position = segmentStorage;
    }

    public UnityEngine.Coroutine WaitUntilReady() {
        return StartCoroutine( WaitUntilIntialized() );
    }

    private IEnumerator WaitUntilIntialized() {
        while( !initialized ) {
            yield return null;
        }
    }

    #region Helper structures

    /// <summary>
    /// segments lists every instance of the group for membership tests; pool lists only the free
    /// ones, starting as a copy of all.
    /// </summary>
    private struct SpecialSegment {
        public List< RoadSegment > pool;
        public List< RoadSegment > segments;

        public int meterInterval;
        public uint lastTotalMeters;

        public SpecialSegment(List< RoadSegment > segments, int meterInterval) {
            this.segments = segments;
            this.pool = segments.ToList();
            this.meterInterval = meterInterval;

            lastTotalMeters = 0;
        }

        /// <summary>
        /// Reading this removes the chosen instance from the free list; it returns null when none
        /// is free.
        /// </summary>
        public RoadSegment randomSegment {
            get {
                if( pool.Count <= 0 ) {
                    return null;
                }

                RoadSegment seg = Utils.PickRandom( pool );
                pool.Remove( seg );

                return seg;
            }
        }

        public void ReturnToPool(RoadSegment seg) {
            pool.Add( seg );
        }

        public bool ContainsSegment(RoadSegment seg) {
            foreach( RoadSegment s in segments ) {
                if( s == seg ) {
                    return true;
                }
            }

            return false;
        }
    }

    #endregion
}

#region Helper structs

[System.Serializable]
public class SegmentType {
    public GameObject prefab;
    public int count;

    /// <summary>
    /// Relative chance of being drawn against the other types' weights.
    /// </summary>
    public int weight;
}

[System.Serializable]
public class SpecialSegmentType {
    public GameObject[] prefabs;
    /// <summary>
    /// Meters of paved road that must pass before the group supplies another segment.
    /// </summary>
    public int meterInterval;
}

#endregion
