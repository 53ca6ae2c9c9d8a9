/*
 * Kinds of GUI element a style can apply to, from images to labels.
 */
using UnityEngine;

public enum StyleType
{
	image,
	button,
	toggle,
	textField,
	textArea,
	box,
	label,
	identifier
}
