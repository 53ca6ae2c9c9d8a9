/*
 * Shared settings; useMobileControls is true only on Android and iPhone players, and numberFormat
 * groups thousands, e.g. 1234567 as "1,234,567".
 */
using UnityEngine;


public static class Globals {
	public static readonly string numberFormat = "#,#0";
	public static readonly Color lineColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	public static readonly bool allowChallenges = true;
	public static bool useMobileControls { get { return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer; } }
}
