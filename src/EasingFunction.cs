using UnityEngine;

/// <summary>
/// Maps a linear progress 0..1 to an eased one, with Ease(0) = 0 and Ease(1) = 1.
/// </summary>
public class EasingFunction {
	/// <summary>
	/// Starts slowly: quadratic.
	/// </summary>
	public static readonly EasingFunction easeIn = new EasingFunction(EasingType.easeIn);
	/// <summary>
	/// Ends slowly: quadratic.
	/// </summary>
	public static readonly EasingFunction easeOut = new EasingFunction(EasingType.easeOut);
	/// <summary>
	/// Starts and ends slowly: cubic halves.
	/// </summary>
	public static readonly EasingFunction easeInOut = new EasingFunction(EasingType.easeInOut);
	/// <summary>
	/// Starts and ends slowly, less steep in the middle than easeInOut: smoothstep.
	/// </summary>
	public static readonly EasingFunction easeInOutMild = new EasingFunction(EasingType.easeInOutMild);

	private EasingType type;

	private EasingFunction(EasingType type) {
		this.type = type;
	}

	/// <summary>
	/// The function for the type, or null for none (linear).
	/// </summary>
	public static EasingFunction Create(EasingType type) {
		switch (type) {
			case EasingType.easeIn:
				return easeIn;
			case EasingType.easeOut:
				return easeOut;
			case EasingType.easeInOut:
				return easeInOut;
			case EasingType.easeInOutMild:
				return easeInOutMild;
		}
		return null;
	}

	public float Ease(float t) {
		t = Mathf.Clamp01(t);
		switch (type) {
			case EasingType.easeIn:
				return t * t;
			case EasingType.easeOut:
				return t * (2f - t);
			case EasingType.easeInOut:
				if (t < 0.5f) {
					return 4f * t * t * t;
				}
				float u = 1f - t;
				return 1f - 4f * u * u * u;
			case EasingType.easeInOutMild:
				return t * t * (3f - 2f * t);
		}
		return t;
	}
}
