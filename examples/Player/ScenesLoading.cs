using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Hints while the chosen level's scene loads.
	/// </summary>
	static void BuildLevelLoading()
	{
		AddCamera();
		Create("LevelLoading").AddComponent<LevelLoading>().logo = Placeholder("logo");
	}

	/// <summary>
	/// The way back from a race to the menu.
	/// </summary>
	static void BuildLoadMainMenu()
	{
		Create("LoadScene").AddComponent<LoadScene>().scene = "_MainMenu";
	}
}
