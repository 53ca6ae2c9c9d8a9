/*
 * Drives the game's server requests, profile saving, score pages, card paging, gifts, challenges,
 * request signing and localization through the player host and checks what each returns. The
 * constructor gives every fact a new process and prefs file. Each request is started, the host is
 * stepped until the request reports finished, and only then is its result read; Run keeps that
 * order. One fact changes Server.hashKey and puts it back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityHost;
using Xunit;
using static PlayerHost;

/// <summary>
/// The game's own requests against the server stand-in.
/// </summary>
public class ServerTests
{
	/// <summary>
	/// xUnit builds a new instance for each fact, so every test starts from its own process and
	/// prefs file.
	/// </summary>
	public ServerTests()
	{
		NewProcess(NewPrefsFile());
	}

	/// <summary>
	/// Reading result before StepUntil sees finished would return whatever the request holds before
	/// it completes.
	/// </summary>
	static T Run<T>(Request<T> request)
	{
		request.Start();
		StepUntil(() => request.finished);
		return request.result;
	}

	[Fact]
	public void FacebookProfileIsSavedAndLoadedAgain()
	{
		Facebook.OnUserData(JSON.JsonDecode("[{\"uid\":\"100006\",\"name\":\"Fay Ellis\",\"first_name\":\"Fay\",\"pic_square\":\"resources/img/users/100006.png\"}]"));
		Profile profile = Profile.activeProfile;
		// Loading is asynchronous, so the type and level checks wait until loading clears.
		StepUntil(() => !profile.loading);
		Assert.IsType<FacebookProfile>(Profile.activeProfile);
		Assert.True(profile.HasLevel(2) && !profile.HasLevel(3));

		profile.AddCoins(150);
		profile.CompleteLevel(2);
		// One host step after the changes is expected to start a save.
		Host.Step();
		Assert.True(profile.saving);
		// A change made while it saves is saved next.
		profile.AddCoins(25);
		StepUntil(() => !profile.saving);
		// The 25 coins added mid-save must start a second save within the 1f wait.
		Assert.True(WaitFor(() => profile.saving, 1f));
		StepUntil(() => !profile.saving);

		FacebookProfile again = new FacebookProfile("100006");
		again.Load();
		StepUntil(() => !again.loading);
		Assert.Same(again, Profile.activeProfile);
		// 150 plus 25 gives 175, so both saves reached the server.
		Assert.Equal(175, again.GetCoins());
		Assert.True(again.HasLevel(3));
	}

	[Fact]
	public void SavedScoresAreRankedFilteredAndPaged()
	{
		// The last two saves differ in the second or third argument from the others, so the (2, 1)
		// query below leaves them out.
		Assert.True(Run(new SaveRequest(500, 2, 1, new int[] { 0, 2 }, "100002")));
		Assert.True(Run(new SaveRequest(900, 2, 1, new int[0], "100003")));
		Assert.True(Run(new SaveRequest(700, 2, 1, new int[0], "100004")));
		Assert.True(Run(new SaveRequest(800, 2, 1, new int[0], "100003")));
		Assert.True(Run(new SaveRequest(990, 2, 0, new int[0], "100005")));
		Assert.True(Run(new SaveRequest(999, 1, 1, new int[0], "100005")));

		// For (2, 1) the scores are 900, 800, 700 and 500, ranked 1 to 4; player 100003 appears
		// twice, so every save is its own entry, and a page of 3 leaves one more.
		HighscoreRequest first = new HighscoreRequest(2, 1, -1, 3);
		List<ScoreEntry> page = Run(first);
		Assert.Equal(new[] { "Carl Brandt", "Carl Brandt", "Dana Cole" }, page.Select(e => e.player.name));
		Assert.Equal(new[] { 1, 2, 3 }, page.Select(e => e.rank));
		Assert.Equal(new[] { 900, 800, 700 }, page.Select(e => e.score));
		Assert.True(first.hasNext);
		Assert.False(first.hasPrev);

		// The fifth argument skips the first 3 entries, leaving rank 4 with 500.
		HighscoreRequest second = new HighscoreRequest(2, 1, -1, 3, 3);
		ScoreEntry last = Assert.Single(Run(second));
		Assert.Equal(4, last.rank);
		Assert.Equal("100002", last.player.id);
		Assert.False(second.hasNext);
		Assert.True(second.hasPrev);
	}

	[Fact]
	public void ScoreListKeepsTheLowestAndHighestRank()
	{
		ScoreList scores = new ScoreList(10);
		scores.Add(new ScoreEntry(4, null, 700));
		scores.Add(new ScoreEntry(2, null, 900));
		scores.Add(new ScoreEntry(5, null, 500));
		// Entries go in out of order, yet first and last are rank 2 and 5.
		Assert.Equal(new[] { 2, 5 }, new[] { scores.first.rank, scores.last.rank });
		Assert.True(scores.hasPrev && scores.hasNext);
	}

	[Fact]
	public void CardsArePagedWithTheirPictures()
	{
		GetCardRequest page = new GetCardRequest(16, 3);
		List<CollectableInfo> cards = Run(page);
		Assert.Equal(new[] { 16, 17, 18 }, cards.Select(c => c.id));
		Assert.True(page.hasNext);

		GetCardRequest last = new GetCardRequest(18, 3);
		// Starting at 18 with a count of 3 yields only 18 and 19, so nothing follows.
		Assert.Equal(new[] { 18, 19 }, Run(last).Select(c => c.id));
		Assert.False(last.hasNext);

		cards[0].LoadPicture();
		StepUntil(() => cards[0].picLoaded);
		Assert.Equal(16, cards[0].picture.width);
	}

	[Fact]
	public void SharedCardsAreRedeemedOnce()
	{
		// The first key is kept to redeem; the second share goes to the same recipient.
		string gift = Run(new ShareCardRequest("100001", "100007", 5));
		Assert.False(string.IsNullOrEmpty(gift));
		Assert.False(string.IsNullOrEmpty(Run(new ShareCardRequest("100001", "100007", 9))));

		RedeemGiftsRequest redeem = new RedeemGiftsRequest("100007", gift);
		// One key redeems both shared cards, 5 and 9, while requestedId names the key's own card.
		Assert.Equal(new[] { 5, 9 }, Run(redeem));
		Assert.Equal(5, redeem.requestedId);
		Assert.Empty(Run(new RedeemGiftsRequest("100007", string.Empty)));
	}

	[Fact]
	public void ChallengeIsSetAndFetchedWithTheChallengersUpgrades()
	{
		// The fourth array, {1, 3}, comes back as the challenge's upgradeIds.
		ProfileData data = new ProfileData(0, new[] { 0, 1, 2 }, new[] { 0, 1 }, new[] { 1, 3 }, new int[0], new int[0]);
		Assert.Equal(ServerResponse.SUCCESS, Run(new SaveProfileRequest(data, "100008")));
		string hash = Run(new SetChallengeRequest("100008", "100009", 1234, 2, 0));

		Challenge challenge = Run(new GetChallengeRequest(hash, "100009"));
		Assert.Equal("Hana Grant", challenge.challenger.name);
		Assert.Equal(new[] { 1234, 2, 0 }, new[] { challenge.score, challenge.levelId, challenge.vehicleId });
		Assert.Equal(new[] { 1, 3 }, challenge.upgradeIds);
		// An unknown hash yields null rather than a challenge.
		Assert.Null(Run(new GetChallengeRequest("no-such-challenge", "100009")));
	}

	[Fact]
	public void SignaturesWithAnotherKeyAreRefusedBothWays()
	{
		// Signing with a key the server does not share makes reads come back empty and saves
		// report ERROR.
		Server.hashKey = "ANOTHER_KEY";
		try
		{
			GetCardRequest cards = new GetCardRequest(0, 4);
			Assert.Empty(Run(cards));
			Assert.False(cards.hasNext);

			ProfileData data = new ProfileData(5, new[] { 0 }, new[] { 0 }, new int[0], new int[0], new int[0]);
			Assert.Equal(ServerResponse.ERROR, Run(new SaveProfileRequest(data, "100010")));
		}
		finally
		{
			// Restoring the key keeps later tests signing correctly.
			Server.hashKey = Support.hashKey;
		}
	}

	[Fact]
	public void LocalizationLoadsTheTranslatorFromTheWebRoot()
	{
		Translator translator = Localization.GetTranslator("localization");
		// The translator loads asynchronously; its language becomes "us" once ready.
		StepUntil(() => translator.language == "us");
		Assert.Equal("Play", translator.Translate("play"));
		Assert.Equal("Costs 1,500 coins", translator.TranslateReplace("store_costs", "1,500"));
	}
}
