/*
 * Expanded leaderboard panel that works alongside a smaller one. It shows level and vehicle
 * toggles plus paging that follows its first score set, and its back action hands control back to
 * smallScores. On activation it takes over the smaller panel's selected level and loads the first
 * page for it. The selected vehicle defaults lazily to the first entry of the vehicle database.
 */
using UnityEngine;

public class LargeScores : HighscoreSubScreen
{
    public HighscoreSubScreen smallScores;

    private VehicleDatabase _vehicleData;
    private VehicleInfo _selectedVehicle;

    /// <summary>
    /// Holds the blocked state from the previous frame. Starting true means a platform back press
    /// is acted on only after a full frame without blockAll, including the frame right after
    /// Activate clears it.
    /// </summary>
    private bool wasBlocked = true;

    protected VehicleDatabase vehicleData {
        get {
            if(_vehicleData == null) {
                _vehicleData = Utils.GetComponentWithTag<VehicleDatabase>("DataCollection");
            }
            return _vehicleData;
        }
    }

    public VehicleInfo selectedVehicle {
        get {
            if(_selectedVehicle == null) {
                _selectedVehicle = vehicleData.vehicles[0];
            }
            return _selectedVehicle;
        }
        protected set {
            _selectedVehicle = value;
        }
    }


    private void Update() {
        if(ButtonManager.platformBackButtonDown && !wasBlocked) {
            Back();
        }

        wasBlocked = blockAll;
    }

    protected override void DrawGUI() {
        bool prevEnabled = GUI.enabled;

        // The buttons are disabled while a request is held, without combining this with the
        // incoming enabled state; that state is restored at the end.
        GUI.enabled = !blockRequests;

        // Paging follows only the first score set, so scoreSets must have at least one entry.
        LeaderBoard primaryBoard = scoreSets[0].leaderboard;

        Element2D buttonList = Master2D.GetElement2D("LEADERBOARD_BUTTONS_LEVELS");
        TableSettings tableSettings = buttonList.tableSettings;
        int count = levelData.levels.Length;

        // The grid is forced to fit exactly count buttons, and button i takes cell (i, 0).
        tableSettings.ForceGrid(count, 1);

        for(int i = 0; i < count; i++) {
            LevelInfo info = levelData.levels[i];
            bool selected = (info == selectedLevel);
            bool toggled = PelbevikButtonManager.Toggle(tableSettings.GetRect(buttonList.rect, i, 0), selected, translator.Translate(info.name), GUI.skin.button);

            if(toggled && !selected) {
                selectedLevel = info;
                GetScores(selectedLevel.id, selectedVehicle.id, 0);
            }
        }

        buttonList = Master2D.GetElement2D("LEADERBOARD_BUTTONS_VEHICLES");
        tableSettings = buttonList.tableSettings;
        count = vehicleData.vehicles.Length;

        tableSettings.ForceGrid(count, 1);

        for(int i = 0; i < count; i++) {
            VehicleInfo info = vehicleData.vehicles[i];
            bool selected = (info == selectedVehicle);
            bool toggled = PelbevikButtonManager.Toggle(tableSettings.GetRect(buttonList.rect, i, 0), selected, translator.Translate(info.name), GUI.skin.button);

            if(toggled && !selected) {
                selectedVehicle = info;
                GetScores(selectedLevel.id, selectedVehicle.id, 0);
            }
        }


        buttonList = Master2D.GetElement2D("LEADERBOARD_BUTTONS_PAGES");
        GUI.enabled = primaryBoard.hasPrev && !blockRequests;
        if(PelbevikButtonManager.Button(buttonList.tableSettings.GetRect(buttonList.rect, 0, 0), "<<", ButtonType.BACK)) {
            // first is a 1-based rank and offsets are zero-based: first 13 with length 6 gives
            // offset 6, and the clamp keeps the offset from going below 0.
            int desiredOffset = Mathf.Max(primaryBoard.first - 1 - primaryBoard.leaderboardLength, 0);
            GetScores(selectedLevel.id, selectedVehicle.id, desiredOffset);
        }

        GUI.enabled = primaryBoard.hasNext && !blockRequests;
        if(PelbevikButtonManager.Button(buttonList.tableSettings.GetRect(buttonList.rect, 1, 0), ">>", ButtonType.DEFAULT)) {
            int desiredOffset = primaryBoard.first - 1 + primaryBoard.leaderboardLength;
            GetScores(selectedLevel.id, selectedVehicle.id, desiredOffset);
        }


        GUI.enabled = !blockAll;
        if(PelbevikButtonManager.Button(Master2D.Rectangle("LEADERBOARD_BACK"), translator.Translate("back"), ButtonType.DEFAULT)) {
            Back();
        }

        GUI.enabled = prevEnabled;
    }

    public override void Back() {
        // Reactivates the small panel before deactivating this one, so the swap happens in one
        // call with both fades running together.
        base.Back();
        smallScores.Activate();
        Deactivate();
    }

    protected override void OnActivate() {
        selectedLevel = smallScores.selectedLevel;
        GetScores(selectedLevel.id, selectedVehicle.id, 0);
    }
}
