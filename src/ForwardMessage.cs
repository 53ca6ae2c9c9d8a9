/*
 * Relays a named message to forwardTo, which becomes the parent's GameObject when it is unset at
 * Start.
 */
using UnityEngine;

public class ForwardMessage : MonoBehaviour {
	public GameObject forwardTo;
	public SendMessageOptions options;
	private void Start () {
		if (forwardTo == null) {
			forwardTo = transform.parent.gameObject;
		}
	}
	private void Forward (string message) {
		forwardTo.SendMessage(message, options);
	}
}
