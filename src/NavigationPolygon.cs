using UnityEngine;

/// <summary>
/// One polygon of a NavigationMesh.
/// </summary>
public class NavigationPolygon {
}
