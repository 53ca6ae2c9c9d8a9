using UnityEngine;
using System.Collections;

public abstract class HUDIconButton : MonoBehaviour
{
	public string element2D;
	public string clickSound;
	public string mouseOver;
	public HUDIcon.ContentStretch stretch;
	public HUDIcon.BlendType blending;
	public HUDIcon.Mirror mirror;
	public bool useAtlas;
	public Texture2D atlas;
	public string binding_normal;
	public string binding_mouseOver;
	public string binding_disabled;
	public Texture2D icon;
	public Texture2D mouseOverIcon;
	public Texture2D disabledIcon;
	public Color color = Color.white;
	public Color mouseOverColor = Color.white;
	public Color disabledColor = Color.white;
	public bool allowSelectWithKey = true;
	//the key used to invoke this button. If it's a toggle button then this key
	//can be used to toggle it from outside the system
	public KeyCode[] toggleWithKey = new KeyCode[0];
	public int layerID;
	public int buttonDepth;
	public float depth;
	
	private bool wasSelected;
	private ButtonManager _manager;
	[HideInInspector]
	public HUDIcon hudIcon;
	
	private string id;
	public bool _disabled;

	/// <summary>
	/// Looked up by tag once, then cached.
	/// </summary>
	private ButtonManager manager
	{
		get
		{
			if(_manager == null)
			{
				_manager = GameObject.FindWithTag("ButtonManager").GetComponent<ButtonManager>();
			}
			return _manager;
		}
	}
	
	public bool disabled
	{
		get
		{
			return _disabled;
		}
		set
		{
			// Only a real change touches the manager, so repeated assignments never subscribe or
			// unsubscribe twice. Until Start has set the id it subscribes by this flag itself.
			if(_disabled != value)
			{
				_disabled = value;
				if(id == null)
				{
					return;
				}
				if(_disabled)
				{
					manager.UnsubscribeButton(id);
				}
				else
				{
					id = manager.SubscribeButton(hudIcon.rectangleSettings, mouseOver, clickSound, buttonDepth,
					                             allowSelectWithKey);
				}
			}
		}
	}

	private IEnumerator Start()
	{
		//first instance settings
		gameObject.tag = "HUDIcon";
		hudIcon = gameObject.AddComponent<HUDIcon>();
		hudIcon.blending = blending;
		hudIcon.stretching = stretch;
		hudIcon.mirror = mirror;
		hudIcon.layerID = layerID;
		hudIcon.rectangleSettings.element2DName = element2D;
		if(useAtlas)
		{
			hudIcon.useAtlas = true;
			hudIcon.texture = atlas;
			hudIcon.atlasBinding = binding_normal;
		}
		else
		{
			hudIcon.texture = icon;
		}
		hudIcon.depth = depth;
		
		//the HUDIcon's Start function happens after ours, so we need to wait
		//at least a frame to let it run
		yield return null;
		
		// Runs after the HUDIcon's own Start has had its frame, and before subscribing.
		Initialize();
		
		// id falls back to element2D so it holds a value when the button starts disabled;
		// SubscribeButton's returned id replaces it.
		id = element2D;
		if(!disabled)
		{
			id = manager.SubscribeButton(hudIcon.rectangleSettings, mouseOver, clickSound, buttonDepth, allowSelectWithKey);
		}
		
		while(true)
		{		
			// The disabled look takes precedence over hover.
			if(disabled)
			{
				if(wasSelected)
				{
					OnRollOut();
				}
				wasSelected = false;
				hudIcon.mainColor = disabledColor;
				if(useAtlas)
				{
					// An empty binding leaves whatever binding was last set.
					if(binding_disabled != string.Empty)
					{
						hudIcon.atlasBinding = binding_disabled;
					}
				}
				else
				{
					// Without a disabled icon the normal one is only tinted.
					hudIcon.texture = disabledIcon != null ? disabledIcon : icon;
				}
			}
			else if(manager.IsSelected(id))
			{
				// OnRollOver fires only on the first selected frame; OnRollOut fires only on the
				// first frame after, or on disabling.
				if(!wasSelected)
				{
					OnRollOver();	
				}
				wasSelected = true;
				WhileMouseOverInternal();
			}
			else
			{
				if(wasSelected)
				{
					OnRollOut();	
				}
				wasSelected = false;
				hudIcon.mainColor = color;
				if(useAtlas)
				{
					hudIcon.atlasBinding = binding_normal;
				}
				else
				{
					hudIcon.texture = icon;
				}
			}
			
			if(manager.WasClicked(id))
			{
				OnClick();
			}
			
			yield return null;
		}
	}
	
	private void WhileMouseOverInternal()
	{
		hudIcon.mainColor = mouseOverColor;
		if(useAtlas)
		{
			// With no mouse-over binding or icon, only the colour changes on hover.
			if(binding_mouseOver != string.Empty)
			{
				hudIcon.atlasBinding = binding_mouseOver;
			}
		}
		else if(mouseOverIcon != null)
		{
			hudIcon.texture = mouseOverIcon;
		}
		
		WhileMouseOver();
	}
	
	protected void Update()
	{
		if(disabled)
		{
			return;
		}
		
		// Hotkeys call OnClick directly without the manager; break keeps it to one call per frame.
		foreach(KeyCode k in toggleWithKey)
		{
			if(Input.GetKeyDown(k))
			{
				OnClick();
				break;
			}
		}
	}
	
	protected abstract void OnClick();
	protected virtual void Initialize(){}
	protected virtual void WhileMouseOver(){}
	protected virtual void OnRollOut(){}
	protected virtual void OnRollOver(){}
}
