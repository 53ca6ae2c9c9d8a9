/*
 * Creates two child HUDIcons at Start from one atlas. The background is placed by a named 2D
 * element; the bar is placed by an explicit rect taken from Master2D. Progress is shown by cutting
 * the bar's rect down to a fraction of its full height.
 */
using UnityEngine;

/// <summary>
/// An element that lets you set progress
/// </summary>
public class HUDBar : HUDElement
{
	public string element_background;
	public string element_bar;
	public Texture2D atlas;
	
	public string binding_background;
	public string binding_bar;
	
	public float startValue = 1.0f;
	
	private HUDIcon background;
	private HUDIcon bar;
	
	protected override void Start()
	{
		background = CreateHudIcon(true, element_background, atlas, binding_background, 0.0f);
		// The bar gets a concrete rect rather than an element name, so UpdateProgress can resize
		// it. Its depth of 0.5 sets it apart from the background at 0.
		bar = CreateHudIcon(false, element_bar, atlas, binding_bar, 0.5f);
		// Must follow the bar's creation, because UpdateProgress writes into bar.
		UpdateProgress(startValue);
		
		base.Start();
	}
	
	protected HUDIcon CreateHudIcon(bool useElement, string element, Texture2D atlas, string binding, float depth)
	{
		var obj = new GameObject(binding);
		obj.layer = this.gameObject.layer;
		obj.transform.parent = this.transform;
		
		var icon = obj.AddComponent<HUDIcon>();
		
		icon.rectangleSettings.useElement2D = useElement;
		
		if(useElement)
			icon.rectangleSettings.element2DName = element;
		else
			icon.rectangleSettings.rect = Master2D.Rectangle(element);
		
		icon.texture = atlas;
		icon.useAtlas = true;
		icon.atlasBinding = binding;
		icon.depth = depth;
		
		return icon;
	}
	
	public void UpdateProgress(float progress)
	{
		progress = Mathf.Clamp01(progress);
		
		var bar_rect = Master2D.Rectangle(element_bar);
		// Progress is clamped to 0 to 1 first. For example, with a full height of 100 and progress
		// 0.25, the height becomes 25 and y moves down by 75. The edge at y + height stays put
		// while the bar shrinks from the y side.
		var height = bar_rect.height * progress;
		
		bar.rectangleSettings.rect = new Rect(bar_rect.x, bar_rect.y + (bar_rect.height - height),
											  bar_rect.width, height);
	}
	
	public override void UpdateAlpha(float alpha)
	{
		if(background != null)
			background.alpha = alpha;
		if(bar != null)
			bar.alpha = alpha;
	}
	
	public override void UpdateColor (Color color)
	{
		// bar exists only after Start has run.
		bar.mainColor = color;
	}
}
