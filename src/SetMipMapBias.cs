/*
 * Applies a mip-map bias to the main texture of each listed material on Awake and whenever the
 * bias property changes. Ticking filter in the inspector strips null entries the next time the
 * selected object draws gizmos.
 */
using UnityEngine;
using System.Collections.Generic;

public class SetMipMapBias : MonoBehaviour
{
	public List<Material> materials;
	public bool filter;

	public float _bias = -0.5f;
	public float bias
	{
		get
		{
			return _bias;
		}
		set
		{
			if(value != _bias)
			{
				_bias = value;
				UpdateBias(bias);
			}
		}
	}

	void Awake()
	{
		UpdateBias(_bias);
	}

	void UpdateBias(float bias)
	{
		foreach(Material mat in materials)
		{
			mat.mainTexture.mipMapBias = bias;
		}
	}

	void OnDrawGizmosSelected()
	{
		if(filter)
		{
			filter = false;
			Filter();
		}
	}

	void Filter()
	{
		for(int i = materials.Count - 1; i >= 0; i--)
		{
			Material mat = materials[i];

			if(mat == null)
			{
				materials.RemoveAt(i);
			}
		}
	}
}
