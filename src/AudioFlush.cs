/*
 * Frees the managed audio memory when this object is destroyed.
 */
using UnityEngine;

public class AudioFlush : MonoBehaviour {
    private void OnDestroy() {
        ManagedAudio.FlushMemory();
    }
}
