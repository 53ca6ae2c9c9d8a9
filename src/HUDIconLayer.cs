using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A HUD layer: the camera that draws the HUD quads after the scene and the transform whose axes
/// the quads face. Every HUDIcon registers from its Start; it belongs to the first layer whose
/// camera sees the icon's object layer, and that layer places it each frame after the scripts have
/// moved the layout.
/// </summary>
public class HUDIconLayer : MonoBehaviour {
	public Camera HUDCamera;
	public Transform HUDTransform;

	private static List<HUDIcon> icons = new List<HUDIcon>();
	private static List<HUDIconLayer> layers = new List<HUDIconLayer>();

	private void OnEnable() {
		layers.Add(this);
	}

	private void OnDisable() {
		layers.Remove(this);
	}

	/// <summary>
	/// An icon registered before its layer is enabled gets its layer on the first frame one is.
	/// </summary>
	public static void Register(HUDIcon icon) {
		if (!icons.Contains(icon)) {
			icons.Add(icon);
		}
		icon.layer = Find(icon);
	}

	public static void Unregister(HUDIcon icon) {
		icons.Remove(icon);
		icon.layer = null;
	}

	/// <summary>
	/// Runs after every Update, so rects moved this frame are placed this frame.
	/// </summary>
	private void LateUpdate() {
		icons.RemoveAll(icon => icon == null);
		foreach (HUDIcon icon in icons.ToArray()) {
			if (icon.layer == null) {
				icon.layer = Find(icon);
			}
			if (icon.layer == this) {
				icon.UpdatePosition();
			}
		}
	}

	private static HUDIconLayer Find(HUDIcon icon) {
		layers.RemoveAll(layer => layer == null);
		foreach (HUDIconLayer layer in layers) {
			if (layer.HUDCamera != null && (layer.HUDCamera.cullingMask & (1 << icon.gameObject.layer)) != 0) {
				return layer;
			}
		}
		return null;
	}
}
