/*
 * Moves and resizes a pixel rect when its surrounding context rect changes.
 * ConvertRectToNewContext first shifts the rect so its anchor point keeps the same fractional
 * position inside the new context. It then resizes the rect around that anchor, by factors that
 * GetScaleMultiplier picks from the aspect type, scalePercentage and, when scaleWithDPI is set,
 * dpiFactor. TransformToRect and TransformFromRect convert between pixel points and 0..1 fractions
 * of a rect; the other methods are built from them.
 */
using System;
using UnityEngine;

[Serializable]
public class Aspect {
	public bool scaleWithDPI = false;
	
	public AnchorSettings anchor = new AnchorSettings();
	public AspectSettings aspect = new AspectSettings();
	
	/// <summary>
	/// Transforms a vector to a fraction of the given rect.
	/// This means that Vector2(0,0) will be placed in the upper left
	/// corner of the rect while Vector2(1,1) will be placed in the
	/// lower right corner.
	/// </summary>
	public static Vector2 TransformToRect (Vector2 vec, Rect bbx) {
		// Example: vec (150,100) in bbx (100,50,200,100) gives (0.25,0.5).
		return new Vector2((vec.x - bbx.x)/bbx.width, (vec.y - bbx.y)/bbx.height);
	}
	/// <summary>
	/// The inverse operation of TransformToRect.
	/// Converts a fraction of the rect to the actual point in the rect.
	/// </summary>
	public static Vector2 TransformFromRect (Vector2 vec, Rect bbx) {
		return new Vector2(bbx.x + (vec.x * bbx.width), bbx.y + (vec.y * bbx.height));
	}

	/// <summary>
	/// Example: anchor (0.5,0.5) in oldPixelRect (0,0,100,100) is pixel (50,50). That is
	/// (0.25,0.25) of an old context (0,0,200,200), and (100,100) in a new context (0,0,400,400),
	/// so the offset is (50,50).
	/// </summary>
	public Vector2 GetAnchorPointOffset (Rect oldPixelRect, Rect oldContext, Rect newContext) {
		Vector2 anchorPointPixelCoordinatesOld = TransformFromRect(anchor.anchorPoint, oldPixelRect);
		Vector2 anchorPointCanvasCoordinatesOld = TransformToRect(anchorPointPixelCoordinatesOld, oldContext);
		Vector2 anchorPointPixelCoordinatesNew = TransformFromRect(anchorPointCanvasCoordinatesOld, newContext);
		return anchorPointPixelCoordinatesNew - anchorPointPixelCoordinatesOld;
	}
	
	/// <summary>
	/// Each factor is (1+scalePercentage) raised to log2(new/old context size). With the default
	/// scalePercentage of 1 this equals the size ratio, and with 0 it is always 1. Example: the
	/// width doubles and scalePercentage is 0.5, so the factor is 1.5. Enum values not listed here
	/// leave (1,1).
	/// </summary>
	private Vector2 GetScaleMultiplier (AspectType type, Rect oldPixelRect, Rect oldContext, Rect newContext) {
		Vector2 mult = new Vector2(1f, 1f);
		float aspectPixel = oldPixelRect.width / oldPixelRect.height;
		switch (type) {
		case AspectType.scaleWithResolution:
			mult.x = Mathf.Pow(1f + aspect.scalePercentage, Mathf.Log(newContext.width / oldContext.width, 2f)) * (scaleWithDPI?aspect.dpiFactor:1f);
			mult.y = Mathf.Pow(1f + aspect.scalePercentage, Mathf.Log(newContext.height / oldContext.height, 2f)) * (scaleWithDPI?aspect.dpiFactor:1f);
			break;
		case AspectType.keepPixelSize:
			mult.x *= scaleWithDPI?aspect.dpiFactor:1f;
			mult.y *= scaleWithDPI?aspect.dpiFactor:1f;
			break;
		case AspectType.scaleWidth:
			mult.x = Mathf.Pow(1f + aspect.scalePercentage, Mathf.Log(newContext.width / oldContext.width, 2f)) * (scaleWithDPI?aspect.dpiFactor:1f);
			// Algebraically this equals mult.x, because aspectPixel is width/height, so the rect
			// keeps its proportions.
			mult.y = oldPixelRect.width * mult.x / aspectPixel / oldPixelRect.height;
			break;
		case AspectType.scaleHeight:
			mult.y = Mathf.Pow(1f + aspect.scalePercentage, Mathf.Log(newContext.height / oldContext.height, 2f))  * (scaleWithDPI?aspect.dpiFactor:1f);
			mult.x = oldPixelRect.height * mult.y * aspectPixel / oldPixelRect.width;
			break;
		case AspectType.scaleHeightOnly:
			mult.y = Mathf.Pow(1f + aspect.scalePercentage, Mathf.Log(newContext.height / oldContext.height, 2f))  * (scaleWithDPI?aspect.dpiFactor:1f);
			break;
		case AspectType.scaleWidthOnly:
			mult.x = Mathf.Pow(1f + aspect.scalePercentage, Mathf.Log(newContext.width / oldContext.width, 2f)) * (scaleWithDPI?aspect.dpiFactor:1f);
			break;
		// A context narrower than the rect's aspect is scaled by height; otherwise it is scaled by
		// width. The other axis follows, keeping proportions.
		case AspectType.scaleSmart: 
			float newAspect = newContext.width / newContext.height;
			if (newAspect < aspectPixel) {
				mult.y = Mathf.Pow(1f + aspect.scalePercentage, Mathf.Log(newContext.height / oldContext.height, 2f)) * (scaleWithDPI?aspect.dpiFactor:1f);
				mult.x = oldPixelRect.height * mult.y * aspectPixel / oldPixelRect.width;
			} else {
				mult.x = Mathf.Pow(1f + aspect.scalePercentage, Mathf.Log(newContext.width / oldContext.width, 2f)) * (scaleWithDPI?aspect.dpiFactor:1f);
				mult.y =  oldPixelRect.width * mult.x / aspectPixel / oldPixelRect.height;
			}
			break;
		}
		return mult;
	}
	
	public Rect ScaleAroundAnchor (Rect r, Vector2 scale) {
		// Shifts the origin by the anchor's share of the growth so the anchor point stays put.
		// Example: (0,0,100,100), anchor (0.5,0.5), scale 2 gives (-50,-50,200,200), still
		// centered at 50.
		r.x -= anchor.anchorPoint.x * (r.width * (scale.x-1f));
		r.y -= anchor.anchorPoint.y * (r.height * (scale.y-1f));
		r.width *= scale.x;
		r.height *= scale.y;
		return r;
	}
	
	public Rect MoveToPoint (Rect r, Vector2 screenPos) {
		Vector2 ancPnt = TransformFromRect(anchor.anchorPoint, r);
		Vector2 diff = screenPos - ancPnt;
		r.x += diff.x;
		r.y += diff.y;
		return r;
	}
	
	public Rect ConvertRectToNewContext (Rect oldPixelRect, Rect oldContext, Rect newContext) {
		Rect newRect = oldPixelRect;
		
		Vector2 diff = GetAnchorPointOffset(oldPixelRect, oldContext, newContext);
		newRect.x += diff.x;
		newRect.y += diff.y;
		
		// The multiplier is computed from the unmoved rect, and the scaling must come after the
		// move so that it pivots on the anchor's new position.
		Vector2 scaleMult = GetScaleMultiplier(aspect.aspectType, oldPixelRect, oldContext, newContext);
		
		newRect = ScaleAroundAnchor(newRect, scaleMult);
		return newRect;
	}
}
