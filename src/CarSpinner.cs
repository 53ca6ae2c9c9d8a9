/*
 * Spins the car around its vertical axis for a set time at a rate that fades out, optionally
 * playing a skid sound. Coroutines are started and stopped by name, so a new Spin cancels a
 * running spin and sound before restarting them.
 */
using UnityEngine;
using System.Collections;

public class CarSpinner : MonoBehaviour
{
    public string sound_spin = "skid";
    int playTimes = 1;
    bool useSpinSound = true;

    Transform _trans;
    Transform trans
    {
        get
        {
            if (_trans == null)
                _trans = transform;
            return _trans;
        }
    }
    Quaternion orgRot;

    void Awake()
    {
        // Captured at Awake; ResetOrientation restores it after a spin.
        orgRot = transform.rotation;
    }

    struct SpinData
    {
        public float time;
        public float speed;

        public SpinData(float time, float speed)
        {
            this.time = time;
            this.speed = speed;
        }
    }

    public void StopSpin()
    {
        // Stops only the rotation; a skid sound already playing keeps going.
        StopCoroutine("DoSpin");
    }

    public void ResetOrientation()
    {
        trans.rotation = orgRot;
    }
    
    public void Spin(float time, float speed)
    {
        StopCoroutine("DoSpin");
        StartCoroutine("DoSpin", new SpinData(time, speed));
        StopCoroutine("PlaySpinSound");
        if(useSpinSound)
            StartCoroutine("PlaySpinSound");
    }

    IEnumerator PlaySpinSound()
    {
        if (sound_spin == string.Empty)
            yield break;
        var clip = ManagedAudio.GetClip(sound_spin);
        if (clip == null)
            yield break;
        for (int i = 0; i < playTimes; ++i)
        {
            clip.PlayOnce();
            yield return new WaitForSeconds(clip.clip.length);
        }
    }

    IEnumerator DoSpin(SpinData data)
    {
        var t = new Timer(data.time);

        while (t)
        {
            // The rate fades with timer progress: at speed 360 and progress 0.5 the car turns 180
            // degrees per second.
            trans.Rotate(new Vector3(0, data.speed * (1 - t.progress) * Time.deltaTime, 0));
            yield return null;
        }
    }
}
