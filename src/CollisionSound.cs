/*
 * Plays a random impact sound on each collision and, when useHorn is set, a random horn after
 * hornDelay seconds; a new collision restarts the coroutine, cancelling a pending horn.
 */
using UnityEngine;
using System.Collections;

public class CollisionSound : MonoBehaviour
{

    public string[] sound_horn;
    public string[] sound_collision = new string[] { "impact_1", "impact_2", "impact_3" };
    public bool useHorn = true;
    public float hornDelay = 0.2f;

    public void OnCollision()
    {
        StopCoroutine("DoCollision");
        StartCoroutine("DoCollision");
    }

    IEnumerator DoCollision()
    {
        PlaySound(sound_collision);

        if (!useHorn)
            yield break;

        yield return new WaitForSeconds(hornDelay);

        PlaySound(sound_horn);
    }

    void PlaySound(string[] sounds)
    {
        // Null or empty sound lists play nothing, so a car with no horn names stays silent after
        // the delay.
        if (sounds == null || sounds.Length < 1)
            return;

        var clip = ManagedAudio.GetClip(Utils.PickRandom(sounds));
        if(clip != null)
            clip.PlayOnce(gameObject);
    }
}
