/*
 * Lists every upgrade in the store's lower panel: available ones as plain tiles, the others as
 * dimmed buy buttons that show their coin cost. Buying runs through a popup coroutine, which shows
 * a confirm dialog when the coins suffice and an error dialog otherwise. Only a confirmed popup
 * passes the upgrade to the active profile and plays the buy sound. autoBuyUpgrade is a static
 * handoff from other scenes, used once in OnReady to open the buy dialog straight away.
 */
using UnityEngine;
using System;
using System.Collections;

public class UpgradeSelector : GuiScreen
{
	/// <summary>
	/// Set before the store scene loads so the buy popup opens on arrival; it is cleared after use
	/// so a later visit does not open it again.
	/// </summary>
	public static UpgradeInfo autoBuyUpgrade = null;
	
	public Texture2D coinIcon;
	public string buySound;
	
	private UpgradeDatabase _upgradeData;
	private Popup _popup;
	
	protected UpgradeDatabase upgradeData
	{
		get
		{
			if(_upgradeData == null)
				_upgradeData = Utils.GetComponentWithTag<UpgradeDatabase>("DataCollection");
				
			return _upgradeData;
		}
	}
	
	protected Popup popup
	{
		get
		{
			if(_popup == null)
				_popup = Utils.GetComponentWithTag<Popup>();
				
			return _popup;
		}
	}
	
	protected bool popupActive
	{
		// True while the popup is waiting for an answer; during that time the tile buttons are
		// disabled and new purchases are refused.
		get{ return popup.state == Popup.State.WAITING; }
	}
	
	protected override void OnReady()
	{
		FadeIn(1f);
		
		if(autoBuyUpgrade != null)
		{
			BuyUpgrade(autoBuyUpgrade);
			autoBuyUpgrade = null;
		}
	}
	
	protected override void DrawGUI()
	{
		GUIStyle style = GUIStyles.GetStyle("inset_background");
		GUI.Label(Master2D.Rectangle("STORE_LOWER"), "", style);
		
		style = GUIStyles.GetStyle("inset_border");
		GUI.Label(Master2D.Rectangle("STORE_LOWER"), "", style);
		
		style = GUIStyles.GetStyle("screen_title");
		GUI.Label(Master2D.Rectangle("STORE_LOWER_TITLE"), translator.Translate("store_upgrades").ToUpper(), style);
		DrawColor(Master2D.Rectangle("STORE_LOWER_TITLE_LINE"), FadedColor(Globals.lineColor));
		
		for(int i = 0; i < upgradeData.upgrades.Length; i++)
			DrawUpgrade(i);
	}
	
	private void DrawUpgrade(int index)
	{
		UpgradeInfo u = upgradeData.upgrades[index];
		
		string sceneRectID = string.Format("STORE_UPGRADE_{0}", index);
		string imageRectID = string.Format("STORE_UPGRADE_IMG_{0}", index);
		string labelRectID = string.Format("STORE_UPGRADE_TXT_{0}", index);
		
		GUIStyle style = GUIStyles.GetStyle("tile_upgrades");
		
		// Available upgrades are drawn as inert tiles; only unavailable ones get a buy button, a
		// dark overlay and a price.
		if(u.available)
		{
			GUI.Label(Master2D.Rectangle(sceneRectID), "", style);
			GUI.DrawTexture(Master2D.Rectangle(imageRectID), u.icon, ScaleMode.StretchToFill);
		}
		else
		{
			if(PelbevikButtonManager.Button(Master2D.Rectangle(sceneRectID), "", style, !popupActive, ButtonType.DEFAULT))
				BuyUpgrade(u);
			
			Rect imageRect = Master2D.Rectangle(imageRectID);
			
			GUI.DrawTexture(imageRect, u.icon);
			DrawColor(imageRect, FadedColor(new Color(0f, 0f, 0f, 0.6f)));
			
			const string coinRectID = "STORE_UPGRADE_COST_IMG_{0}";
			GUI.DrawTexture(Master2D.Rectangle(string.Format(coinRectID, index)), coinIcon, ScaleMode.ScaleToFit);
			
			style = GUIStyles.GetStyle("text_white");
			const string labelCostRectID = "STORE_UPGRADE_COST_TXT_{0}";
			
			// The alignment is changed on the style returned by GetStyle and restored afterwards,
			// so the name label below keeps its usual alignment.
			TextAnchor originalAlignment = style.alignment;
			style.alignment = TextAnchor.MiddleLeft;
			
			GUI.Label(Master2D.Rectangle(string.Format(labelCostRectID, index)), u.cost.ToString(Globals.numberFormat), style);
			
			style.alignment = originalAlignment;
		}
		
		style = GUIStyles.GetStyle("text_white");
		GUI.Label(Master2D.Rectangle(labelRectID), translator.Translate(u.name), style);
	}
	
	protected Coroutine BuyUpgrade(UpgradeInfo u)
	{
		return StartCoroutine(_BuyUpgrade(u));
	}
	
	private IEnumerator _BuyUpgrade(UpgradeInfo u)
	{
		// A request made while a popup is pending is dropped, not queued.
		if(popupActive) yield break;
		
		if(CanBuyUpgrade(u))
		{
			string title = translator.Translate("popup_buy_title");
			string cost = u.cost.ToString(Globals.numberFormat);
			string current = Profile.activeProfile.GetCoins().ToString(Globals.numberFormat);
						
			// The template receives the cost and the current coin total, both formatted with
			// Globals.numberFormat.
			string text = translator.TranslateReplace("popup_buy_text", cost, current);
			
			yield return popup.Enable(title, text, Popup.Mode.DUAL_BUTTON);
			
			if(popup.state == Popup.State.CONFIRMED)
			{
				Profile.activeProfile.BuyUpgrade(u);
				ManagedClip clip = ManagedAudio.GetClip(buySound);
				if(clip != null) clip.PlayOnce();
			}
		}
		else
		{
			string title = translator.Translate("popup_buy_error_title");
			string text = translator.Translate("popup_buy_error_text");
			
			yield return popup.Enable(title, text, Popup.Mode.SINGLE_BUTTON);
		}
	}
	
	protected bool CanBuyUpgrade(UpgradeInfo u)
	{
		// An upgrade is affordable when the coins equal or exceed its cost, e.g. 500 coins buys a
		// 500-cost upgrade but not a 501-cost one.
		return Profile.activeProfile.GetCoins() >= u.cost;
	}
}
