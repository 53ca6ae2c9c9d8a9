using UnityEngine;

/// <summary>
/// Wraps event logging with a fixed set of categories, using the loaded scene as the page.
/// </summary>
public static class PelbevikAnalytics {

    public enum Categories {
        GeneralEvent,  //< for all events that are neither ingame nor socal.
        GameEvent,     //< all events while being in the level editor or ingame.
        SocalEvent     //< all external (socal) media events (like Likes, Tweets, etc)
    }

    public static void SaveEvent(Categories category, string action, string description) {
        // Value defaults to 0 when not given.
        PelbevikAnalytics.SaveEvent(category, action, description, 0);
    }
    public static void SaveEvent(Categories category, string action, string description, int value) {
        GoogleAnalytics.LogEvent(Application.loadedLevelName, category.ToString(), action, description, value);
    }

}
