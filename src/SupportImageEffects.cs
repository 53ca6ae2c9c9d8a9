/*
 * Keeps a static table of image-effect behaviours and the enabled state wanted for each. It
 * applies that table, forcing the listed effect types off when the platform is listed, the engine
 * version counts as unsupported and fullscreen does not override. Awake registers the listed
 * effects as disabled, SetEnabled records changes and reapplies them, and Update reapplies when
 * fullscreen toggles.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SupportImageEffects : MonoBehaviour
{
	private static SupportImageEffects instance;

	public RuntimePlatform[] unsupportedPlatforms;
	public bool supportedWhenFullscreen = true;
	public bool disableUnsupported = true;
	public MonoBehaviour[] unsupportedEffects;

	public float supportedUnder;
	public float supportedOver;
	private float unityVersion;
	private bool wasFullscreen;
	private static bool initalized;

	private static List<Type> unsupportedTypes = new List<Type>();
	private static Dictionary<MonoBehaviour, bool> effectStatus = new Dictionary<MonoBehaviour, bool>();

	private void Awake()
	{
		unityVersion = GetUnityVersion();
		Debug.Log("Unity Version: " + unityVersion);

		initalized = true;

		foreach(MonoBehaviour m in unsupportedEffects)
		{
			SetEnabled(m, false);
			unsupportedTypes.Add(m.GetType());
		}

		instance = this;
	}

	/// <summary>
	/// Calls made before any Awake or after OnDestroy are dropped, not queued, because initalized
	/// is false then.
	/// </summary>
	public static void SetEnabled(MonoBehaviour behaviour, bool value)
	{
		if(behaviour == null || !initalized)
		{
			return;
		}

		if(!effectStatus.ContainsKey(behaviour))
		{
			effectStatus.Add(behaviour, value);
		}

		effectStatus[behaviour] = value;

		if(instance != null)
		{
			instance.UpdateEnabled();
		}
	}

	private void UpdateEnabled()
	{
		foreach(KeyValuePair<MonoBehaviour, bool> kvp in effectStatus)
		{
			// Unity's bool conversion skips behaviours that have been destroyed.
			if(!kvp.Key)
			{
				continue;
			}

			bool value = kvp.Value;

			if(!IsSupported(kvp.Key.GetType()))
			{
				value = false;
			}

			kvp.Key.enabled = value;
		}
	}

	private void Update()
	{
		if(wasFullscreen != Screen.fullScreen)
		{
			UpdateEnabled();
		}

		wasFullscreen = Screen.fullScreen;
	}

	private void OnDestroy()
	{
		effectStatus.Clear();
		unsupportedTypes.Clear();

		instance = null;
		initalized = false;
	}

	private float GetUnityVersion()
	{
		string s = string.Empty;
		string unityVersion = Application.unityVersion;

		foreach(char c in unityVersion)
		{
			int digit;

			if(int.TryParse(c.ToString(), out digit))
			{
				s += c;
			}
		}

		// Only digits are kept, read as one number with a point after the first digit: digits 1,
		// 2, 3, 4 give 1234 / 10^3 = 1.234.
		return int.Parse(s) / Mathf.Pow(10f, s.Length - 1);
	}

	public static bool IsSupported(Type type)
	{
		if(instance == null || !IsUnsupportedPlatform() || !IsUnsupportedVersion())
		{
			return true;
		}

		if(instance.supportedWhenFullscreen && Screen.fullScreen)
		{
			return true;
		}

		foreach(Type t in unsupportedTypes)
		{
			if(t == type)
			{
				return false;
			}
		}

		return true;
	}

	public static bool IsSupported<T>()
	{
		return IsSupported(typeof(T));
	}

	private static bool IsUnsupportedVersion()
	{
		// Returning false here means supported: a nonzero bound that the version falls outside
		// exempts it, and a zero bound is ignored, so with both bounds zero every version counts
		// as unsupported.
		if(instance.supportedUnder != 0 && instance.unityVersion < instance.supportedUnder)
		{
			return false;
		}

		if(instance.supportedOver != 0 && instance.unityVersion > instance.supportedOver)
		{
			return false;
		}

		return true;
	}

	private static bool IsUnsupportedPlatform()
	{
		foreach(RuntimePlatform p in instance.unsupportedPlatforms)
		{
			if(p == Application.platform)
			{
				return true;
			}
		}

		return false;
	}
}
