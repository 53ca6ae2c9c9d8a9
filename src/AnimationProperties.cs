using UnityEngine;

/// <summary>
/// Marks an animated character; CrewMember requires it.
/// </summary>
public class AnimationProperties : MonoBehaviour {
}
