/*
 * Places one pooled piece of road, shaped by the curve on its CurveObject, and tracks its own
 * lifetime. RoadManager calls Init with itself and an index, which registers the segment and
 * starts Life. Life polls the manager until the segment's end falls out of range, then asks the
 * manager to deactivate it and unregisters. Positions and directions are sampled from the
 * reparameterised curve, offset by the transform's position.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// A road segment is entrusted with the task of being a component of a road
/// </summary>
[RequireComponent( typeof( CurveObject ) )]
public class RoadSegment : WorldObject {

    private const int curvePrecision = 5;
    
    private Curve _curve;
    private int _type = -1;

    private RoadManager rm;
    
    private Curve curve {
        get {
            if( _curve == null ){
                _curve = GetComponent< CurveObject >().curve;
            }
            
            return _curve;
        }
    }

    public float curveLength {
        get { return curve.length; }
    }

    public RoadSegment nextSegment {
        get { return rm.NextSegment( this ); }
    }

    public RoadSegment previousSegment {
        get { return rm.PreviousSegment( this ); }
    }

    public int type {
        get { return _type; }
        set {
            // Write-once: the first value stored while _type is -1 sticks and later writes are
            // ignored; SegmentPool stores the index of the segment's type here.
            if (_type == -1) {
                _type = value;
            }
        }
    }

    public int segmentIndex {
        get;
        private set;
    }

    public bool isActive {
        get;
        private set;
    }

    protected override void Start() {
        if( _curve == null ){
            _curve = GetComponent< CurveObject >().curve;
        }
    }
    
    public void Init(RoadManager roadManager, int segmentIndex) {
        this.rm = roadManager;
        this.segmentIndex = segmentIndex;

        // Stops a Life left over from earlier use, so a reused segment never runs two checks.
        StopCoroutine( "Life" );

        Register();
        isActive = true;
        StartCoroutine( "Life" );
    }

    private IEnumerator Life() {
        // The half-second delay gives the segment time before its range is first checked.
        yield return new WaitForSeconds( 0.5f );
        
        while( rm.IsInRange( this ) ) {
            yield return null;
        }
        
        // One extra frame passes before removal from the road.
        yield return null;
        rm.DeactivateSegment( this );

        Deactivate();
    }

    public void Deactivate() {
        StopCoroutine( "Life" );

        Unregister();
        isActive = false;
    }

    public Vector3 GetPosition(float t) {
        // t is reparameterised with curvePrecision before evaluation, and the curve point is
        // offset by the segment's world position.
        float parametrized = Reparameterize( t );
        return trans.position + curve.Evaluate( parametrized );
    }

    public float Reparameterize(float t) {
        return curve.Reparameterize( t, curvePrecision );
    }

    public Vector3 GetForward(float t) {
        float parametrized = Reparameterize( t );
        // The derivative is neither offset by position nor normalised.
        return curve.Derivative( parametrized );
    }

    public Vector3 beginPoint {
        get { return trans.position + curve.curveOrigin; }
        // Moves the whole segment by the difference: a begin point at (0, 0, 10) set to (0, 0, 50)
        // moves it by (0, 0, 40).
        set { WorldMove( value - beginPoint ); }
    }

    public Vector3 endPoint {
        get { return trans.position + curve.curveDestination; }
        set { WorldMove( value - endPoint ); }
    }
}
