using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Small boards, one a level, each a button to the large board of its level, which has the
	/// level, vehicle and page buttons. The boards and sub screens come before Highscores, which
	/// activates the small boards once all are ready.
	/// </summary>
	static void BuildHighscores()
	{
		AddCamera();
		AddDataCollection();

		SmallScores small = Create("SmallScores").AddComponent<SmallScores>();
		small.guiDepth = 10;
		small.scoreSets = new HighscoreSubScreen.HighscoreSet[levelScenes.Length];
		for (int i = 0; i < levelScenes.Length; i++) {
			small.scoreSets[i] = ScoreSet(Board("LEADERBOARD_TABLE_" + i, 3), i);
		}

		LargeScores large = Create("LargeScores").AddComponent<LargeScores>();
		large.guiDepth = 10;
		large.scoreSets = new HighscoreSubScreen.HighscoreSet[] { ScoreSet(Board("LEADERBOARD_TABLE", 6), 0) };
		small.largeScores = large;
		large.smallScores = small;

		Highscores highscores = Create("Highscores").AddComponent<Highscores>();
		highscores.guiDepth = 10;
		highscores.subScreens = new HighscoreSubScreen[] { small, large };

		// The main menu fades out to white; this scene fades back in.
		SetFaderColor.FaderSettings fadeIn = new SetFaderColor.FaderSettings();
		fadeIn.platform = SetFaderColor.Platform.Web;
		fadeIn.type = SetFaderColor.FaderType.GUI;
		fadeIn.color = new Color(1f, 1f, 1f, 0f);
		fadeIn.fadeDuration = 0.3f;
		Create("SetFaderColor").AddComponent<SetFaderColor>().faderSettings.Add(fadeIn);
	}

	static LeaderBoard Board(string table, int length)
	{
		LeaderBoard board = Create("LeaderBoard " + table).AddComponent<LeaderBoard>();
		board.guiDepth = 10;
		board.table = Master2D.GetElement2D(table);
		board.leaderboardLength = length;
		board.portraitBackground = Placeholder("portrait_background");
		return board;
	}

	static HighscoreSubScreen.HighscoreSet ScoreSet(LeaderBoard board, int levelId)
	{
		HighscoreSubScreen.HighscoreSet set = new HighscoreSubScreen.HighscoreSet();
		set.leaderboard = board;
		set.levelId = levelId;
		return set;
	}
}
