/*
 * Loads a challenge named by a startup parameter and sets up the race it describes. Start waits
 * for the page parameters, stores the gift hash, tries a silent Facebook login, then asks the
 * server for the challenge on behalf of the logged-in user. A missing login or a null result
 * clears activeChallenge and goes back to the main menu. On success the level, vehicle and
 * upgrades are copied into the static selections before the level-loading scene starts.
 * activeChallenge is static, so it outlives this component until a race ends or is quit.
 */
using System.Collections;

using UnityEngine;


public class ChallengeManager : MonoBehaviour
{
	public LevelDatabase    levels;
	public VehicleDatabase  vehicles;
	public UpgradeDatabase  upgrades;

	public static Challenge activeChallenge { get; private set; }


	void Awake()
	{
		// Subscribed here and removed in OnDestroy, so a destroyed manager no longer clears the
		// challenge on race events.
		RaceEvents.onGeneralEvent += OnGeneralEvent;
	}


	IEnumerator Start()
	{
		yield return Support.WaitForParameters();

		CollectableSelector.SetGiftHash(Support.GetParameter("gift"));
		string challenge = Support.GetParameter("challenge");
		yield return Facebook.TrySilentLogin();

		if(!Facebook.IsLoggedIn())
		{
			OnInvalidChallenge();
			yield break;
		}

		GetChallengeRequest req = new GetChallengeRequest(challenge, Facebook.user.id);
		yield return req.Start();

		if(req.result == null)
			OnInvalidChallenge();
		else
			OnChallengeLoaded(req.result);
	}


	void OnGeneralEvent(RaceEvents.EventType eventType, float timeStamp)
	{
		if(eventType == RaceEvents.EventType.GAME_ENDED || eventType == RaceEvents.EventType.GAME_QUIT)
		{
			activeChallenge = null;
		}
	}


	void OnDestroy()
	{
		RaceEvents.onGeneralEvent -= OnGeneralEvent;
	}


	void OnInvalidChallenge()
	{
		Debug.Log("Loading challenge failed");

		activeChallenge = null;
		SceneLoader.LoadScene("_MainMenu");
	}


	void OnChallengeLoaded(Challenge c)
	{
		activeChallenge = c;

		LevelSelection.selectedLevel   = levels.GetLevel(activeChallenge.levelId);
		VehicleSelection.selectedVehicle = vehicles.GetVehicle(activeChallenge.vehicleId);

		System.Text.StringBuilder ub = new System.Text.StringBuilder();
		VehicleSelection.selectedUpgrades.Clear();
		// Upgrades are picked in database order, not challenge order. Challenge ids with no
		// database entry are skipped without a log entry.
		foreach(UpgradeInfo upgrade in upgrades.upgrades)
		{
			if(System.Array.IndexOf(activeChallenge.upgradeIds, upgrade.id) >= 0)
			{
				ub.Append(upgrade.id).Append(",");
				VehicleSelection.selectedUpgrades.Add(upgrade);
			}
		}

		// Drops the trailing comma, so ids 2 and 5 log as "2,5". With no matching upgrades the
		// builder stays empty.
		int length = ub.Length;
		if(length > 0)
			ub.Remove(length - 1, 1);

		Debug.Log(string.Format("[CH] Challenge Loaded (level:{0}, vehicle:{1}, upgrades:{2})", 
			activeChallenge.levelId, activeChallenge.vehicleId, ub));

		SceneLoader.LoadScene("_LevelLoading");
	}
}
