// Stand-in for the Unity engine: the asset types Font, TextAsset and AssetBundle as plain data
// holders.
namespace UnityEngine
{
	public class Font : Object
	{
	}

	public class TextAsset : Object
	{
		internal string m_text;

		public string text { get { return m_text; } }
	}

	/// <summary>
	/// The stand-in has no bundle format: a downloaded bundle's main asset is a Font named after
	/// the file (see WWW.assetBundle).
	/// </summary>
	public class AssetBundle : Object
	{
		internal Object m_mainAsset;

		public Object mainAsset { get { return m_mainAsset; } }

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects && m_mainAsset != null)
				Destroy(m_mainAsset);
			m_mainAsset = null;
		}
	}
}
