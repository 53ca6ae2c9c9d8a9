/*
 * On Start, creates the race-event analytics recorder, initialises GoogleAnalytics, and logs a
 * GameLoaded event with the platform name. Initialize must come before this first SaveEvent,
 * because LogEvent throws when GoogleAnalytics is not initialised.
 */
using UnityEngine;

public class InitalizeAnalytics : MonoBehaviour {
    private readonly string account = "UA-#######-#";
    private readonly string domain = "game-demo.example";

	// Use this for initialization
	void Start () {

        new RegisterGameAnalytics();

        GoogleAnalytics.Initalize(account, domain);

        var platform = Application.platform.ToString();
        Debug.Log(platform);

        PelbevikAnalytics.SaveEvent(PelbevikAnalytics.Categories.GeneralEvent, "GameLoaded", platform);
	}

}
