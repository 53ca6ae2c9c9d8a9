/*
 * Redeems gifts for a user and hash, and returns the gift ids the server lists once its signature
 * is checked; requestedId then holds the linked id when that id is among the gifts, else -1.
 */
using System;
using System.Text;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RedeemGiftsRequest : WWWRequest<List<int>>
{
	private string uid;
	private string hash;

	public int requestedId = -1;

	public RedeemGiftsRequest(string uid, string hash)
	{
		this.uid = uid;
		this.hash = hash;
	}

	protected override WWW CreateRequest()
	{
		string url = string.Format("{0}src/connect.php?action=get&field=gift&uid={1}&hash={2}&key={3}",
			Support.absoluteAddress, uid, hash, seed);

		return new WWW(url);
	}

	protected override List<int> ParseResponse(string message)
	{
		List<int> gifts = new List<int>();
		StringBuilder sb = new StringBuilder();

		try
		{
			Hashtable hashTable = JSON.JsonDecode(message) as Hashtable;

			ArrayList arr = hashTable["gifts"] as ArrayList;
	
			for(int i = 0; i < arr.Count; ++i)
			{
				object obj = arr[i];
	
				int id = int.Parse(obj.ToString());
				gifts.Add(id);
				sb.Append(id);
				
				// This test holds for every index the loop reaches, so each id, the last included,
				// is followed by a comma: gifts 3 and 7 are signed as 3,7, followed by seed.
				if(i != arr.Count)
				{
					sb.Append(",");
				}
			}

			requestedId = int.Parse(hashTable["linked"].ToString());

			// linked upgrade not given
			if(!gifts.Contains(requestedId))
			{
				requestedId = -1;
			}

			sb.Append(seed);

			string signature = hashTable["signature"].ToString();
			string cHash = Support.GetHash(sb.ToString());

			if(signature != cHash)
			{
				throw new Exception("Invalid signature detected");
			}
		}
		catch(Exception e)
		{
			// On any failure, including a bad signature, both the list and requestedId are reset,
			// because requestedId was already set before the check.
			gifts.Clear();
			requestedId = -1;
			Debug.LogError(string.Format("[GC] Invalid response format.\n{0}", e.ToString()));
		}

		return gifts;
	}
}
