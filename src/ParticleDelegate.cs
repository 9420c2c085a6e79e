// Marks a particle system whose hits a tray item is told of (SunbanHangmok.OnParticleHit).
using UnityEngine;

public class ParticleDelegate : MonoBehaviour
{
}
