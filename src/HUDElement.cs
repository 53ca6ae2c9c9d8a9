using System.Collections;
using UnityEngine;

/// <summary>
/// This is the base for all elements of the HUD. It defines all the basics.
/// </summary>
public abstract class HUDElement : MonoBehaviour
{
	public float startLocalAlpha = 1.0f;
	public float flashDuration = 0.1f;
	
	private Transform _trans;
	
	private float localAlpha = 1;
	private float globalAlpha = 1;
	
	/// <summary>
	/// A counter, so nested flash requests need matching false sets before flashing stops.
	/// </summary>
	private int flashIndex = 0;
	private bool _flash; // The cached result of 'flash'
	
	private Color _color = Color.white;
	
	protected Transform trans
	{
		get
		{
			if(_trans == null)
				_trans = transform;
			
			return _trans;
		}
	}
	
	/// <summary>
	/// If this element has initialized all of it's methodes
	/// </summary>
	public bool initialized { get; protected set; }
	
	/// <summary>
	/// Has this element flashing enabled? 
	/// </summary>
	public bool flash
	{
		get
		{
			return flashIndex > 0;
		}
		
		set
		{
			// A false set while not flashing leaves the counter at zero.
			flashIndex = Mathf.Max(flashIndex + (value ? 1 : -1), 0);
			
			// The coroutine starts and stops only on the edge between zero and nonzero, so
			// repeated true sets do not start extra flash loops.
			if(flash && !_flash)
				StartCoroutine("DoFlash");
			else if(!flash && _flash)
			{
				StopCoroutine("DoFlash");
				// Returns the element to fully visible when flashing ends.
				UpdateFlashAlpha(1);
			}
			
			_flash = flash;
		}
	}
	
	public float alpha
	{
		get
		{
			return (localAlpha * globalAlpha);
		}
		
		set
		{
			// This check is used to make sure that we only update the alpha when needed.
			if(localAlpha == value)
				return;
			
			UpdateLocalAlpha(value);
		}
	}
	
	public Color color
	{
		get
		{
			return this._color;
		}
		
		set
		{
			if(value == this._color)
				return;
			
			UpdateColor(value);
			this._color = value;
		}
	}
	
	/// <summary>
	/// When the element is initalized we update the alpha which sets every elements alpha value
	/// the one set in the editor. 
	/// </summary>
	protected virtual void Start()
	{
		UpdateLocalAlpha(startLocalAlpha);
		initialized = true;
	}
	
	/// <summary>
	/// When HUDElement.flash = true this thread cortineg activates and deactivated each element
	/// which inherits from HUDElement at a fixed cooldown defined in HUDElement.flashDuration
	/// </summary>
	private IEnumerator DoFlash()
	{
		// Toggles local alpha between 0 and 1 each flashDuration, so any local alpha set earlier
		// is lost while flashing.
		int index = 0;
		while(true)
		{
			UpdateFlashAlpha(index);
			yield return new WaitForSeconds(flashDuration);
			
			index++;
			index %= 2;
		}
	}
	
	/// <summary>
	/// Updates the global alpha of which the children can use to lerp the updateAlpha value
	/// according to the HUDs alpha. If you want it to also respond to events being multiplied
	/// it needs to be multiplied at the update method aswell as
	/// 'alpha'
	/// </summary>
	/// <param name="alpha">Alpha.</param>
	public void UpdateGlobalAlpha(float alpha)
	{
		globalAlpha = alpha;
		SetAlpha();
	}
	
	public void UpdateLocalAlpha(float alpha)
	{
		localAlpha = alpha;
		SetAlpha();
	}
	
	private void SetAlpha()
	{
		UpdateAlpha(localAlpha * globalAlpha);
	}
	
	public virtual void UpdateFlashAlpha(float alpha)
	{
		// Goes through the alpha setter, which skips the update when the local value is unchanged.
		this.alpha = alpha;
	}	
	
	/// <summary>
	/// Called when the Elemnts .Alpha is set. It is affected by the elements alpha set in the editor as well
	/// as the alpha of the HUD.
	/// </summary>
	public abstract void UpdateAlpha(float alpha);
	
	public virtual void UpdateColor(Color color)
	{
		// This is a virtual since most elements don't need or use colors.
	}
}
