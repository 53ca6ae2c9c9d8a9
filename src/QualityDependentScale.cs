/*
 * After level setup, sets this object's local scale from the override entries matching the current
 * Quality preset; the last match wins, and no match leaves the scale unchanged.
 */
using UnityEngine;
using System.Collections;

public class QualityDependentScale : MonoBehaviour
{
	private Quality _quality;
	private Transform _trans;

	public OverrideScaleSettings[] overrideSettings;

	private Quality quality
	{
		get
		{
			// ?? tests only the reference, so unlike Unity's == check, a destroyed Quality stays
			// cached instead of being looked up again.
			return _quality = _quality ?? Utils.GetComponentWithTag<Quality>();
		}
	}

	private Transform trans
	{
		get
		{
			if(_trans == null)
			{
				_trans = transform;
			}

			return _trans;
		}
	}

	private IEnumerator Start()
	{
		yield return LevelInitialization.WaitUntilReady();

		QualityPreset setting = quality.quality;

		foreach(OverrideScaleSettings scaleSetting in overrideSettings)
		{
			if(scaleSetting.quality != setting)
			{
				continue;
			}

			trans.localScale = scaleSetting.scale;
		}
	}

	[System.Serializable]
	public class OverrideScaleSettings
	{
		public QualityPreset quality;
		public Vector3 scale = Vector3.one;
	}
}
