/*
 * Downloads a configured list of images from a language-specific location and keeps the resulting
 * textures in a static cache keyed by identifier. Initialize resolves the language if it is unset,
 * then works through imagesToLoad front to back. For each uncached identifier it creates a blank
 * placeholder texture and runs LoadImage, which flags the identifier in downloading, fills the
 * texture through DownloadImage and then caches it. Because the loading flag is static, an
 * instance that starts while another is loading only waits for loadingFinished; callers read
 * textures through GetImage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class ExternalImages : Initializer {
	/// <summary>
	/// Empty means unresolved; Initialize then reads the "language" parameter, defaulting to "us".
	/// </summary>
	public static string language = string.Empty;
	public static string baseURL = string.Empty;
	public static string directory = "external/lang/img/";
	
	[System.Serializable]
	public class Image {
		public string identifier;
		public string fileName;
	}

	public List<Image> imagesToLoad = new List<Image>();
	
	/// <summary>
	/// Identifiers with a download in flight; LoadImage waits on these instead of fetching the same
	/// image twice.
	/// </summary>
	public static List<string> downloading = new List<string>();
	
	private static Dictionary<string, Texture2D> images = new Dictionary<string, Texture2D>();

	public static bool loadingFinished = false;
	private static bool loading = false;

	/// <summary>
	/// Reports complete at once, so the base progress is 1 for this initializer whatever the
	/// downloads are doing.
	/// </summary>
	public override bool finished {
		get {
			return true;
		}
	}

	public override IEnumerator Initialize() {
		if (loading) {
			yield return WaitUntilReady();
		}
		else {
			loading = true;
			if (language == string.Empty) {
				yield return Support.WaitForParameters();
				language = Support.GetParameter("language", "us");
			}
			// Consumes the list: each entry is removed after handling, so a later run of the same
			// instance finds nothing to load.
			while (imagesToLoad.Count > 0) {
				Image img = imagesToLoad[0];
				if (!images.ContainsKey(img.identifier)) {
					// This 2x2 transparent texture is what DownloadImage fills; on a failed
					// download it stays clear and is still cached.
					Texture2D holder = new Texture2D(2,2,TextureFormat.ARGB32,false);
					holder.SetPixels(new Color[] {Color.clear,Color.clear,Color.clear,Color.clear});
					holder.wrapMode = TextureWrapMode.Clamp;
					holder.Apply();
					string address = GetAddress(img.fileName);
					yield return Coroutines.Run(LoadImage(img.identifier, holder, address));
				}
				imagesToLoad.RemoveAt(0);
			}
			loading = false;
		}

		// Never reset to false here, so after the first completed run WaitUntilReady returns
		// immediately.
		loadingFinished = true;
		yield break;
	}
	
	private static IEnumerator LoadImage(string imageID, Texture2D img, string address) {
		yield return Coroutines.Run(LoadImage(imageID, img, address, false));
	}

	private static IEnumerator LoadImage(string imageID, Texture2D img, string address, bool reload) {
		// Another coroutine is fetching this identifier; polls every frame until that result
		// appears in the cache.
		if (downloading.Contains(imageID)) {
			yield return WaitForImage(imageID);
		}
		if (images.ContainsKey(imageID)) {
			if (!reload) {
				img = GetImage(imageID);
				yield break;
			}
			else {
				// With reload, the cached entry is dropped so the download below replaces it.
				images.Remove(imageID);
			}
		}
		downloading.Add(imageID);
		// The cache is static, so the texture must survive scene loads.
		DontDestroyOnLoad(img);
		yield return Coroutines.Run(DownloadImage(img, address));
		downloading.Remove(imageID);
		images.Add(imageID, img);
	}
	
	public static IEnumerator DownloadImage(Texture2D img, string address) {
		WWW www = new WWW(address);
		yield return www;
		if (!string.IsNullOrEmpty(www.error)) {
			Debug.LogError("EXTERNAL IMAGES: Error downloading image from: "+address+"\n"+www.error);
		}
		else {
			www.LoadImageIntoTexture(img);
		}
	}
	
	/// <summary>
	/// Example: empty baseURL, language "us", filename "logo.png" gives
	/// "external/lang/img/us.logo.png".
	/// </summary>
	public static string GetAddress(string filename) {
		if (Application.platform == RuntimePlatform.OSXEditor || 
			Application.platform == RuntimePlatform.WindowsEditor) {
			baseURL = "file://"+Application.dataPath+"/";
		}
		StringBuilder builder = new StringBuilder();
		builder.Append(baseURL);
		builder.Append(directory);
		builder.Append(language);
		builder.Append(".");
		builder.Append(filename);
		return builder.ToString();
	}
	
	/// <summary>
	/// Returns null with a warning until the image is cached; yield on WaitForImage first to avoid
	/// that.
	/// </summary>
	public static Texture2D GetImage(string imageID) {
		if (images.ContainsKey(imageID)) {
			return images[imageID];
		}
		else {
			Debug.LogWarning("Image "+imageID+" not loaded.");
			return null;
		}
	}

	public static Coroutine WaitUntilReady() {
		return Coroutines.Run(Wait());
	}

	private static IEnumerator Wait() {
		while (!loadingFinished) {
			yield return null;
		}
	}

	public static Coroutine WaitForImage(string imageId) {
		return Coroutines.Run(WaitImage(imageId));
	}

	private static IEnumerator WaitImage(string id) {
		while (!images.ContainsKey(id)) {
			yield return null;
		}
	}
}
