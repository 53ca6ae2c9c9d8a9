using System.Collections;
using UnityEngine;

public class HUDDial : HUDElement
{
	public string element_background;
	public string element_needle;
	public Texture2D atlas;
	public string binding_needle;
	public string binding_background;
	
	private HUDIcon background;
	private HUDIcon needle;
	
	public float minAngle = -100; 
	public float maxAngle = 100;
	
	private Transform rotationObject;
	private bool axisSetup;
	
	/// <summary>
	/// The needle cannot turn until SetupRotPoint finishes; SetNeedle calls before then are
	/// ignored, not deferred.
	/// </summary>
	protected override void Start()
	{
		SetupHUDIcons();
		
		StartCoroutine(SetupRotPoint());
		
		base.Start();
	}
	
	/// <summary>
	/// You need to setup the middle spot of the dial. To do this
	/// we wait a couple of frames until it is well setup and place
	/// a rotation object in the center of the first element.
	/// </summary>
	private IEnumerator SetupRotPoint()
	{
		// 2 is the minimum amount of frames that
		// has to pass before the HUDIcon has set erself up.
		
		yield return null; // 1
		yield return null; // 2
		
		// The pivot moves to the background's visual center, and the needle is then parented to it
		// so rotating the pivot swings the needle around that center.
		rotationObject.position = background.renderer.bounds.center;
		needle.transform.parent = rotationObject.transform;
		
		axisSetup = true;
	}
	
	//Set up hud icons
	private void SetupHUDIcons()
	{
		background = CreateHUDIcon(element_background, binding_background, 0f, "background", transform);
		
		// Created between the two icons and kept as a plain transform until it gets positioned.
		rotationObject = new GameObject("needle_rotation").transform;
		rotationObject.parent = transform;
		
		needle = CreateHUDIcon (element_needle, binding_needle, 0.1f, "needle", transform);
	}
	
	private HUDIcon CreateHUDIcon(string element2D, string binding, float depth, string name, Transform Parent)
	{
		var obj = new GameObject(name);
		
		obj.transform.parent = Parent;
		obj.layer = this.gameObject.layer;
		
		var icon = obj.AddComponent<HUDIcon>();
		
		icon.texture = atlas;
		icon.useAtlas = true;
		icon.atlasBinding = binding;
		icon.depth = depth;
		
		icon.rectangleSettings.useElement2D = true;
		icon.rectangleSettings.element2DName = element2D;
		
		return icon;
	}
	
	/// <summary>
	/// val 0 gives minAngle and 1 gives maxAngle; with -100 and 100, 0.5 points straight up and
	/// 0.75 gives 50 degrees. Values outside 0 to 1 are clamped by Lerp.
	/// </summary>
	public void SetNeedle(float val)
	{
		var angle = Mathf.Lerp(minAngle, maxAngle, val);
		PlaceNeedle(angle);
	}
	
	private void PlaceNeedle(float angle)
	{
		if(!axisSetup)
			return;
		
		// Negated so a growing value turns the needle clockwise on screen.
		rotationObject.rotation = Quaternion.Euler(new Vector3(0f, 0f, angle * -1f));
	}
	
	public override void UpdateAlpha(float alpha)
	{
		if(background != null)
			background.alpha = alpha;
		if(needle != null)
			needle.alpha = alpha;
	}
}
