/*
 * Sets off a garland of crackers one after another. Awake walks the whole child hierarchy
 * recursively, records each child's Rigidbody (null where there is none), and sorts children by
 * tag into particle objects and cracker objects. While the garland is enabled, the rigidbodies are
 * held kinematic without gravity; they are released to fall when the firework starts. Lighting
 * then activates each particle object in turn at 0.1 s intervals, plays the crack sound at its
 * parent and destroys the next cracker.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CrackerGarland : Fireworks
{
    [SerializeField] AudioClip _firecrackerSound;

    List<Transform> _allChildObjects;
    List<GameObject> _allParticleObjects;
    List<GameObject> _allCrackerObjects;
    List<Rigidbody> _allRigidbodies;

    int _nextCrackerIndex = 0;
    
    new void Awake()
    {
        base.Awake();

        _allChildObjects = new List<Transform>();
        _allParticleObjects = new List<GameObject>();
        _allCrackerObjects = new List<GameObject>();
        _allRigidbodies = new List<Rigidbody>();

        // GetAllChildren adds to the existing field lists and returns the same list, so the
        // rigidbody list must already exist before this call.
        _allChildObjects = GetAllChildren(transform);

        foreach (Transform child in _allChildObjects)
        {
            if(child.tag == "Cracker Garland Particle")
            {
                _allParticleObjects.Add(child.gameObject);
            }

            if(child.tag == "Cracker")
            {
                _allCrackerObjects.Add(child.gameObject);
            }
        }
    }

    new void OnEnable()
    {
        base.OnEnable();

        foreach (Rigidbody _rigidbody in _allRigidbodies)
        {
            if(_rigidbody != null)
            {
                _rigidbody.useGravity = false;
                _rigidbody.isKinematic = true;
            }
        }
    }

    public override void StartFirework()
    {
        base.StartFirework();

        foreach (Rigidbody _rigidbody in _allRigidbodies)
        {
            if(_rigidbody != null)
            {
                _rigidbody.useGravity = true;
                _rigidbody.isKinematic = false;
            }
        }

        StartCoroutine(Light());
    }

    IEnumerator Light()
    {
        foreach (GameObject particleObject in _allParticleObjects)
        {
            particleObject.SetActive(true);
            yield return new WaitForSeconds(.1f);

            AudioSource.PlayClipAtPoint(_firecrackerSound, particleObject.transform.parent.transform.position);
            DestroyCracker();
        }
    }

    void DestroyCracker()
    {
        // Returns once every cracker has been handed to Destroy, so extra particle objects do not
        // index past the cracker list.
        if(_nextCrackerIndex == _allCrackerObjects.Count)
        {
            return;
        }
        Destroy(_allCrackerObjects[_nextCrackerIndex++], .1f);
    }

    List<Transform> GetAllChildren(Transform transf)
    {
        foreach (Transform child in transf)
        {
            _allChildObjects.Add(child);
            _allRigidbodies.Add(child.GetComponent<Rigidbody>());
            GetAllChildren(child);
        }

        return _allChildObjects;
    }
}
