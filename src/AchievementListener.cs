/*
 * Shows each unlocked achievement's messageID as a HUD message. The HUD is found by tag on the
 * first unlock and cached after that.
 */
using UnityEngine;

public class AchievementListener : MonoBehaviour {
    private HUD _hud;
    private HUD hud {
        get {
            // Unity's null check also treats a destroyed HUD as null, so the lookup runs again
            // after the HUD is replaced.
            if (_hud == null) {
                _hud = Utils.GetComponentWithTag<HUD>();
            }
            return _hud;
        }
    }
    
    private void Awake() {
        Achievement.onAchievementUnlocked += OnAchievementUnlocked;
    }

    private void OnAchievementUnlocked(Achievement ach) {
        hud.DisplayMessage(ach.messageID, true);
    }

    private void OnDestroy() {
        Achievement.onAchievementUnlocked -= OnAchievementUnlocked;
    }
}
