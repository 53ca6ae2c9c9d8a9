/*
 * Maps a base material to a replacement for each quality preset. A MaterialSet lists the variants
 * of one material as MaterialQualitySet pairs, and QualityMaterials picks the variant for the
 * current Quality preset.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MaterialQualitySet
{
	public QualityPreset quality;
	public Material material;

	public MaterialQualitySet(QualityPreset quality, Material material)
	{
		this.quality = quality;
		this.material = material;
	}
}

[System.Serializable]
public class MaterialSet
{
	public Material material;

	public List<MaterialQualitySet> qualitySets = new List<MaterialQualitySet>();

	public MaterialSet(Material material, List<MaterialQualitySet> qualitySets)
	{
		this.material = material;
		this.qualitySets = qualitySets;
	}
}

public class QualityMaterials : MonoBehaviour
{
	private QualityMaterials instance;

	public List<MaterialSet> materialSets = new List<MaterialSet>();
	public List<MaterialSet> webMaterialSets;
	public List<MaterialSet> mobileMaterialSets;

	private Quality _qualitySettings;
	private Quality qualitySettings
	{
		get
		{
			if(_qualitySettings == null)
			{
				_qualitySettings = Utils.GetComponentWithTag<Quality>();
			}

			return _qualitySettings;
		}
	}

	public Material GetQualityMappedMaterial(Material m)
	{
		QualityPreset setting = qualitySettings.quality;

		// Only materialSets is searched; the first set with this base material is used, then its
		// first variant for the preset.
		MaterialSet set = materialSets.Find(current => current.material == m);
		
		if(set != null)
		{
			MaterialQualitySet qualitySet = set.qualitySets.Find(
				current => current.quality == setting
			);

			if(qualitySet != null)
			{
				return qualitySet.material;
			}
		}

		// Null means either that no set exists for this material or that the set has no variant
		// for the current preset.
		return null;
	}
}
