/*
 * Base component for every achievement. On Awake it reads its unlocked state from the active
 * profile and subscribes to race and profile events. Subclasses track their own progress and call
 * AchievementUnlocked, which raises the static onAchievementUnlocked event once and records the
 * unlock in the active profile. A game end, quit or reset clears progress through ResetProgress
 * unless the achievement is persistent. Subclass overrides of Initalize and OnDestroy must call
 * the base version so that subscriptions are added and removed in pairs.
 */
using UnityEngine;

public abstract class Achievement : MonoBehaviour {
    #region Delegates

    public delegate void UnlockHandler(Achievement ach);

    #endregion

    public enum Type {
        passing,
        boosting,
        collision,
        fuel,
        offroad
    }

    public Type type;

    public string messageID;
    public Texture2D icon;
    public int id;

    public int reward = 1;
    public bool persistent;

    public static event UnlockHandler onAchievementUnlocked;

    /// <summary>
    /// Re-read whenever a profile loads, so it follows the loaded profile rather than this session
    /// alone.
    /// </summary>
    public bool unlocked { get; private set; }
    
    private void Awake() {
        Initalize();
    }

    /*
     * Sets up events and checks weathr achievement is unlocked.
     */
    protected virtual void Initalize() {
        CheckAchievment(Profile.activeProfile);

        RaceEvents.onGeneralEvent += OnStateChange;
        Profile.onProfileLoaded += OnProfileChanged;
    }

    private void CheckAchievment(Profile profile) {
        unlocked = profile.HasAchievement(id);
    }

    private void OnProfileChanged(Profile profile) {
        CheckAchievment(profile);
    }

    /*
     * Marks the achievement as unlocked and invokes events..
     */
    protected void AchievementUnlocked() {
        // Repeated calls after an unlock do nothing, so listeners and the profile each see one
        // unlock. The event fires before unlocked is set, so a listener reading ach.unlocked still
        // sees false.
        if (unlocked) return;

        if(onAchievementUnlocked != null) {
            onAchievementUnlocked(this);
        }

        unlocked = true;
        Profile.activeProfile.UnlockAchievement(this);
    }

    /*
     * Resets progress only if this is achievement is not persistent
     */
    public void ResetProgress() {
        if (persistent) return;

        OnReset();
    }

    /*
     * Resets regardless of persistency.
     */
    public void Reset() {
        // Clears only the local flag; the profile keeps its record, and the next profile load
        // restores the flag from it.
        unlocked = false;
        OnReset();
    }

    /*
     * Resets achievements to be reached for the next level/gamestate/etc.
     */
    protected abstract void OnReset();
    
    /*
     * OnDestroy
     */
    protected virtual void OnDestroy() {
        RaceEvents.onGeneralEvent -= OnStateChange;
        Profile.onProfileLoaded -= OnProfileChanged;
    }

    /// <summary>
    /// GAME_START and GAME_RESTART are ignored here, so progress survives a restart until one of
    /// these three events arrives.
    /// </summary>
    private void OnStateChange(RaceEvents.EventType state, float timeStamp) {
        if (state == RaceEvents.EventType.GAME_ENDED ||
            state == RaceEvents.EventType.GAME_QUIT ||
            state == RaceEvents.EventType.GAME_RESET) {

            ResetProgress();
        }
    }
}
