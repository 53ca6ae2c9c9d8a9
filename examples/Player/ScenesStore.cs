/*
 * Builds the store scene by creating each screen, giving it placeholder art and sounds, and wiring
 * the screens together. The store comes first so the card selector and viewer can be handed it,
 * then the upgrade and card selectors become its default screens and the viewer its viewer screen.
 */
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// The store: upgrades and cards, the card viewer and the gift screen, which start hidden.
	/// </summary>
	static void BuildStore()
	{
		AddCamera();
		// Unlike the selection scene, the data collection object here also gets a
		// CollectableDatabase.
		AddDataCollection().AddComponent<CollectableDatabase>();

		StoreScreen store = Create("StoreScreen").AddComponent<StoreScreen>();
		store.guiDepth = 10;
		store.coinIcon = Placeholder("coin_icon");

		UpgradeSelector upgrades = Create("UpgradeSelector").AddComponent<UpgradeSelector>();
		upgrades.guiDepth = 10;
		upgrades.coinIcon = Placeholder("coin_icon");
		upgrades.buySound = "store_buy";

		CollectableSelector cards = Create("CollectableSelector").AddComponent<CollectableSelector>();
		cards.guiDepth = 10;
		cards.store = store;
		cards.cardBack = Placeholder("card_back");
		cards.prevArrow = Placeholder("arrow_left");
		cards.prevArrowHover = Placeholder("arrow_left_hover");
		cards.nextArrow = Placeholder("arrow_right");
		cards.nextArrowHover = Placeholder("arrow_right_hover");
		cards.coinIcon = Placeholder("coin_icon");
		cards.fadeDuration = 0.4f;

		CollectableViewer viewer = Create("CollectableViewer").AddComponent<CollectableViewer>();
		viewer.guiDepth = 10;
		viewer.store = store;
		viewer.pelbevikExpressLogo = Placeholder("express_logo");
		viewer.coinIcon = Placeholder("coin_icon");
		viewer.facebookIcon = Placeholder("facebook_icon");
		viewer.cardBack = Placeholder("card_back");
		viewer.buySound = "store_buy";

		// Viewer and sharer refer to each other, so the link in each direction is set once both
		// exist.
		CardSharer sharer = Create("CardSharer").AddComponent<CardSharer>();
		sharer.guiDepth = 10;
		sharer.viewer = viewer;
		sharer.searchIcon = Placeholder("search_icon");
		viewer.shareScreen = sharer;

		store.defaultScreens = new GuiScreen[] { upgrades, cards };
		store.viewerScreen = viewer;
		AddPopup();
	}
}
