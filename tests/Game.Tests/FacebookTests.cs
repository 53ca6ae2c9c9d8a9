using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityHost;
using Xunit;

/// <summary>
/// Facebook sign-in through the game's Facebook class and the plugin stand-in; the profile comes
/// from the server stand-in.
/// </summary>
public class FacebookTests
{
	static readonly GameServer server = GameServer.Start(0);

	public FacebookTests()
	{
		ResetOnServer();
		FacebookAndroid.refuseLogin = false;
		Facebook.Logout();
		Facebook.RemoveLoginMenu();
	}

	/// <summary>
	/// A fresh engine whose page lies on the server stand-in, with the tree's data also when the
	/// tests are built outside it.
	/// </summary>
	internal static void ResetOnServer()
	{
		string root = Root();
		FacebookServer.dataFile = server.facebookFile = Path.Combine(root, "stubs", "facebook.json");
		server.webRoot = Path.Combine(root, "web");
		Host.Reset();
		Host.AbsoluteURL = server.pageUrl;
		// Support keeps the folder of the first page it saw.
		typeof(Support).GetField("webRoot", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, string.Empty);
	}

	static string Root([CallerFilePath] string source = "")
	{
		return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source), "..", ".."));
	}

	internal static void StepUntil(Func<bool> done)
	{
		for(int i = 0; i < 300 && !done(); i++)
			Host.Step();
		Assert.True(done());
	}

	static void LogIn()
	{
		Facebook.Login();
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
