/*
 * Base for startup steps run in sequence; progress defaults to all-or-nothing.
 */
using UnityEngine;
using System.Collections;

public abstract class Initializer : MonoBehaviour {
	public abstract IEnumerator Initialize();

	public virtual float progress {
		get {
			return finished ? 1f : 0f;
		}
	}

	public abstract bool finished { get; }
}
