using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Object used to display integers
/// </summary>
public class HUDNumber : HUDElement
{	
	/// <summary>
	/// One entry per digit; Start creates as many digit icons as there are entries.
	/// </summary>
	public HUDIcon.RectangleSettings[] elements; // A list of all the rect positions of the elements.
	public Texture2D fontSheet;
	public float depth = 1;
	
	public bool hideAccces;
	
	public int horCount, verCount;
	
	private int _number;
	public int number { get { return _number; } set { UpdateNumber(value); } }
	
	public bool center;
	public string centerToElem;
	
	public HUDIcon.Align align;
	
	/// <summary>
	/// Separate from the base class's initialized, which is set only in base.Start.
	/// </summary>
	private bool initalized;
	
	private HUDIcon[] icons;
	
	private List<Rect> rectsToCenter = new List<Rect>();
	
	protected override void Start()
	{
		if(!initalized)
			Initalize(elements.Length);
		
		base.Start();
	}
	
	public void Initalize(int digits)
	{
		icons = new HUDIcon[digits];
		
		// Instantiate a HUDIcon for each number
		for(int i = 0; i < digits; i++)
		{
			var obj = new GameObject("Digit: " + i);
			
			obj.transform.parent = transform;
			
			var icon = obj.AddComponent<HUDIcon>();
			icon.gameObject.layer = gameObject.layer;
			
			HUDIcon.RectangleSettings rect = null;
			
			// When Initalize is called with more digits than elements, the extra icons get null
			// rectangle settings.
			if(elements != null && i <= elements.Length - 1)
				rect = elements[i];
			
			icon.rectangleSettings = rect;
			icon.texture = fontSheet;
			icon.horizontalCount = horCount;
			icon.verticalCount = verCount;
			icon.depth = depth;
			
			icons[i] = icon;
		}
		
		UpdateNumber(0);
		
		initalized = true;
	}
	
	public void UpdateNumberLocations()
	{
		if(!initalized)
			throw new Exception("HUDNumber is not yet initalized, wait for the 'Start' methode to execute");
		
		// Assumes icons holds at least elements.Length entries.
		for(int i = 0; i < elements.Length; i++)
			icons[i].rectangleSettings = elements[i];
	}
	
	public override void UpdateAlpha (float alpha)
	{
		if(icons == null)
			return;
		
		foreach(var icon in icons)
			icon.alpha = alpha;
	}
	
	public void UpdateNumber(int number)
	{
		this._number = number;
		HUDIcon.WriteDigits(icons, number, hideAccces, align);
		
		if(center)
			CenterNumbers(number);	
	}
	
	/// <summary>
	/// Centers the numbers.
	/// </summary>
	/// <param name='number'>
	/// The number that we wish to center. We need the exact number to know how many numbers to center.
	/// </param>
	private void CenterNumbers(int number)
	{
		// How many elements do we actually have to shift
		int elems = 0;
		// Evaluate how many elements we need to shift
		if(number <= 9)
			elems = 1;
		else if(number <= 99)
			elems = 2;
		else
			elems = number.ToString().Length;
		// Never more than there are elements to shift.
		elems = Mathf.Min(elems, elements.Length);
		
		rectsToCenter.Clear();
		
		var elem2D = elements[0].element2DName;
		
		// Create a compund list for all the elements we need to shift
		if(align == HUDIcon.Align.left)
		{
			for(int i = 0; i < elems; i++)
				rectsToCenter.Add(Master2D.Rectangle(elem2D, elements[i].column, 0));
		}
		else
		{
			// Right-aligned numbers take their digits from the end: with 4 elements and 2 digits,
			// indices 3 and 2.
			for(int i = elements.Length-1; i >= elements.Length - elems; i--)
				rectsToCenter.Add(Master2D.Rectangle(elem2D, elements[i].column, 0));
		}
		
		// Create a compound rect that we can use to shift
		var rect = Utils.CompoundRect(rectsToCenter);
		
		// Get the center point of this new compound rect
		var center = Utils.Center(rect);
		
		// Setup the center to be middle of the screen
		Vector2 toCenter = Vector2.zero;
		// An empty centerToElem means centering on the screen middle, e.g. x 640 on a 1280 px wide
		// screen.
		if(centerToElem == string.Empty)
			toCenter = new Vector2(Screen.width / 2, Screen.height / 2);
		else
			toCenter = Utils.Center(Master2D.Rectangle(centerToElem));
		
		// The difference to how much we need to shift
		float shift_x = toCenter.x - center.x;
		
		// Apply this to the master 2D for moving the elements that are to be moved
		var elem = Master2D.GetElement2D(elem2D);
		// Shifts the shared 2D element itself, which moves every icon placed by that element, and
		// the shift is computed again on each update.
		var shiftedRect = elem.rect;
		shiftedRect.x += shift_x;
		elem.rect = shiftedRect;
	}
}
