using UnityEngine;

/// <summary>
/// The size of an effect prefab relative to its original; ExplosionForce scales its radius and
/// force by it.
/// </summary>
public class ParticleSystemMultiplier : MonoBehaviour
{
    public float multiplier = 1f;
}
