// Stand-in for the Unity engine: the enums the scripts name, with Unity's numeric values.
namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft = 0,
		UpperCenter = 1,
		UpperRight = 2,
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		LowerLeft = 6,
		LowerCenter = 7,
		LowerRight = 8
	}

	public enum ScaleMode
	{
		StretchToFill = 0,
		ScaleAndCrop = 1,
		ScaleToFit = 2
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		OSXWebPlayer = 3,
		OSXDashboardPlayer = 4,
		WindowsWebPlayer = 5,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11
	}

	public enum KeyCode
	{
		None = 0,
		Return = 13,
		Escape = 27,
		D = 100,
		KeypadEnter = 271,
		LeftControl = 306
	}

	public enum TextureFormat
	{
		RGBA32 = 4,
		ARGB32 = 5
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1
	}

	/// <summary>
	/// Only Normal is defined here, while Unity's ThreadPriority also has Low, BelowNormal and
	/// High.
	/// </summary>
	public enum ThreadPriority
	{
		Normal = 2
	}

	public enum iPhoneMovieControlMode
	{
		CancelOnInput = 2
	}

	public enum CameraClearFlags
	{
		SolidColor = 2
	}

	public enum EventType
	{
		KeyDown = 4,
		Repaint = 7
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}
}
