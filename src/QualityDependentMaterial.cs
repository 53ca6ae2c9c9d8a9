/*
 * After level initialization, replaces each shared material on this object's renderer with its
 * quality-mapped counterpart from the tagged QualityMaterials. Materials with no mapping are kept.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Renderer))]
public class QualityDependentMaterial : MonoBehaviour {

	QualityMaterials _qualityMaterials;
	QualityMaterials qualityMaterials {
		get {
			return _qualityMaterials = _qualityMaterials ?? Utils.GetComponentWithTag<QualityMaterials>();
		}
	}
	
	Renderer _ren;
	Renderer affectedRenderer {
		get {
			if(_ren == null) {
				_ren = GetComponent<Renderer>();
			}
			return _ren;
		}
	}

	IEnumerator Start() {
		yield return LevelInitialization.WaitUntilReady();
		
		Material[] cachedMaterials = affectedRenderer.sharedMaterials;
		
		for(int i = 0; i < cachedMaterials.Length; i++) {
			Material m = cachedMaterials[i];
			Material mat = qualityMaterials.GetQualityMappedMaterial(m);
			//replace with quality affected material if there is a reference
			if(mat != null) {
				cachedMaterials[i] = mat;
			}
		}
		
		// Renderer.sharedMaterials returns a copy of the array, so the swaps only take effect once
		// the array is assigned back.
		affectedRenderer.sharedMaterials = cachedMaterials;
	}
}
