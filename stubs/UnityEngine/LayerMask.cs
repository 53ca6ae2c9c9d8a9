// Stand-in for the Unity engine: LayerMask, a bit mask of layers, named by Host.LayerNames.
using UnityHost;

namespace UnityEngine
{
	public struct LayerMask
	{
		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask)
		{
			return mask.m_Mask;
		}

		/// <summary>
		/// The index of the named layer in Host.LayerNames, or -1 (also for an empty name).
		/// </summary>
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
				return -1;
			return System.Array.IndexOf(Host.LayerNames, layerName);
		}
	}
}
