/*
 * Adds a HUDIcon to its own object at Start and shows the atlas image while setting is true. It
 * hides the image by clearing the icon's texture while setting is false.
 */
using UnityEngine;

public class HUDCheckbox : HUDElement
{
	public HUDIcon.RectangleSettings location;
	public Texture2D atlas;
	public string atlasBinding;
	
	private HUDIcon icon;
	
	public bool startValue = true;
	
	public bool setting { get; private set; }
	
	protected override void Start ()
	{
		icon = gameObject.AddComponent<HUDIcon>();
		icon.rectangleSettings = location;
		icon.texture = startValue ? atlas : null;
		icon.atlasBinding = atlasBinding;
		icon.useAtlas = true;
		
		setting = startValue;
		
		base.Start();
	}
	
	public void SetValue(bool value)
	{
		// Repeating the current value is a no-op, so the texture is only swapped on a real change.
		if(setting == value)
			return;
		
		setting = value;
		icon.texture = value ? atlas : null;
	}
	
	public string GetElement2D()
	{
		if(!location.useElement2D)
			return string.Empty;
		return location.element2DName;
	}
	
	public Rect GetRect()
	{
		// A named element is resolved through Master2D with its column and row; otherwise the
		// stored rect is returned as is.
		if(location.useElement2D)
			return Master2D.Rectangle(location.element2DName, location.column, location.row);
		return location.rect;
	}
	
	public override void UpdateAlpha(float alpha)
	{
		if(icon != null)
			icon.alpha = alpha;
	}
}
