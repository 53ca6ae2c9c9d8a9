using UnityEngine;

/// <summary>
/// The mesh of navigation polygons a Navigator moves on.
/// </summary>
public class NavigationMesh : MonoBehaviour {
}
