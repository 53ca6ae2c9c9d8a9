/*
 * Exposes the front and back of a scenery piece along Z, measured from its child renderer's
 * bounds, and moves the piece so either end can be placed at a chosen point.
 */
using UnityEngine;

public class ScenerySegment : MonoBehaviour {

    #region Private vars

    private Transform _trans;
    private Renderer _ren;

    private float RelBeginPoint;
    private float RelEndPoint;
    #endregion

    private Transform trans {
        get {
            if( _trans == null ) {
                _trans = transform;
            }
            
            return _trans;
        }
    }
    
    private Renderer ren {
        get {
            if( _ren == null ) {
                _ren = GetComponentInChildren< Renderer >();
            }
            
            return _ren;
        }
    }

    public Vector3 beginPoint {
        get { return new Vector3( trans.position.x, trans.position.y, trans.position.z + RelBeginPoint ); }
        // Moves the whole piece by the difference, keeping its length.
        set { Move( value - beginPoint ); }
    }

    public Vector3 endPoint {
        get { return new Vector3( trans.position.x, trans.position.y, trans.position.z + RelEndPoint ); }
        set { Move( value - endPoint ); }
    }

    private void Awake() {
        // Offsets are taken once: at z 10 with bounds from 5 to 25 they are -5 and 15, so later
        // rotation or scaling of the piece is not reflected.
        RelBeginPoint = ren.bounds.min.z - trans.position.z;
        RelEndPoint = ren.bounds.max.z - trans.position.z;
    }

    public void Move(Vector3 amount) {
        trans.position += amount;
    }
}
