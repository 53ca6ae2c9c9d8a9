/*
 * Adds a vertical sine oscillation to the camera offset while a shake runs. The amplitude starts
 * at (0.25 + 0.05) times the multiplier and falls toward 0.05 times the multiplier as the 2-second
 * timer progresses; with multiplier 1 that is 0.3 down to 0.05. The shake holds at that level
 * until EndShake is called.
 */
using System.Collections;
using UnityEngine;

/*
 * Shakes the camera arround
 */
public class BoostShaker : AdditiveCameraScript
{
    private float shakeMagnitude = 0.0f;
    private float addedAmplitude = 0.25f, baseAmplitude = 0.05f;
    private float speed = 60.0f;
    private bool doShake = false;
    private Timer boostTime;

    private float shakeMultiplier = 1f;

    public Coroutine StartShake() {
        return StartShake(1f);
    }

    public Coroutine StartShake(float multiplier) {
        shakeMultiplier = multiplier;

        // Starting the coroutine by name lets it be stopped by name, so a new shake replaces a
        // running one instead of stacking on it.
        StopCoroutine("DoShake");
        doShake = true;
        return StartCoroutine("DoShake");
    }

    public void EndShake() {
        doShake = false;
    }

    private IEnumerator DoShake() {
        boostTime = new Timer(2f);

        while (doShake) {
            shakeMagnitude = Mathf.Sin(Time.time * speed) * (addedAmplitude * shakeMultiplier * (1f - boostTime.progress) + baseAmplitude * shakeMultiplier);
            yield return null;
        }

        // Reached on the first frame after EndShake, and it removes the offset completely.
        shakeMagnitude = 0.0f;
    }

    public override void GetPositionOffset(ref Vector3 offset, Vector3 fwd, Vector3 up) {
        offset += up * shakeMagnitude;
    }
}
