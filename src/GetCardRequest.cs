using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Load collectable cards from the server.
/// </summary>
public class GetCardRequest : WWWRequest<List<CollectableInfo>>
{
	private int offset;
	private int count;

	public GetCardRequest(int offset, int count)
	{
		this.offset = offset;
		this.count = count;
	}

	/// <summary>
	/// Returns true if there are more collectables available after request has completed
	/// </summary>
	public bool hasNext
	{
		get;
		private set;
	}

	/// <summary>
	/// Returns true if there are prior collectables available after request has completed
	/// </summary>
	public bool hasPrev
	{
		get;
		private set;
	}

	/// <summary>
	/// Create a new <see cref="WWW"/> request.
	/// </summary>
	/// <returns>The request.</returns>
	protected override WWW CreateRequest()
	{
		// Unlike HighscoreRequest, this does not ask for count + 1 items. hasNext therefore
		// usually comes from the server's total.
		string request = string.Format(
		"{0}src/connect.php?action=get&field=cards&count={1}&offset={2}",
		Support.absoluteAddress, count, offset);

		return new WWW(request);
	}

	/// <summary>
	/// Parses the response as a list of Collectables.
	/// </summary>
	/// <returns>The list of Collectables, or an empty list on error.</returns>
	/// <param name="message">The received message.</param>
	protected override List<CollectableInfo> ParseResponse(string message)
	{
		List<CollectableInfo> collectables = new List<CollectableInfo>();

		StringBuilder concatenated = new StringBuilder();

		try
		{
			Hashtable dataTable = JSON.JsonDecode(message) as Hashtable;

			// total number of collectables exist
			int total = int.Parse(dataTable["total"].ToString());
			ArrayList arr = dataTable["cards"] as ArrayList;

			foreach(object obj in arr)
			{
				Hashtable table = obj as Hashtable;
				int id = int.Parse(table["id"].ToString());
				string url = table["picture"].ToString();
				int cost = int.Parse(table["cost"].ToString());

				// The signature covers each card's id followed by its cost, in list order, but not
				// the picture URL. For example, cards (3, 50) and (4, 20) give "350420".
				concatenated.Append(id);
				concatenated.Append(cost);
					
				CollectableInfo card = new CollectableInfo(id, url, cost);
				collectables.Add(card);
			}

			string signature = dataTable["signature"].ToString();
			string cHash = Support.GetHash(concatenated.ToString());

			if(signature != cHash)
			{
				throw new Exception("Invalid signature detected");
			}

			// Trimmed only when the server sends more than was asked for, which is then taken as
			// proof that a next page exists.
			if(collectables.Count > count)
			{
				collectables.RemoveRange(count, collectables.Count - count);
				hasNext = true;
			}
			else
			{
				// For example, offset 10 with count 10 and a total of 25 gives 20 < 25, so hasNext
				// is true.
				hasNext = offset + count < total;
			}

			hasPrev = offset > 0;
		}
		catch(Exception)
		{
			// Any parse or signature failure gives an empty list with no paging.
			collectables.Clear();
			hasPrev = false;
			hasNext = false;
		}

		return collectables;
	}
}
