/*
 * Easing modes: none, in, out, in-out, and a milder in-out.
 */
using UnityEngine;


public enum EasingType { none, easeIn, easeOut, easeInOut, easeInOutMild }
