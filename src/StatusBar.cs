using UnityEngine;

/// <summary>
/// A progress bar that LevelInitialization can hold.
/// </summary>
public class StatusBar : MonoBehaviour {
}
