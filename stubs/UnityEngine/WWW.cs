// Stand-in for the Unity engine: WWW and WWWForm, real HTTP through one HttpClient (GET, or a
// form POST). A request starts in the constructor; the frame loop waits for every started
// request at the start of the next frame, so each is done by then.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityHost;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly StringBuilder data = new StringBuilder();

		public void AddField(string fieldName, string value)
		{
			if (data.Length > 0)
				data.Append('&');
			data.Append(WWW.EscapeURL(fieldName)).Append('=').Append(WWW.EscapeURL(value ?? string.Empty));
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}

		/// <summary>
		/// application/x-www-form-urlencoded body.
		/// </summary>
		internal byte[] Body { get { return Encoding.UTF8.GetBytes(data.ToString()); } }
	}

	public class WWW : IDisposable
	{
		const int TimeoutSeconds = 10;
		/// <summary>
		/// No proxy: the stand-in's servers are on this machine (see Host.HostMap).
		/// </summary>
		static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseProxy = false })
			{ Timeout = TimeSpan.FromSeconds(TimeoutSeconds) };
		static List<WWW> pending = new List<WWW>();

		readonly Uri target;
		readonly Task task;
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		byte[] bytes = new byte[0];
		string failure;
		/// <summary>
		/// Set by the first Finish; a later one (a timed-out request ending after all) is ignored.
		/// </summary>
		bool finished;
		bool done;

		/// <summary>
		/// GET url; a relative url resolves against the folder of Application.absoluteURL.
		/// </summary>
		public WWW(string url) : this(url, null, "GET")
		{
		}

		/// <summary>
		/// POST the form's fields to url.
		/// </summary>
		public WWW(string url, WWWForm form) : this(url, form, "POST")
		{
		}

		WWW(string url, WWWForm form, string method)
		{
			this.url = url;
			try
			{
				target = Resolve(url);
			}
			catch (Exception e)
			{
				failure = e.Message;
				done = true;
				return;
			}
			task = Fetch(form);
			lock (pending)
				pending.Add(this);
		}

		public string url { get; private set; }
		public bool isDone { get { return done; } }
		public float progress { get { return done ? 1f : 0f; } }

		/// <summary>
		/// null after a 2xx answer; else the status line ("404 Not Found") or the failure.
		/// </summary>
		public string error { get { return done ? failure : null; } }

		/// <summary>
		/// The body as UTF-8 text ("" until done).
		/// </summary>
		public string text
		{
			get
			{
				if (!done)
					return string.Empty;
				string s = Encoding.UTF8.GetString(bytes);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}

		/// <summary>
		/// A new texture of the downloaded image's size (PNG or JPEG header); other data gives
		/// Unity's 8x8 placeholder.
		/// </summary>
		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(8, 8, TextureFormat.ARGB32, false);
				t.LoadImage(bytes);
				return t;
			}
		}

		public void LoadImageIntoTexture(Texture2D tex)
		{
			if (!tex.LoadImage(bytes))
				Debug.LogError("LoadImageIntoTexture: the downloaded data is not a PNG or JPEG image");
		}

		/// <summary>
		/// null unless the download succeeded; the stand-in has no bundle format, so the bundle's
		/// main asset is a Font named after the downloaded file.
		/// </summary>
		public AssetBundle assetBundle
		{
			get
			{
				if (!done || failure != null)
					return null;
				Font font = new Font();
				font.name = Path.GetFileNameWithoutExtension(target.LocalPath);
				AssetBundle bundle = new AssetBundle();
				bundle.name = font.name;
				bundle.m_mainAsset = font;
				return bundle;
			}
		}

		public void Dispose()
		{
			if (!done)
				cancel.Cancel();
		}

		/// <summary>
		/// Percent-escapes UTF-8 bytes outside printable ASCII and the characters
		/// @&amp;;:&lt;&gt;=?"'/\!#%+$,{}|^[]` with lowercase hex; spaces become '+', as Unity.
		/// </summary>
		public static string EscapeURL(string s)
		{
			const string forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";
			StringBuilder sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(s ?? string.Empty))
			{
				if (b == ' ')
					sb.Append('+');
				else if (b < 32 || b > 126 || forbidden.IndexOf((char)b) >= 0)
					sb.Append('%').Append(b.ToString("x2"));
				else
					sb.Append((char)b);
			}
			return sb.ToString();
		}

		/// <summary>
		/// '+' becomes a space and %xx the byte xx, read as UTF-8.
		/// </summary>
		public static string UnEscapeURL(string s)
		{
			if (string.IsNullOrEmpty(s))
				return s ?? string.Empty;
			List<byte> result = new List<byte>();
			byte[] input = Encoding.UTF8.GetBytes(s);
			for (int i = 0; i < input.Length; i++)
			{
				int hi, lo;
				if (input[i] == '+')
					result.Add((byte)' ');
				else if (input[i] == '%' && i + 2 < input.Length && (hi = Hex(input[i + 1])) >= 0 && (lo = Hex(input[i + 2])) >= 0)
				{
					result.Add((byte)(hi * 16 + lo));
					i += 2;
				}
				else
					result.Add(input[i]);
			}
			return Encoding.UTF8.GetString(result.ToArray());
		}

		/// <summary>
		/// Blocks until every started request has ended (at most 10 s each, then it fails as timed
		/// out) and marks them done. The frame loop calls it at the start of each frame.
		/// </summary>
		internal static void WaitForPending()
		{
			List<WWW> started;
			lock (pending)
			{
				started = pending;
				pending = new List<WWW>();
			}
			foreach (WWW www in started)
			{
				try
				{
					if (!www.task.Wait(TimeSpan.FromSeconds(TimeoutSeconds)))
					{
						www.cancel.Cancel();
						www.Finish(new byte[0], "Request timed out");
					}
				}
				catch (AggregateException)
				{
					// Fetch records its own failures; nothing else can escape it.
				}
				www.done = true;
			}
		}

		/// <summary>
		/// Forgets the requests still running; their answers are never looked at.
		/// </summary>
		internal static void ForgetPending()
		{
			lock (pending)
			{
				foreach (WWW www in pending)
					www.cancel.Cancel();
				pending = new List<WWW>();
			}
		}

		/// <summary>
		/// Absolute urls stay; relative ones resolve against the folder of Application.absoluteURL.
		/// A host named in Host.HostMap is sent over plain http to its mapped address instead.
		/// </summary>
		static Uri Resolve(string url)
		{
			Uri uri = url.Contains("://") ? new Uri(url) : new Uri(new Uri(Application.absoluteURL), url);
			string mapped;
			if (!uri.IsFile && Host.HostMap.TryGetValue(uri.Host, out mapped))
				uri = new Uri("http://" + mapped + uri.PathAndQuery);
			return uri;
		}

		async Task Fetch(WWWForm form)
		{
			try
			{
				if (target.IsFile)
				{
					Finish(await File.ReadAllBytesAsync(target.LocalPath, cancel.Token), null);
					return;
				}
				HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, target);
				if (form != null)
				{
					request.Content = new ByteArrayContent(form.Body);
					request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
				}
				using (HttpResponseMessage response = await client.SendAsync(request, cancel.Token))
				{
					byte[] body = await response.Content.ReadAsByteArrayAsync(cancel.Token);
					int code = (int)response.StatusCode;
					Finish(body, code >= 200 && code < 300 ? null : code + " " + response.ReasonPhrase);
				}
			}
			catch (Exception e)
			{
				Finish(new byte[0], e is TaskCanceledException ? "Request timed out" : e.Message);
			}
		}

		void Finish(byte[] body, string error)
		{
			lock (cancel)
			{
				if (finished)
					return;
				finished = true;
				bytes = body;
				failure = error;
			}
		}

		static int Hex(byte c)
		{
			if (c >= '0' && c <= '9') return c - '0';
			if (c >= 'a' && c <= 'f') return c - 'a' + 10;
			if (c >= 'A' && c <= 'F') return c - 'A' + 10;
			return -1;
		}
	}
}
