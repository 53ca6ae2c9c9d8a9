/*
 * Tests the page requests: each test gets a new instance, whose constructor starts a fresh player
 * process with its own prefs file; Run then steps frames until a request finishes and returns its
 * result.
 */
using System.Collections;
using UnityHost;
using Xunit;

/// <summary>
/// The FB_* page requests through JSRequest, answered by the web page stand-in.
/// </summary>
public class PageTests
{
	/// <summary>
	/// Built from a single-entry JSON dictionary that the login request uses.
	/// </summary>
	readonly Translator translator = new Translator("{\"language\":\"us\",\"subject\":\"localization\",\"dictionary\":{\"fb_login_message\":\"Let's race with your friends\"}}", "test");

	public PageTests()
	{
		PlayerHost.NewProcess(PlayerHost.NewPrefsFile());
	}

	static T Run<T>(JSRequest<T> request)
	{
		request.Start();
		// Fails after ten seconds of frames.
		PlayerHost.StepUntil(() => request.finished);
		return request.result;
	}

	[Fact]
	public void LoginRequestGivesTheSignedInUser()
	{
		Person user = Run(new FB_LoginRequest(translator));

		Assert.Equal("100001", user.id);
		Assert.Equal("Alex", user.firstName);
	}

	[Fact]
	public void GraphRequestPostsOnAFriendsWall()
	{
		Run(new FB_LoginRequest(translator));
		Hashtable post = new Hashtable {{"message", ""}, {"name", "Bea's gift"}};

		Hashtable result = Assert.IsType<Hashtable>(Run(new FB_GraphRequest("/100002/feed", "POST", post)));

		Assert.StartsWith("100002_", (string)result["id"]);
	}

	[Fact]
	public void RequestsWithoutFBSGiveNull()
	{
		// With this flag set, the request returns null and sets its response to "FBS undefined".
		WebPage.fbsOff = true;
		FB_GraphRequest request = new FB_GraphRequest("/me/feed", "POST", new Hashtable());

		Assert.Null(Run(request));
		Assert.Equal("FBS undefined", request.response);
	}
}
