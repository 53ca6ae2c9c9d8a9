/// <summary>
/// Ways a view can respond to resolution, from scaling to keeping pixel size.
/// </summary>
public enum AspectType
{
	scaleWithResolution,
	keepPixelSize,
	scaleHeight,
	scaleWidth,
	scaleHeightOnly,
	scaleWidthOnly,
	scaleSmart,
}
