/*
 * Adds a HUDIcon to its own object at Start, set up from the inspector fields, and passes each
 * combined alpha to it. Alpha that arrives before Start is dropped.
 */
using UnityEngine;

public class HUDImage : HUDElement
{
	public Texture2D atlas;
	public string atlasBinding;
	public float depth;
	
	public HUDIcon.RectangleSettings locationSettings;
	
	HUDIcon icon;
	
	protected override void Start ()
	{
		icon = gameObject.AddComponent<HUDIcon>();
		icon.rectangleSettings = locationSettings;
		icon.texture = atlas;
		icon.useAtlas = true;
		icon.atlasBinding = atlasBinding;
		icon.depth = depth;
		
		base.Start ();
	}
	
	public override void UpdateAlpha (float alpha)
	{
		if(icon == null)
			return;
		
		icon.alpha = alpha;
	}
}
