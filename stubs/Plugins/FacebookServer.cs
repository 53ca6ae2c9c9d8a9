// Stands in for Facebook's own side, shared by the sign-in plugin and the web page stand-ins: the
// signed-in user and friends of stubs/facebook.json, the FQL queries the game sends and wall posts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

public static class FacebookServer
{
	/// <summary>
	/// Setting: the file with the user and friends. By default stubs/facebook.json under the nearest
	/// ancestor of the current directory, or of the program's folder, that holds one.
	/// </summary>
	public static string dataFile = FindDataFile();

	static int lastPostId;

	static readonly Regex select = new Regex(@"^\s*SELECT\s+(?<fields>[\w\s,]+?)\s+FROM\s+user\s+WHERE\s+(?<where>.+?)" +
		@"(?:\s+ORDER\s+BY\s+(?<order>\w+))?(?:\s+LIMIT\s+(?<offset>\d+)\s*,\s*(?<count>\d+))?\s*$",
		RegexOptions.IgnoreCase | RegexOptions.Singleline);
	static readonly Regex me = new Regex(@"\Guid\s*=\s*me\(\)", RegexOptions.IgnoreCase);
	static readonly Regex friends = new Regex(@"\Guid\s+IN\s*\(\s*SELECT\s+uid2\s+FROM\s+friend\s+WHERE\s+uid1\s*=\s*me\(\)\s*\)", RegexOptions.IgnoreCase);
	static readonly Regex nameContains = new Regex("\\Gstrpos\\(\\s*lower\\(\\s*name\\s*\\)\\s*,\\s*\"(?<text>[^\"]*)\"\\s*\\)\\s*>=\\s*0", RegexOptions.IgnoreCase);
	static readonly Regex and = new Regex(@"\G\s+AND\s+", RegexOptions.IgnoreCase);
	static readonly Regex feed = new Regex(@"^/?(?<id>[^/]+)/feed$");

	static string FindDataFile()
	{
		foreach(string start in new string[] {Directory.GetCurrentDirectory(), AppContext.BaseDirectory})
		{
			for(DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
			{
				string path = Path.Combine(dir.FullName, "stubs", "facebook.json");
				if(File.Exists(path))
					return path;
			}
		}
		return null;
	}

	static Hashtable Data()
	{
		return (Hashtable)JSON.JsonDecode(File.ReadAllText(dataFile));
	}

	/// <summary>
	/// The signed-in user's row: uid, name, first_name, pic_square.
	/// </summary>
	internal static Hashtable User()
	{
		return (Hashtable)Data()["user"];
	}

	/// <summary>
	/// Answers an FQL query on the user table: WHERE uid = me(), or the friends, optionally AND a
	/// lower-case name filter, ORDER BY a column, LIMIT offset,count. Gives the rows with the selected
	/// columns, or null and an error for anything else.
	/// </summary>
	internal static ArrayList Query(string fql, out string error)
	{
		error = null;
		Match m = select.Match(fql ?? string.Empty);
		if(!m.Success)
		{
			error = "unsupported query: " + fql;
			return null;
		}

		Hashtable data = Data();
		List<Hashtable> rows = null;
		string where = m.Groups["where"].Value;
		for(int at = 0; at < where.Length; )
		{
			Match c;
			if(rows == null && (c = me.Match(where, at)).Success)
				rows = new List<Hashtable> {(Hashtable)data["user"]};
			else if(rows == null && (c = friends.Match(where, at)).Success)
				rows = new List<Hashtable>((Hashtable[])((ArrayList)data["friends"]).ToArray(typeof(Hashtable)));
			else if(rows != null && (c = nameContains.Match(where, at)).Success)
				rows = rows.FindAll(r => r["name"].ToString().ToLower().Contains(c.Groups["text"].Value));
			else
			{
				error = "unsupported condition: " + where.Substring(at);
				return null;
			}

			at = c.Index + c.Length;
			Match a = and.Match(where, at);
			if(a.Success)
				at = a.Index + a.Length;
			else if(at < where.Length)
			{
				error = "unsupported condition: " + where.Substring(at);
				return null;
			}
		}

		if(m.Groups["order"].Success)
		{
			string column = m.Groups["order"].Value;
			rows.Sort((a, b) => string.Compare(a[column] + "", b[column] + "", StringComparison.OrdinalIgnoreCase));
		}

		int offset = m.Groups["offset"].Success ? int.Parse(m.Groups["offset"].Value) : 0;
		int count = m.Groups["count"].Success ? int.Parse(m.Groups["count"].Value) : rows.Count;
		string[] fields = m.Groups["fields"].Value.Split(',');

		ArrayList result = new ArrayList();
		for(int i = offset; i < rows.Count && i < offset + count; i++)
		{
			Hashtable row = new Hashtable();
			foreach(string field in fields)
				row[field.Trim()] = rows[i][field.Trim()];
			result.Add(row);
		}
		return result;
	}

	/// <summary>
	/// A graph call: POST /&lt;id&gt;/feed (id "me", the user or a friend) prints the post and gives
	/// its new id; anything else gives null and an error.
	/// </summary>
	internal static Hashtable Graph(string path, string httpMethod, IDictionary parameters, out string error)
	{
		error = null;
		Match m = feed.Match(path ?? string.Empty);
		if(!m.Success || (httpMethod ?? string.Empty).ToUpper() != "POST")
		{
			error = "unsupported graph call: " + httpMethod + " " + path;
			return null;
		}

		string id = m.Groups["id"].Value;
		Hashtable data = Data();
		Hashtable user = (Hashtable)data["user"];
		if(id == "me")
			id = user["uid"].ToString();

		bool known = id == user["uid"].ToString();
		foreach(Hashtable friend in (ArrayList)data["friends"])
			known |= id == friend["uid"].ToString();

		if(!known)
		{
			error = "unknown user: " + id;
			return null;
		}

		Debug.Log(string.Format("[Facebook] Post on the wall of {0}: {1}", id, JSON.JsonEncode(parameters)));
		Hashtable result = new Hashtable();
		result["id"] = id + "_" + (++lastPostId);
		return result;
	}

}
