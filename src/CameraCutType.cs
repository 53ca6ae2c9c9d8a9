/// <summary>
/// Camera cut styles: a crossfade between views or an instant hard cut.
/// </summary>
public enum CameraCutType 
{
	crossfade,
	hardcut
}
