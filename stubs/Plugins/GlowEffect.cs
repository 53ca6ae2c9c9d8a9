// Stands in for the Standard Assets glow image effect; the game only switches it on and off, and
// nothing is rendered here.
using UnityEngine;

public class GlowEffect : MonoBehaviour
{
}
