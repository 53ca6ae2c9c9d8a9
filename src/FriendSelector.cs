using System;
using UnityEngine;

/// <summary>
/// Grid of friend tiles with paging and a search field; the chosen friend is kept in
/// selectedFriend.
/// </summary>
public class FriendSelector : GuiScreen
{
    public Person selectedFriend { get; private set; }

    public int maxFriends = 9;
    public Texture2D searchIcon;

    private FriendsList friends;
    private string filter = string.Empty;

    // Use this for initialization
    protected void Start()
    {
        // Calls the GuiScreen start logic before the friends list is created.
        base.Start();

        // load friends from Facebook
        friends = new FriendsList(maxFriends);
        // Load returns null without starting anything when not logged in to Facebook, so the list
        // stays empty and the "fb_no_friends" text shows.
        friends.Load();
    }

    // draw GUI
    protected override void DrawGUI()
    {
        // get gui state
        bool wasEnabled = GUI.enabled;

        // we will overwrite the background
        GUIStyle style = GUIStyles.GetStyle("inset_background");
        // Both the background and the border are drawn over the same rectangle; the border must
        // come second to stay on top.
        GUI.Label(Master2D.Rectangle("FRIENDS_INSET"), string.Empty, style);

        // draw the inset
        style = GUIStyles.GetStyle("inset_border");
        GUI.Label(Master2D.Rectangle("FRIENDS_INSET"), string.Empty, style);

        // check if we have any friends
        if (friends.Count > 0)
        {
            // draw tiles
            for (int i = 0; i < friends.Count; i++) DrawTile(i);
        }
        else // if no friends present, show info
        {
            // setup style
            style = GUIStyles.GetStyle("text_grey");
            // GUIStyles hands out a shared style, so its alignment is saved here and restored
            // after the label.
            TextAnchor anchor = style.alignment;
            style.alignment = TextAnchor.MiddleCenter;

            // determine text
            string text = friends.loading ? "loading" : "fb_no_friends";
            
            // draw
            GUI.Label(Master2D.Rectangle("FRIENDS_GRID"), translator.Translate(text), style);

            // restore style
            style.alignment = anchor;

        }

        // draw arrows for previous friends
        style = GUIStyles.GetStyle("button_bright");
        // Paging is disabled while a request runs; LoadFriends would ignore the click anyway.
        GUI.enabled = wasEnabled && friends.hasPrev && !friends.loading;
        if (PelbevikButtonManager.Button(Master2D.Rectangle("FRIENDS_PREV"), translator.Translate("prev"), style))
            friends.LoadPrev();

        // draw arrows for next friends
        GUI.enabled = wasEnabled && friends.hasNext && !friends.loading;
        if (PelbevikButtonManager.Button(Master2D.Rectangle("FRIENDS_NEXT"), translator.Translate("next"), style))
            friends.LoadNext();

        // restore state
        GUI.enabled = wasEnabled;

        // draw search field
        DrawSearchField();
    }

    /// <summary>
    /// Search runs on a click on the magnifier or on Enter while the text field has focus.
    /// </summary>
    private void DrawSearchField()
    {
        // get gui state
        bool wasEnabled = GUI.enabled;

        // setup button enabled state
        GUI.enabled = wasEnabled && !friends.loading;

        // search panel
        GUI.Label(Master2D.Rectangle("FRIENDS_SEARCH"), string.Empty, GUIStyles.GetStyle("button_bright"));

        // magnifying glass
        GUI.DrawTexture(Master2D.Rectangle("FRIENDS_SEARCH_ICON"), searchIcon, ScaleMode.ScaleToFit);

        // text field 
        GUIStyle style = GUI.skin.textField;
        // GUI.skin.textField is shared by every text field, so the alignment must be put back
        // before returning.
        TextAnchor anchor = style.alignment;
        style.alignment = TextAnchor.MiddleLeft;

        // text field without button
        bool clicked = false;
        // The key event is read before TextField runs, because the field may consume the event.
        bool pressedEnter = Event.current.type == EventType.KeyDown &&
                            (Event.current.keyCode == KeyCode.KeypadEnter || Event.current.keyCode == KeyCode.Return);

        // add name to intercept return button
        string searchField = "SearchField";
        // The name lets GetNameOfFocusedControl tell whether Enter was pressed inside this field.
        GUI.SetNextControlName(searchField);

        // draw field
        filter = GUI.TextField(Master2D.Rectangle("FRIENDS_SEARCH_TEXT"), filter, style);

        // check for return button
        bool pressedSearchButton = GUI.GetNameOfFocusedControl() == searchField && pressedEnter;

        // invisible button
        clicked = PelbevikButtonManager.Button(Master2D.Rectangle("FRIENDS_SEARCH_ICON"), string.Empty,
                                           GUIStyles.GetStyle("blank")) || pressedSearchButton;

        // restore anchor
        style.alignment = anchor;

        // check clicked
        if (clicked)
        {
            Debug.Log(String.Format("Search Friend ({0})", filter));
            // A new search always restarts at offset 0 with the list capacity as page size.
            friends.Load(filter);
        }

        // restore gui state
        GUI.enabled = wasEnabled;
    }
	
    /// <summary>
    /// The index picks both the friend and the "FRIENDS_TILE_n" layout rectangles, so the layout
    /// needs one rectangle per slot up to maxFriends.
    /// </summary>
    private void DrawTile(int index)
    {
        // set current friend
        Person friend = friends.list[index];

        // choose style
        GUIStyle style = GUIStyles.GetStyle("tile_upgrades");

        // check if this friend is selected
        bool isSelected = friend == selectedFriend;

        // draw background toggle
        if (PelbevikButtonManager.Toggle(Master2D.Rectangle("FRIENDS_TILE_" + index), isSelected, string.Empty, style, !isSelected))
            selectedFriend = friend;

        // choose style
        style = GUIStyles.GetStyle("text_white");

        // draw friend name
        GUI.Toggle(Master2D.Rectangle(String.Format("FRIENDS_TILE_LBL_{0}", index)), isSelected, friend.firstName, style);

        // draw friend pic
        GUI.DrawTexture(Master2D.Rectangle(String.Format("FRIENDS_TILE_IMG_{0}", index)), friend.picture, ScaleMode.ScaleToFit);
    }

    /// <summary>
    /// Lets callers yield until the first page has been requested; null when not logged in.
    /// </summary>
    public Coroutine LoadFriends()
    {
        return friends.Load();
    }
}
