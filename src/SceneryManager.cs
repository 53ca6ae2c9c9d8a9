/*
 * Scrolls background scenery toward the camera at a fraction of the player's road speed and
 * recycles pieces that pass behind. One coroutine moves every segment backwards along Z each
 * frame; another moves any segment whose begin point passed minZ to the end of the segment that
 * reaches furthest ahead, so the pieces form an endless loop.
 */
using System.Collections;
using UnityEngine;

public class SceneryManager : MonoBehaviour {

    #region Serialized fields

    public ScenerySegment[] segments;
    public float speedFraction = 0.1f;
    public float minZ = -100;

    #endregion

    #region Private variables

    private Game _game;

    #endregion

    private Game game {
        get {
            if( _game == null ) {
                _game = Utils.GetComponentWithTag<Game>();
            }

            return _game;
        }
    }

    private float speed {
        get {
            CarRoadNavigation playerNav = game.playerCar;
            // A road speed of 50 with speedFraction 0.1 moves scenery 5 units per second; with no
            // player car the speed is 0.
            return playerNav == null ? 0 : playerNav.roadSpeed * speedFraction;
        }
    }

    private ScenerySegment lastSegment {
        get {
            ScenerySegment result = null;

            // Keeps the segment with the largest end Z; on a tie the earlier one stays, and an
            // empty array returns null.
            foreach( var seg in segments ) {
                if( result != null ){
                    if( seg.endPoint.z <= result.endPoint.z ) {
                        continue;
                    }
                }

                result = seg;
            }

            return result;
        }
    }

    private void Start () {
        StartCoroutine( DoMovement() );
        StartCoroutine( DoSnapping() );
	}
    
    private IEnumerator DoMovement() {
        while( true ) {
            foreach( var seg in segments ) {
                seg.Move( Vector3.forward * -speed * Time.deltaTime );
            }

            yield return null;
        }
    }

    private IEnumerator DoSnapping() {
        while( true ) {
            foreach( var seg in segments ) {
                if( seg.beginPoint.z < minZ ) {
                    // lastSegment is recomputed for each segment, so a piece snapped earlier in
                    // the same frame becomes the new end for the next one.
                    seg.beginPoint = lastSegment.endPoint;
                }
            }

            yield return null;
        }
    }
}
