/*
 * Once the level is ready, enables or disables the GlowEffect and ColorCorrectionEffect on this
 * object, following the overrideSettings entries for the current Quality preset.
 */
using UnityEngine;
using System.Collections;
using System;

public class QualityDependentPostProcessing : MonoBehaviour {

	Quality _quality;
	Quality quality {
		get {
			if(_quality == null) {
				_quality = Utils.GetComponentWithTag<Quality>();
			}
			return _quality;
		}
	}
	
	[Serializable] public class OverrideRenderSettings {
		public QualityPreset quality;
		public bool usePP;
	}
	
	public OverrideRenderSettings[] overrideSettings;
	
	IEnumerator Start() {
		yield return LevelInitialization.WaitUntilReady();
		
		QualityPreset setting = quality.quality;
		GlowEffect glowScript = gameObject.GetComponent<GlowEffect>();
		ColorCorrectionEffect ccEffectScript = gameObject.GetComponent<ColorCorrectionEffect>();
	
		// remove / restore ppfx scripts, where necessary
		foreach (OverrideRenderSettings renderSettings in overrideSettings) {
			// Entries for other presets are skipped. If several entries match, the last one
			// decides, and if none match, both effects keep their current state.
			if (renderSettings.quality != setting) {
				continue;
			}
			
			SupportImageEffects.SetEnabled(glowScript, renderSettings.usePP);
			SupportImageEffects.SetEnabled(ccEffectScript, renderSettings.usePP);
		}
	}
}
