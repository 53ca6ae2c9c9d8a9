using System;
using System.Text;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Load leader boards from the server.
/// </summary>
public class HighscoreRequest : WWWRequest<List<ScoreEntry>>
{
	private int level;
	private int count;
	private int offset;
	private int vehicle;
	private int date;

	public HighscoreRequest(int levelId, int vehicleId, int days,
		int count) : this(levelId, vehicleId, days, count, 0)
	{
	}

	public HighscoreRequest(int levelId, int vehicleId, int days, int count,
		int offset)
	{
		this.level = levelId;
		this.vehicle = vehicleId;
		this.date = days;
		this.count = count;
		this.offset = offset;
	}

	/// <summary>
	/// Returns true if there are more scores available after request has completed
	/// </summary>
	public bool hasNext
	{
		get;
		private set;
	}

	/// <summary>
	/// Returns true if there are prior scores available after request has completed
	/// </summary>
	public bool hasPrev
	{
		get
		{
			return offset > 0;
		}
	}

	/// <summary>
	/// Create a new <see cref="WWW"/> request.
	/// </summary>
	/// <returns>The request.</returns>
	protected override WWW CreateRequest()
	{
		StringBuilder sb = new StringBuilder();

		sb.Append(Support.absoluteAddress)
			.Append("src/connect.php?action=get&field=highscores");

		sb.Append("&level=").Append(level);

		// we request an extra one or determine if there are more
		sb.Append("&count=").Append(count + 1);
		sb.Append("&offset=").Append(offset);

		// A negative vehicle or date leaves that filter out.
		if(vehicle >= 0)
		{
			sb.Append("&car=").Append(vehicle);
		}

		if(date >= 0)
		{
			sb.Append("&date=").Append(date);
		}

		return new WWW(sb.ToString());
	}

	/// <summary>
	/// Parses the response as a list of HighscoreEntries.
	/// </summary>
	/// <returns>The list of HighscoreEntries, or an empty list on error.</returns>
	/// <param name="message">The received message.</param>
	protected override List<ScoreEntry> ParseResponse(string message)
	{
		List<ScoreEntry> scores = new List<ScoreEntry>();

		try
		{
			Hashtable dataTable = (Hashtable)JSON.JsonDecode(message);

			Hashtable scoreTable = (Hashtable)dataTable["highscores"];
			ArrayList scoreList = scoreTable["scores"] as ArrayList;

			foreach(object score in scoreList)
			{
				// A bad entry is skipped with a warning and does not fail the whole page.
				try
				{
					Hashtable scoreInfo = score as Hashtable;

					int rank = int.Parse(scoreInfo["rank"].ToString());
					int points = int.Parse(scoreInfo["score"].ToString());

					Person person;

					try
					{
						person = Person.Create(scoreInfo["user"] as Hashtable);
						person.LoadPicture();
					}
					catch(Exception)
					{
						Debug.LogWarning(string.Format("[HS] Invalid user data ({0})",
							JSON.JsonEncode(score)));

						// Falls back to a placeholder person so the score row is still shown.
						person = Person.Create("unknown", string.Empty,
							string.Empty, "someurl.com/someurl.none");
					}

					ScoreEntry hsData = new ScoreEntry(rank, person, points);

					scores.Add(hsData);
				}
				catch(Exception)
				{
					Debug.LogWarning(string.Format("[HS] Invalid score entry ({0})",
						JSON.JsonEncode(score)));
				}
			}

			// we requested an extra one to see if there is a next page
			if(scores.Count > count)
			{
				// The extra row is dropped. Because bad entries were skipped, the count can fall
				// to count or less even when more rows exist.
				scores.RemoveRange(count, scores.Count - count);
				hasNext = true;
			}
		}
		catch(Exception)
		{
			Debug.LogError(string.Format("[HS] - Highscore format incorrect ({0}).", message));
			scores.Clear();
		}

		return scores;
	}
}
