/*
 * Reports connectivity and shows a one-button "no connection" popup. IsConnected returns true in
 * all cases. The popup coroutine waits for the translator before translating its title and
 * message.
 */
using UnityEngine;
using System.Collections;


public static class ConnectionManager
{
	public static bool IsConnected() 
	{
		return true;
	}


	public static Coroutine ShowDisconnectedPopup()
	{
		return Coroutines.Run(_ShowDisconnectedPopup());
	}


	static IEnumerator _ShowDisconnectedPopup()
	{
		Popup popup = Utils.GetComponentWithTag<Popup>();
		Translator t = Localization.GetTranslator("localization");

		yield return Localization.WaitForTranslator();

		yield return popup.Enable(
			t.Translate("popup_noconnection_title"), 
			t.Translate("no_connection"),
			Popup.Mode.SINGLE_BUTTON);
	}
}
