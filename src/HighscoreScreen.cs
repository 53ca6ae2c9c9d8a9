/*
 * Full-page leaderboard where the player picks a level and a vehicle with toggles and pages
 * through one LeaderBoard's results. Each selection change or page step goes through GetScores,
 * whose coroutine holds blockRequests while the board loads, so overlapping requests are dropped.
 * Leaving by either back button adds a blockAll hold, fades out and loads the previous scene. The
 * level and vehicle databases are found lazily by tag on first use.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class HighscoreScreen : GuiScreen {
    public LeaderBoard leaderboard;

    private LevelDatabase _levelData;
    private VehicleDatabase _vehicleData;

    /// <summary>
    /// Hold counters behind blockRequests and blockAll: each true assignment adds one and each
    /// false assignment removes one.
    /// </summary>
    private int _blockRequests;
    private int _blockAll;
    
    protected LevelDatabase levelData {
        get {
            if(_levelData == null) {
                _levelData = Utils.GetComponentWithTag<LevelDatabase>("DataCollection");
            }
            return _levelData;
        }
    }

    protected VehicleDatabase vehicleData {
        get {
            if(_vehicleData == null) {
                _vehicleData = Utils.GetComponentWithTag<VehicleDatabase>("DataCollection");
            }
            return _vehicleData;
        }
    }
    
    protected int selectedLevelId;
    protected int selectedVehicleId;

    // -- The block keeps track of the amount of times we need to block something, this so that using more 'block effects' double (or n) does not screw it all up -- //

    protected bool blockRequests {
        get {
            // True only when at least one request hold is active and no blockAll hold is. Example:
            // two overlapping holders give _blockRequests 2, and one releasing leaves 1, still
            // blocked.
            return _blockRequests > 0 && !blockAll;
        }
        set {
            if(value)
                _blockRequests++;
            else
                _blockRequests--;
        }
    }

    protected bool blockAll {
        get {
            return _blockAll > 0;
        }
        set {
            if(value)
                _blockAll++;
            else
                _blockAll--;
        }
    }

	protected override void OnReady () {
		Debug.Log ("[FB] - Debug - Login status: " + Facebook.loginResult.ToString ());
		// The screen and the board appear at once through zero-duration fades, then the first page
		// is requested for the preselected ids, which both start at 0.
		FadeIn (0);
        leaderboard.FadeIn(0);


        GetScores(selectedLevelId, selectedVehicleId, 0);
        FaderOnGUI.FadeIn();
    }


    protected override void DrawGUI() {
        // The incoming GUI.enabled is saved so that each local enable change is combined with it
        // and then restored, which keeps a disabled parent disabled.
        bool prevEnabled = GUI.enabled;
        
        GUIStyle style = GUIStyles.GetStyle("button_back");

        GUI.enabled = prevEnabled && !blockAll;
        if(PelbevikButtonManager.Button(Master2D.Rectangle("INTERFACE_BACK"), translator.Translate("back"), style, ButtonType.BACK)) {
            Back();
        }
        GUI.enabled = prevEnabled;

        style = GUIStyles.GetStyle("screen_title");

        GUI.Label(Master2D.Rectangle("LEADERBOARD_TITLE"), translator.Translate("leaderboard_title"), style);
        GUI.Label(Master2D.Rectangle("LEADERBOARD_RANK"), translator.Translate("leaderboard_rank"), style);
        GUI.Label(Master2D.Rectangle("LEADERBOARD_USER"), translator.Translate("leaderboard_user"), style);
        GUI.Label(Master2D.Rectangle("LEADERBOARD_SCORE"), translator.Translate("leaderboard_score"), style);

        Rect r = Master2D.Rectangle("LEADERBOARD_INSET");
        style = GUIStyles.GetStyle("inset_background");
        GUI.Label(r, string.Empty, style);

        style = GUIStyles.GetStyle("inset_border");
        GUI.Label(r, string.Empty, style);

        Color lc = FadedColor(Globals.lineColor);
        DrawColor(Master2D.Rectangle("LEADERBOARD_TITLE_LINE"), lc);
        DrawColor(Master2D.Rectangle("LEADERBOARD_TABLE_LINE"), lc);

        style = GUIStyles.GetStyle("button_green");

        // Like back, the main menu button stays disabled once leaving has begun.
        GUI.enabled = prevEnabled && !blockAll;
        if(PelbevikButtonManager.Button(Master2D.Rectangle("LEADERBOARD_MENU"), translator.Translate("_MainMenu"), style, ButtonType.BACK)) {
            Back();
        }
        GUI.enabled = prevEnabled;
        
        style = GUIStyles.GetStyle("button_toggle");

        // -- Levels -- //
        
        for(int i = 0; i < levelData.levels.Length; i++) {
            LevelInfo info = levelData.levels[i];
            bool isSelected = info.id == selectedLevelId;
            bool isToggled = PelbevikButtonManager.Toggle(Master2D.Rectangle("LEADERBOARD_LEVEL_" + i), isSelected, translator.Translate(info.name), style);
            // A click on an unselected level only takes effect while the board is not loading, so
            // the selection cannot drift from the page being fetched. Each toggle's rectangle
            // comes from a layout element named with its index.
            if(isToggled && !isSelected && leaderboard.status != LeaderBoard.Status.LOADING) {
                selectedLevelId = info.id;
                GetScores(selectedLevelId, selectedVehicleId, 0);
            }
        }
        
        for(int i = 0; i < vehicleData.vehicles.Length; i++) {
            VehicleInfo info = vehicleData.vehicles[i];
            bool isSelected = info.id == selectedVehicleId;
            bool isToggled = PelbevikButtonManager.Toggle(Master2D.Rectangle("LEADERBOARD_VEHICLE_" + i), isSelected, translator.Translate(info.name), style);
            if(isToggled && !isSelected && leaderboard.status != LeaderBoard.Status.LOADING) {
                selectedVehicleId = info.id;
                GetScores(selectedLevelId, selectedVehicleId, 0);
            }
        }


        
        style = GUIStyles.GetStyle("button_bright");

        GUI.enabled = prevEnabled && (leaderboard.hasPrev && !blockRequests);
        if(PelbevikButtonManager.Button(Master2D.Rectangle("LEADERBOARD_PREV"), translator.Translate("prev"), style)) {
            // Offsets are zero-based while first is a 1-based rank. With first 13 and length 6 the
            // previous page starts at offset 6, covering ranks 7 to 12, and the clamp keeps the
            // offset from going below 0.
            int desiredOffset = Mathf.Max(leaderboard.first - 1 - leaderboard.leaderboardLength, 0);
            GetScores(selectedLevelId, selectedVehicleId, desiredOffset);
        }

        GUI.enabled = prevEnabled && (leaderboard.hasNext && !blockRequests);
        if(PelbevikButtonManager.Button(Master2D.Rectangle("LEADERBOARD_NEXT"), translator.Translate("next"), style)) {
            // With first 7 and length 6 the next page starts at offset 12, which is rank 13.
            int desiredOffset = leaderboard.first - 1 + leaderboard.leaderboardLength;
            GetScores(selectedLevelId, selectedVehicleId, desiredOffset);
        }

    }
    
    protected Coroutine GetScores(int levelId, int vehicleId, int offset) {
        return StartCoroutine(_GetScores(levelId, vehicleId, offset));
    }

    private IEnumerator _GetScores(int levelId, int vehicleId, int offset) {
        // A request made while another is still loading is dropped, not queued, and the hold is
        // released only after LoadScores finishes.
        if(blockRequests)
            yield break;
        blockRequests = true;

        yield return leaderboard.LoadScores(levelId, vehicleId, -1, offset);

        blockRequests = false;
    }

    public override void Back() {
        // blockAll is raised before the fade starts, so every button guarded by it stays disabled
        // until the scene changes.
        base.Back();
        blockAll = true;
        StartCoroutine(_Back());
    }
    private IEnumerator _Back() {
        // Falls back to the main menu scene when no previous scene is recorded, and the fade-out
        // completes before loading begins.
        string scene = String.IsNullOrEmpty(SceneLoader.previousScene) ? "_MainMenu" : SceneLoader.previousScene;
        yield return FaderOnGUI.FadeOut();
        yield return SceneLoader.LoadScene(scene);
    }
}
