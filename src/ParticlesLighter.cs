/*
 * When particles hit anything not tagged Plane, passes each child particle system's collision
 * count to the IFireworks on the hit object or its parents.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticlesLighter : MonoBehaviour
{
    private ParticleSystem[] _particleSystems;
    private List<ParticleCollisionEvent> _collsionEvents;

    void Start()
    {
        _particleSystems = GetComponentsInChildren<ParticleSystem>();
        _collsionEvents = new List<ParticleCollisionEvent>();
    }

    void OnParticleCollision(GameObject other)
    {
        if (other.tag == "Plane")
        {
            return;
        }
        foreach (var particleSystem in _particleSystems)
        {
            // Reuses one list for the events; the loop stops at the first system whose Lit returns
            // true.
            int numberOfCollisions = particleSystem.GetCollisionEvents(other, _collsionEvents);
            IFireworks firework = other.gameObject.GetComponentInParent<IFireworks>();
            if (firework != null && firework.Lit(numberOfCollisions))
            {
                break;
            }
        }
    }

}
