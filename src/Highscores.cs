/*
 * Outer highscore screen that fades in over one second, activates its first sub screen if there is
 * one, and draws only a translated title.
 */
using UnityEngine;

public class Highscores : GuiScreen {

    public HighscoreSubScreen[] subScreens = new HighscoreSubScreen[0];


    protected override void OnReady() { 
        FadeIn(1);
        if(subScreens.Length > 0)
            subScreens[0].Activate();
    }


    protected override void DrawGUI() {
        GUI.Label(Master2D.Rectangle("LEADERBOARD_TITLE"), translator.Translate("_Highscores"));
    }

}
