/// <summary>
/// Kinds of button: default, back, forward, selection or custom.
/// </summary>
public enum ButtonType
{
	DEFAULT,
	BACK,
	FORWARD,
	SELECTION,
	CUSTOM
}
