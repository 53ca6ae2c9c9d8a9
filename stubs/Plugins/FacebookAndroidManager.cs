// Stands in for the Android Facebook plugin's manager, which turns the plugin's answers into
// events; here FacebookAndroid raises them on a later frame.
using System;

public static class FacebookAndroidManager
{
	public static event Action authDidSucceedEvent;
	public static event Action<string> authDidFailEvent;
	public static event Action<object> graphRequestDidSucceedEvent;
	public static event Action<string> graphRequestDidFailEvent;
	public static event Action<object> restRequestDidSucceedEvent;
	public static event Action<string> restRequestDidFailEvent;

	internal static void AuthDidSucceed()
	{
		if(authDidSucceedEvent != null)
			authDidSucceedEvent();
	}

	internal static void AuthDidFail(string error)
	{
		if(authDidFailEvent != null)
			authDidFailEvent(error);
	}

	internal static void GraphRequestDone(object result, string error)
	{
		if(error == null && graphRequestDidSucceedEvent != null)
			graphRequestDidSucceedEvent(result);
		else if(error != null && graphRequestDidFailEvent != null)
			graphRequestDidFailEvent(error);
	}

	internal static void RestRequestDone(object result, string error)
	{
		if(error == null && restRequestDidSucceedEvent != null)
			restRequestDidSucceedEvent(result);
		else if(error != null && restRequestDidFailEvent != null)
			restRequestDidFailEvent(error);
	}
}
