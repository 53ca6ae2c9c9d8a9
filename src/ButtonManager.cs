using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Buttons that are not IMGUI controls (HUD icons, layout elements) subscribe here. Once a frame
/// the mouse or touch is hit-tested against every subscribed rect, read live: of the buttons under
/// it the one with the highest depth is selected, and it is clicked in the frame the button goes
/// down. Found on the object tagged "ButtonManager".
/// </summary>
public class ButtonManager : MonoBehaviour {
	private class Subscription {
		public string id;
		/// <summary>
		/// The HUD icon's rect settings, or null for a layout element.
		/// </summary>
		public HUDIcon.RectangleSettings settings;
		public Element2D element;
		public string mouseOverSound;
		public string clickSound;
		public int depth;

		public Rect rect {
			get {
				if (settings != null) {
					return settings.rect;
				}
				return element != null ? element.rect : new Rect(0f, 0f, 0f, 0f);
			}
		}
	}

	/// <summary>
	/// True in the frame the platform's back key (Escape; Android's back key arrives as Escape) is
	/// pressed.
	/// </summary>
	public static bool platformBackButtonDown {
		get { return Input.GetKeyDown(KeyCode.Escape); }
	}

	private List<Subscription> buttons = new List<Subscription>();
	private int nextId = 0;
	private int testedFrame = -1;
	private string selected;
	private bool held;
	private bool clicked;

	/// <summary>
	/// Subscribes a HUD button; the returned id is the key for the other calls.
	/// </summary>
	public string SubscribeButton(HUDIcon.RectangleSettings settings, string mouseOverSound, string clickSound, int depth, bool allowSelectWithKey) {
		Subscription button = new Subscription();
		button.id = "button_" + nextId++;
		button.settings = settings;
		button.mouseOverSound = mouseOverSound;
		button.clickSound = clickSound;
		button.depth = depth;
		buttons.Add(button);
		return button.id;
	}

	/// <summary>
	/// Subscribes the layout element with this identifier, under the identifier itself.
	/// </summary>
	public void SubscribeButton(string elementIdentifier) {
		UnsubscribeButton(elementIdentifier);
		Subscription button = new Subscription();
		button.id = elementIdentifier;
		button.element = Master2D.GetElement2DWithIdentifier(elementIdentifier);
		buttons.Add(button);
	}

	/// <summary>
	/// An unknown or null id is ignored.
	/// </summary>
	public void UnsubscribeButton(string id) {
		buttons.RemoveAll(b => b.id == id);
		if (selected == id) {
			selected = null;
		}
	}

	/// <summary>
	/// The button is the topmost one under the pointer.
	/// </summary>
	public bool IsSelected(string id) {
		HitTest();
		return id != null && id == selected;
	}

	/// <summary>
	/// True only in the frame the button was pressed.
	/// </summary>
	public bool WasClicked(string id) {
		return IsSelected(id) && clicked;
	}

	/// <summary>
	/// True while the pointer is held down on the button.
	/// </summary>
	public bool IsBeingClicked(string id) {
		return IsSelected(id) && held;
	}

	private void Update() {
		HitTest();
	}

	/// <summary>
	/// Runs once a frame, on the first of Update or a query, so every reader sees the same frame's
	/// result whatever the order of their scripts.
	/// </summary>
	private void HitTest() {
		if (testedFrame == Time.frameCount) {
			return;
		}
		testedFrame = Time.frameCount;

		Vector3 mouse = Input.mousePosition;
		Vector3 point = new Vector3(mouse.x, Screen.height - mouse.y, 0f);
		Subscription top = null;
		foreach (Subscription button in buttons) {
			if (button.rect.Contains(point) && (top == null || button.depth > top.depth)) {
				top = button;
			}
		}

		string last = selected;
		selected = top != null ? top.id : null;
		held = Input.GetMouseButton(0) || Input.touchCount > 0;
		clicked = Input.GetMouseButtonDown(0);

		if (top != null && selected != last) {
			PlaySound(top.mouseOverSound);
		}
		if (top != null && clicked) {
			PlaySound(top.clickSound);
		}
	}

	/// <summary>
	/// A missing or unknown clip plays nothing.
	/// </summary>
	private static void PlaySound(string id) {
		if (string.IsNullOrEmpty(id)) {
			return;
		}
		ManagedClip clip = ManagedAudio.GetClip(id);
		if (clip != null) {
			clip.PlayOnce();
		}
	}
}
