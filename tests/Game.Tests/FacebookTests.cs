/*
 * Each test starts a new process with a new prefs file. It then signs in through the game's
 * Facebook class and steps frames until the asynchronous result arrives. The tests cover a
 * successful login with its FacebookProfile, logout back to a LocalProfile, a refused login, and
 * paging through friends.
 */
using System;
using System.IO;
using System.Linq;
using UnityHost;
using Xunit;
using static PlayerHost;

/// <summary>
/// Facebook sign-in through the game's Facebook class and the plugin stand-in; the profile comes
/// from the server stand-in.
/// </summary>
public class FacebookTests
{
	public FacebookTests()
	{
		NewProcess(NewPrefsFile());
	}

	static void LogIn()
	{
		Facebook.Login();
		// Waits for both the login result and the profile load, so the asserts can read the
		// FacebookProfile.
		StepUntil(() => Facebook.loginResult != ServerResponse.PENDING && !Profile.activeProfile.loading);
	}

	[Fact]
	public void LoginSignsInTheUserAndLoadsTheirProfile()
	{
		LogIn();

		Assert.Equal(ServerResponse.SUCCESS, Facebook.loginResult);
		Assert.Equal("100001", Facebook.user.id);
		Assert.Equal("Alex Driver", Facebook.user.name);
		Assert.True(Facebook.IsLoggedIn());
		Assert.Equal("100001", Assert.IsType<FacebookProfile>(Profile.activeProfile).facebookId);
	}

	[Fact]
	public void LogoutEndsTheSessionAndGoesBackToALocalProfile()
	{
		LogIn();
		Facebook.Logout();

		Assert.Null(Facebook.user);
		Assert.False(Facebook.HasSession());
		Assert.IsType<LocalProfile>(Profile.activeProfile);
	}

	[Fact]
	public void RefusedLoginLeavesNoUser()
	{
		FacebookAndroid.refuseLogin = true;
		Facebook.Login();
		StepUntil(() => Facebook.loginResult != ServerResponse.PENDING);

		Assert.Equal(ServerResponse.ERROR, Facebook.loginResult);
		Assert.Null(Facebook.user);
		Assert.False(Facebook.IsLoggedIn());
	}

	[Fact]
	public void FriendsListPagesThroughTheFriendsMatchingTheFilter()
	{
		LogIn();
		// The filter matches ten friends. A page size of 9 gives a first page of nine with only
		// hasNext set, then the tenth friend alone with only hasPrev set.
		FriendsList friends = new FriendsList(9);

		friends.Load("A");
		StepUntil(() => !friends.loading);
		Assert.Equal(new[] {"Bea Allard", "Carl Brandt", "Dana Cole", "Eli Dawson", "Fay Ellis", "Hana Grant", "Ivo Hart", "Jade Ingram", "Kurt Jansen"},
			friends.list.Select(p => p.name));
		Assert.True(friends.hasNext);
		Assert.False(friends.hasPrev);

		friends.LoadNext();
		StepUntil(() => !friends.loading);
		Assert.Equal(new[] {"Lena Kovac"}, friends.list.Select(p => p.name));
		Assert.False(friends.hasNext);
		Assert.True(friends.hasPrev);
	}
}
