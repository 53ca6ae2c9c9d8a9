/*
 * Exposes totalProgress, which always returns zero.
 */
using UnityEngine;

public class CarProgress : MonoBehaviour
{
	public float totalProgress {
		get { return 0f; }
	}
}
