/*
 * Shows a debug bar with the Facebook state: the user's name and id when logged in, otherwise
 * whether a session exists. The bar starts hidden. Ctrl+D toggles it, as does holding the left
 * mouse button inside the bar for two seconds.
 */
using System.Collections;
using UnityEngine;


public class FBSessionDebugger : MonoBehaviour
{
	Rect box = new Rect(-5, -5, Screen.width + 10, 40);
	Rect pic = new Rect(4, 1, 30, 30);
	Rect user = new Rect(40, 1, Screen.width - 40, 30);


	IEnumerator Start()
	{
		// Disabling stops OnGUI but not this coroutine, so the input checks keep running while the
		// bar is hidden.
		enabled = false;

		while(true)
		{
			if(Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.D))
				enabled = !enabled;

			if(Input.GetMouseButtonDown(0))
			{
				Timer t = new Timer(2f);
				bool held = true;
				// held stays true after the loop only if the button was down inside the box on
				// every frame checked.
				while(t && held)
				{
					Vector3 pos = Input.mousePosition;
					// Mouse positions count y from the bottom and GUI rects from the top, so y is
					// flipped before testing the box.
					pos.y = Screen.height - pos.y;
					held = Input.GetMouseButton(0) && box.Contains(pos);
					yield return null;
				}

				if(held)
					enabled = !enabled;
			}

			yield return null;
		}
	}


	void OnGUI()
	{
		GUI.Box(box, string.Empty);

		if(Facebook.IsLoggedIn())
		{
			GUI.DrawTexture(pic, Person.defaultPicture);
			GUI.Label(user, Facebook.user.name + " (" + Facebook.user.id + ")");
		}
		else
		{
			GUI.DrawTexture(pic, Person.defaultPicture);
			GUI.Label(user, Facebook.HasSession() ? "Connected to FB without user info" : "No Facebook session available");
		}
	}
}
