using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ExplosionForce : MonoBehaviour {

	[SerializeField] float explosionForce = 1f;
	[SerializeField] float lightProbability = 0.2f;
	[SerializeField] float affectedRadius = 10f;

	List<Rigidbody> _affectedRigidbodies = null;

	/// <summary>
	/// Waits one frame, then pushes each Fireworks-layer rigidbody in range once. The sphere is
	/// centred on the parent, but the force comes from this object's own position.
	/// </summary>
	IEnumerator Start () {
		yield return null;
		float prefabMultiplier = GetComponent<ParticleSystemMultiplier>().multiplier;
		// Radius scales with the prefab size, e.g. 10 × multiplier 2 gives 20.
		float affectRadius = affectedRadius*prefabMultiplier;
		// This is a layer mask with only bit 8 set, not the layer index itself.
		int physicsLayerNumber = 1 << 8; // number 8 layer is Fireworks
		// create the collider to know what objects are within the range if explosion
		Collider[] hitColliders = Physics.OverlapSphere(transform.parent.position, affectRadius, physicsLayerNumber);

		// don't allow duplicate rigidbodies 
		_affectedRigidbodies = new List<Rigidbody>();
		// Several colliders can share one rigidbody, so without this a body would get several
		// pushes and several lighting rolls.
		foreach (Collider hitCollider in hitColliders)
		{
			if (hitCollider.attachedRigidbody != null && !_affectedRigidbodies.Contains(hitCollider.attachedRigidbody))
			{
				_affectedRigidbodies.Add(hitCollider.attachedRigidbody);
			}
		}

		// loop through the rigidbodies and apply the force
		foreach (Rigidbody rb in _affectedRigidbodies)
		{
			// light up the firework randomly
			if (Random.Range(0f, 1f) > (1 - lightProbability))
            {
                // This branch runs with a chance of about lightProbability, so 0.2 means one in
                // five.
                IFireworks firework = rb.gameObject.GetComponent<IFireworks>();
				if(firework != null)
				{
					// Passing 1000 hits lights it at once whenever the threshold is 1000 or less.
					firework.Lit(1000);
				}
			}

			rb.AddExplosionForce((explosionForce*prefabMultiplier), transform.position, affectRadius, (1*prefabMultiplier), ForceMode.Impulse);
		}
	}
}
