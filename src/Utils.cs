using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Shared helpers: tagged lookups, scene loading, random picks, layers, digits, rects and data files.
/// </summary>
public static class Utils {
	public enum DrainDirection { left }

	private static Texture2D _blankTexture = null;

	/// <summary>
	/// A white 1x1 texture, tinted through GUI.color for solid fills.
	/// </summary>
	public static Texture2D blankTexture {
		get {
			if (_blankTexture == null) {
				_blankTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
				_blankTexture.SetPixel(0, 0, Color.white);
				_blankTexture.Apply();
			}
			return _blankTexture;
		}
	}

	/// <summary>
	/// The component on the active object tagged with the component's type name, or null.
	/// </summary>
	public static T GetComponentWithTag<T>() where T : Component {
		return GetComponentWithTag<T>(typeof(T).Name);
	}

	/// <summary>
	/// The component on the active object with this tag, or null when no object has the tag.
	/// </summary>
	public static T GetComponentWithTag<T>(string tag) where T : Component {
		GameObject go = GameObject.FindWithTag(tag);
		if (go == null) {
			return null;
		}
		return go.GetComponent<T>();
	}

	/// <summary>
	/// Every such component on the active objects tagged with the component's type name.
	/// </summary>
	public static List<T> GetComponentsWithTag<T>() where T : Component {
		List<T> found = new List<T>();
		foreach (GameObject go in GameObject.FindGameObjectsWithTag(typeof(T).Name)) {
			found.AddRange(go.GetComponents<T>());
		}
		return found;
	}

	/// <summary>
	/// Waits until the scene has streamed in, then loads it. The coroutine ends a frame after the
	/// load, once the new scene is there.
	/// </summary>
	public static Coroutine LoadScene(string scene) {
		return Coroutines.Run(_LoadScene(scene));
	}

	/// <summary>
	/// Loads the scene at buildIndex in build order, a frame from now.
	/// </summary>
	public static Coroutine LoadScene(int buildIndex) {
		return Coroutines.Run(_LoadScene(buildIndex));
	}

	static IEnumerator _LoadScene(string scene) {
		while (!Application.CanStreamedLevelBeLoaded(scene)) {
			yield return null;
		}
		Application.LoadLevel(scene);
		yield return null;
	}

	static IEnumerator _LoadScene(int buildIndex) {
		yield return null;
		Application.LoadLevel(buildIndex);
		yield return null;
	}

	/// <summary>
	/// Draws the texture over the given fraction (0..1) of the rect, emptying towards the left.
	/// </summary>
	public static void SimpleStatBar(Rect rect, Texture2D texture, float fraction, DrainDirection direction) {
		rect.width *= Mathf.Clamp01(fraction);
		GUI.DrawTexture(rect, texture);
	}

	public static bool ContainsLayer(int cullingMask, string layerName) {
		int layer = LayerMask.NameToLayer(layerName);
		return layer >= 0 && (cullingMask & (1 << layer)) != 0;
	}

	/// <summary>
	/// The number of the lowest layer in the mask, 0 for an empty mask.
	/// </summary>
	public static int ToLayerNumber(LayerMask mask) {
		int bits = mask;
		for (int i = 0; i < 32; i++) {
			if ((bits & (1 << i)) != 0) {
				return i;
			}
		}
		return 0;
	}

	/// <summary>
	/// A random entry, or the default value for an empty array.
	/// </summary>
	public static T PickRandom<T>(T[] array) {
		if (array == null || array.Length == 0) return default(T);
		return array[Random.Range(0, array.Length)];
	}

	public static T PickRandom<T>(List<T> list) {
		if (list == null || list.Count == 0) return default(T);
		return list[Random.Range(0, list.Count)];
	}

	/// <summary>
	/// A random number from min to maxInclusive other than notThis, or min when there is no other.
	/// </summary>
	public static int PickRandomNotSame(int min, int maxInclusive, int notThis) {
		if (maxInclusive <= min) return min;
		if (notThis < min || notThis > maxInclusive) return Random.Range(min, maxInclusive + 1);
		int pick = Random.Range(min, maxInclusive);
		return pick >= notThis ? pick + 1 : pick;
	}

	public static bool ApproximatelyEqual(float a, float b, float tolerance) {
		return Mathf.Abs(a - b) <= tolerance;
	}

	public static Vector3 FlattenY(Vector3 v) {
		return new Vector3(v.x, 0f, v.z);
	}

	/// <summary>
	/// Creates an empty child of parent and returns its transform.
	/// </summary>
	public static Transform CreateHolderGameobject(string name, Transform parent) {
		GameObject holder = new GameObject(name);
		holder.transform.parent = parent;
		return holder.transform;
	}

	/// <summary>
	/// Sends OnSafeDestroy to the object's scripts, then destroys it. Does nothing for null.
	/// </summary>
	public static void SafeDestroy(GameObject go) {
		if (go == null) return;
		go.SendMessage("OnSafeDestroy", SendMessageOptions.DontRequireReceiver);
		Object.Destroy(go);
	}

	/// <summary>
	/// Whether the number reaches the given decimal place (0 is the ones); every number has place 0.
	/// </summary>
	public static bool HasDigit(int number, int place) {
		return place == 0 || Mathf.Abs(number) / PowerOfTen(place) > 0;
	}

	public static int GetDigit(int number, int place) {
		return Mathf.Abs(number) / PowerOfTen(place) % 10;
	}

	static int PowerOfTen(int place) {
		int power = 1;
		for (int i = 0; i < place; i++) {
			power *= 10;
		}
		return power;
	}

	/// <summary>
	/// The smallest rect holding all the given rects; an empty rect for an empty list.
	/// </summary>
	public static Rect CompoundRect(List<Rect> rects) {
		if (rects.Count == 0) return new Rect(0f, 0f, 0f, 0f);
		float xMin = rects[0].x, yMin = rects[0].y;
		float xMax = rects[0].x + rects[0].width, yMax = rects[0].y + rects[0].height;
		foreach (Rect r in rects) {
			xMin = Mathf.Min(xMin, r.x);
			yMin = Mathf.Min(yMin, r.y);
			xMax = Mathf.Max(xMax, r.x + r.width);
			yMax = Mathf.Max(yMax, r.y + r.height);
		}
		return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
	}

	public static Vector2 Center(Rect rect) {
		return new Vector2(rect.x + rect.width / 2f, rect.y + rect.height / 2f);
	}

	/// <summary>
	/// Moves the named layout elements sideways, all by the same amount, so that the group sits in
	/// the middle of the screen. Unknown names are left out.
	/// </summary>
	public static void CenterElemsWidth(List<string> elementNames) {
		List<Element2D> elements = new List<Element2D>();
		List<Rect> rects = new List<Rect>();
		foreach (string name in elementNames) {
			Element2D element = Master2D.GetElement2D(name);
			if (element != null) {
				elements.Add(element);
				rects.Add(element.rect);
			}
		}
		if (elements.Count == 0) return;

		float shift = Screen.width / 2f - Center(CompoundRect(rects)).x;
		foreach (Element2D element in elements) {
			Rect r = element.rect;
			r.x += shift;
			element.rect = r;
		}
	}

	/// <summary>
	/// Reads the text file Resources/resource: one record a line, fields separated by spaces or
	/// tabs; blank lines and lines starting with # are skipped. Each record goes to parse; a
	/// missing file, or a line that parse throws on, is reported under the reader's name and left out.
	/// </summary>
	public static void ReadDataLines(string resource, string reader, System.Action<string[]> parse) {
		TextAsset file = Resources.Load(resource) as TextAsset;
		if (file == null) {
			Debug.LogError(reader + ": Resources/" + resource + " is missing");
			return;
		}
		string[] lines = file.text.Split('\n');
		for (int i = 0; i < lines.Length; i++) {
			string line = lines[i].Trim();
			if (line.Length == 0 || line.StartsWith("#")) {
				continue;
			}
			try {
				parse(line.Split(new char[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries));
			}
			catch (System.Exception e) {
				Debug.LogError(string.Format("{0}: {1} line {2}: {3}", reader, resource, i + 1, e.Message));
			}
		}
	}
}
