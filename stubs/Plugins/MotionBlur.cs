// Stands in for the Standard Assets motion blur image effect; the game only switches it on and off, and
// nothing is rendered here.
using UnityEngine;

public class MotionBlur : MonoBehaviour
{
}
