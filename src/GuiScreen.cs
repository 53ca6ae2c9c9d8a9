/*
 * Base for GUI screens that fetches a Translator for translatorSubject during Initialize and finds
 * the ButtonManager tagged "ButtonManager" once ready. It records the button identifiers it has
 * subscribed, so EnableButton and DisableButton keep that list and the manager in step, and
 * destruction unsubscribes whatever remains. Each frame a platform back-button press calls Back,
 * which subclasses override.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class GuiScreen : TogglableGuiElement {
	public string translatorSubject = "localization";

	protected Translator translator { get; private set; }
	protected ButtonManager buttonManager { get; private set; }

	protected GuiScreen() {
	}

	protected override void Initialize() {
		translator = Localization.GetTranslator(translatorSubject);
	}

	protected override void OnReady() {
		base.OnReady();
		buttonManager = Utils.GetComponentWithTag<ButtonManager>("ButtonManager");
	}

	private void Update() {
		if (ButtonManager.platformBackButtonDown) {
			Back();
		}
	}
	
	/// <summary>
	/// Returns true only for a newly subscribed identifier; duplicates are ignored and return
	/// false. Needs OnReady to have run first, since buttonManager is only set there.
	/// </summary>
	protected bool EnableButton(string identifier) {
		bool contains = activeButtons.Contains(identifier);
		if (!contains) {
			activeButtons.Add(identifier);
			buttonManager.SubscribeButton(identifier);
		}
		return !contains;
	}

	protected bool DisableButton(string identifier) {
		int idx = activeButtons.IndexOf(identifier);
		bool contains = (idx >= 0);
		if (contains) {
			buttonManager.UnsubscribeButton(identifier);
			activeButtons.RemoveAt(idx);
		}
		return contains;
	}
	
	/// <summary>
	/// Tolerates a manager that was never found but still clears the list.
	/// </summary>
	protected void DisableActiveButtons() {
		if (buttonManager != null) {
			foreach (string button in activeButtons) {
				buttonManager.UnsubscribeButton(button);
			}
		}
		activeButtons.Clear();
	}
	
	protected void OnDestroy() {
		DisableActiveButtons();
	}

	/// <summary>
	/// Tints the shared blank texture and restores GUI.color so later GUI calls are unaffected.
	/// </summary>
	public void DrawColor(Rect r, Color c) {
		Color orig = GUI.color;
		GUI.color = c;
		GUI.DrawTexture(r, Utils.blankTexture);
		GUI.color = orig;
	}
	
	public virtual void Back() {
	}
	
	private List<string> activeButtons = new List<string>();
}
