// Stands in for the Standard Assets colour correction image effect; the game only switches it on and off, and
// nothing is rendered here.
using UnityEngine;

public class ColorCorrectionEffect : MonoBehaviour
{
}
