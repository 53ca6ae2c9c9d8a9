// Stands in for the game's web server: an HttpListener on 127.0.0.1 answering src/connect.php and
// scripts/connect.php (Connect.cs), the analytics hits on /__utm.gif, and every other path with
// the file of that name under the web root. Data lives in memory while it runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

public partial class GameServer
{
	/// <summary>
	/// Setting: the key appended to every signed text, as Support.hashKey does on the game's side.
	/// </summary>
	public string hashKey = "YOUR_HASH_KEY";

	/// <summary>
	/// Setting: the folder served as the web root. By default web/ of the nearest ancestor of the
	/// current directory, or of the program's folder, that has one.
	/// </summary>
	public string webRoot = Find("web");

	/// <summary>
	/// Setting: the stand-in Facebook's user and friends, who are the users of highscores and the
	/// challengers.
	/// </summary>
	public string facebookFile = Find(Path.Combine("stubs", "facebook.json"));

	/// <summary>
	/// Setting: the card catalogue, a JSON array of {id, picture (path under the web root), cost}
	/// with ids 0..n-1 in order.
	/// </summary>
	public string cardsFile = Find(Path.Combine("stubs", "Server", "cards.json"));

	public int port { get; private set; }

	/// <summary>
	/// "http://127.0.0.1:PORT/", the web root's address.
	/// </summary>
	public string baseUrl { get { return string.Format("http://127.0.0.1:{0}/", port); } }

	/// <summary>
	/// The game's page, whose folder is the web root.
	/// </summary>
	public string pageUrl { get { return baseUrl + "index.html"; } }

	HttpListener listener;

	static readonly Regex analyticsEvent = new Regex(@"^5\((?<category>[^*]*)\*(?<action>[^*]*?)(?:\*(?<label>.*?))?\)(?:\((?<value>-?\d+)\))?$");

	/// <summary>
	/// 1x1 transparent GIF, the answer to an analytics hit.
	/// </summary>
	static readonly byte[] pixel = Convert.FromBase64String("R0lGODlhAQABAIAAAAAAAP///yH5BAEAAAAALAAAAAABAAEAAAIBRAA7");

	/// <summary>
	/// Starts a server with the default settings on 127.0.0.1 and the port (0 = a free one).
	/// </summary>
	public static GameServer Start(int port)
	{
		GameServer server = new GameServer();
		server.Listen(port);
		return server;
	}

	public void Stop()
	{
		listener.Close();
	}

	void Listen(int wanted)
	{
		for (int attempt = 0; ; attempt++)
		{
			port = wanted != 0 ? wanted : FreePort();
			listener = new HttpListener();
			listener.Prefixes.Add(baseUrl);
			try
			{
				listener.Start();
				break;
			}
			catch (HttpListenerException)
			{
				// Another program took the free port in between: try another one.
				if (wanted != 0 || attempt >= 10)
					throw;
			}
		}
		Thread thread = new Thread(Serve);
		thread.IsBackground = true;
		thread.Start();
	}

	static int FreePort()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int free = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return free;
	}

	/// <summary>
	/// Requests are answered one at a time, so the data needs no locks.
	/// </summary>
	void Serve()
	{
		while (true)
		{
			HttpListenerContext context;
			try
			{
				context = listener.GetContext();
			}
			catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
			{
				return;
			}
			Handle(context);
		}
	}

	void Handle(HttpListenerContext context)
	{
		HttpListenerResponse response = context.Response;
		try
		{
			string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
			Dictionary<string, string> fields = Fields(context.Request);
			switch (path)
			{
				case "/src/connect.php":
					Reply(response, 200, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(Connect(fields, context.Request.Url)));
					break;
				case "/scripts/connect.php":
					Reply(response, 200, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(Prefs(fields)));
					break;
				case "/__utm.gif":
					Analytics(fields);
					Reply(response, 200, "image/gif", pixel);
					break;
				default:
					StaticFile(response, path);
					break;
			}
		}
		catch (Exception e)
		{
			Console.Error.WriteLine("[server] " + e);
			Reply(response, 500, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(e.Message));
		}
	}

	static void Reply(HttpListenerResponse response, int status, string type, byte[] body)
	{
		try
		{
			response.StatusCode = status;
			response.ContentType = type;
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
			response.Close();
		}
		catch (Exception e) when (e is HttpListenerException || e is IOException || e is ObjectDisposedException)
		{
			// The client went away.
		}
	}

	/// <summary>
	/// The query's fields, then the form's (which win): '+' is a space and %xx a UTF-8 byte.
	/// </summary>
	static Dictionary<string, string> Fields(HttpListenerRequest request)
	{
		Dictionary<string, string> fields = new Dictionary<string, string>();
		string raw = request.RawUrl;
		int query = raw.IndexOf('?');
		if (query >= 0)
			AddFields(fields, raw.Substring(query + 1));
		if (request.HasEntityBody && request.ContentType != null && request.ContentType.StartsWith("application/x-www-form-urlencoded"))
		{
			using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
				AddFields(fields, reader.ReadToEnd());
		}
		return fields;
	}

	static void AddFields(Dictionary<string, string> fields, string text)
	{
		foreach (string pair in text.Split('&'))
		{
			if (pair.Length == 0)
				continue;
			int equals = pair.IndexOf('=');
			string name = equals < 0 ? pair : pair.Substring(0, equals);
			string value = equals < 0 ? string.Empty : pair.Substring(equals + 1);
			fields[Unescape(name)] = Unescape(value);
		}
	}

	static string Unescape(string s)
	{
		return Uri.UnescapeDataString(s.Replace('+', ' '));
	}

	/// <summary>
	/// Prints an event hit (utme = 5(category*action*label)(value)) as category, action, label,
	/// value.
	/// </summary>
	static void Analytics(Dictionary<string, string> fields)
	{
		string utme;
		fields.TryGetValue("utme", out utme);
		Match m = analyticsEvent.Match(utme ?? string.Empty);
		if (!m.Success)
		{
			Console.WriteLine("[analytics] page view: " + (fields.ContainsKey("utmp") ? fields["utmp"] : "?"));
			return;
		}
		Console.WriteLine(string.Format("[analytics] category: {0}, action: {1}, label: {2}, value: {3}",
			m.Groups["category"].Value, m.Groups["action"].Value, m.Groups["label"].Value,
			m.Groups["value"].Success ? m.Groups["value"].Value : "0"));
	}

	void StaticFile(HttpListenerResponse response, string path)
	{
		string root = webRoot == null ? null : Path.GetFullPath(webRoot);
		string file = root == null ? null : Path.GetFullPath(Path.Combine(root, path.TrimStart('/')));
		if (file == null || !file.StartsWith(root + Path.DirectorySeparatorChar) || !File.Exists(file))
		{
			Reply(response, 404, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes("not found: " + path));
			return;
		}
		Reply(response, 200, ContentType(file), File.ReadAllBytes(file));
	}

	static string ContentType(string file)
	{
		switch (Path.GetExtension(file).ToLowerInvariant())
		{
			case ".png": return "image/png";
			case ".jpg":
			case ".jpeg": return "image/jpeg";
			case ".gif": return "image/gif";
			case ".html": return "text/html; charset=utf-8";
			case ".xml": return "text/xml; charset=utf-8";
			case ".txt":
			case ".json": return "text/plain; charset=utf-8";
			default: return "application/octet-stream";
		}
	}

	/// <summary>
	/// Lowercase hex SHA-256 of the text followed by the hash key, the game's Support.GetHash.
	/// </summary>
	string Hash(string data)
	{
		byte[] digest = SHA256.HashData(Encoding.UTF8.GetBytes(data + hashKey));
		return Convert.ToHexString(digest).ToLowerInvariant();
	}

	static string Find(string relative)
	{
		foreach (string start in new string[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
		{
			for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
			{
				string path = Path.Combine(dir.FullName, relative);
				if (Directory.Exists(path) || File.Exists(path))
					return path;
			}
		}
		return null;
	}
}
