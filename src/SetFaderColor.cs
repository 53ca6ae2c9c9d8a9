/*
 * Sets up a screen fader on Awake from per-platform settings. The web player maps to Web and an
 * iPhone player to iOS; every other runtime, editor included, maps to Android. The first entry for
 * that platform is used, and a missing or disabled entry leaves the fader untouched.
 */
using System.Collections.Generic;
using UnityEngine;

public class SetFaderColor : MonoBehaviour {
    
    public enum Platform {
        Web,
        Android,
        iOS
    }

    public enum FaderType {
        GUI,
        Mesh
    }

    [System.Serializable]
    public class FaderSettings {
        public Platform platform;
        public bool enable = true;
        public float fadeDuration;
        public FaderType type;

        public Color color = Color.black;
    }

    public List< FaderSettings > faderSettings = new List< FaderSettings >();
    
    void Awake() {
        SetFader();
    }
    
    void SetFader() {
        Platform currentPlatform = Application.isWebPlayer ? Platform.Web : ( Application.platform == RuntimePlatform.IPhonePlayer ? Platform.iOS : Platform.Android );
        // List.Find returns the first match, so later duplicates for the same platform are
        // ignored.
        FaderSettings setting = faderSettings.Find( ( fs ) => fs.platform == currentPlatform );
        if( setting == null || !setting.enable ) {
            return;
        }
        
        switch( setting.type ) {
        case FaderType.GUI:
            FaderOnGUI.color = setting.color;
            // The setting's colour is applied, then the fader fades to that colour's own alpha
            // over fadeDuration.
            FaderOnGUI.FadeTo( setting.color.a, setting.fadeDuration );
            break;
            
        case FaderType.Mesh:
            Fader.color = setting.color;
            Fader.FadeTo( setting.color.a, setting.fadeDuration );
            break;
        }
    }
}
