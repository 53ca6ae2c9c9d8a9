/*
 * Once the level reports ready, sets scene fog from the override entries whose preset equals the
 * current Quality preset.
 */
using UnityEngine;
using System.Collections;

public class QualityDependentRenderSettings : MonoBehaviour
{
	private Quality _quality;

	public OverrideRenderSettings[] overrideSettings;

	private Quality quality
	{
		get
		{
			if(_quality == null)
			{
				_quality = Utils.GetComponentWithTag<Quality>();
			}

			return _quality;
		}
	}

	private IEnumerator Start()
	{
		yield return LevelInitialization.WaitUntilReady();

		QualityPreset setting = quality.quality;

		// Every matching entry is applied in order, so the last match wins; with no match the fog
		// setting is left as it was.
		foreach(OverrideRenderSettings renderSettings in overrideSettings)
		{
			if(renderSettings.quality != setting)
			{
				continue;
			}

			RenderSettings.fog = renderSettings.useFog;
		}
	}

	[System.Serializable]
	public class OverrideRenderSettings
	{
		public QualityPreset quality;
		public bool useFog;
	}
}
