/*
 * Holds the behaviour shared by the firework types. Lit adds up reported hits until
 * numberOfCollisionToLight is reached. It then shows the flare, vibrates, and schedules
 * StartFirework after lightTime and StopFirework after lightTime plus particleActiveTime.
 * StartFirework lowers the pool capacity for this firework ID, asks the game manager to recount,
 * plays the configured clips, and spawns the particle prefab and destroyed model. StopFirework
 * stops and removes the particles and hands over to an ObjectDestroyer if present. OnEnable and
 * OnDisable reset the state so pooled instances can be lit again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Fireworks : MonoBehaviour, IFireworks
{
    [SerializeField] public FireworkConfig fireworksConfig;
    [SerializeField] public GameObject normalObject;

    GameObject _destoryedObject;
    public GameObject lightFlare;

    protected GameObject particleSystemObject;
    protected ParticleSystem fireworkParticleSystem;
    ParticleSystem[] _allParticleSystems;
    ObjectDestroyer _objectDestroyer;

    bool _isLit = false;
    public bool IsLit
    {get {return _isLit;}}

    int _numberOfCollisions = 0;

    protected Rigidbody currentRigidbody;
    bool _isKinematic = false;

    MeshRenderer _planeMeshRenderer;

    GameManager _gameManager;

    public void Awake()
    {
        _gameManager = GameManager.current;
        _objectDestroyer = GetComponent<ObjectDestroyer>();
        currentRigidbody = GetComponent<Rigidbody>();
    }

    public void OnEnable()
    {
        _isLit = false;
        _numberOfCollisions = 0;

        if(_objectDestroyer != null)
        {
            _objectDestroyer.enabled = false;
        }

        if(lightFlare != null)
        {
            lightFlare.SetActive(false);
        }

        // Remembers the kinematic setting at enable time so the falling check only turns physics
        // back on for bodies that were not kinematic to begin with.
        _isKinematic = currentRigidbody.isKinematic;
    }

    /// <summary>
    /// While the object is active, freezes the body whenever the plane renderer is hidden and
    /// restores physics once it shows again, checking every physics step.
    /// </summary>
    IEnumerator CheckForUnlitFallingObject()
    {
        while(gameObject.activeInHierarchy)
        {
            if (_planeMeshRenderer.enabled == false)
            {
                if(currentRigidbody.isKinematic != true)
                {
                    currentRigidbody.isKinematic = true;
                }
            }
            else if(_planeMeshRenderer.enabled == true && _isKinematic != true && currentRigidbody.isKinematic == true)
            {
                currentRigidbody.isKinematic = false;
            }
            
            yield return new WaitForFixedUpdate();
        }
        yield return null;
    }

    public void OnDisable()
    {
        // Cancels pending StartFirework/StopFirework calls, drops a running effect and puts the
        // intact model back.
        StopAllCoroutines();
        CancelInvoke();
        if(particleSystemObject != null)
        {
            Destroy(particleSystemObject);
        }
        DespawnDestroyedObject();
    }

    public bool Lit(int numberOfCollisions)
    {
        // An already lit firework ignores further hits and still reports success.
        if(_isLit)
        {
            return true;
        }

        // Example: with a threshold of 3, two calls of 1 return false and the third lights it;
        // ExplosionForce passes 1000 to light it at once.
        _numberOfCollisions += numberOfCollisions;
        if(_numberOfCollisions < fireworksConfig.numberOfCollisionToLight)
        {
            return false;
        }

        _isLit = true;
        _numberOfCollisions = 0;

        if(lightFlare != null && lightFlare.activeSelf == false)
        {
            lightFlare.SetActive(true);
        }

        Handheld.Vibrate();

        Invoke("StartFirework", fireworksConfig.lightTime);

        Invoke("StopFirework", fireworksConfig.lightTime+fireworksConfig.particleActiveTime);

        return true;
    }

    public virtual void StartFirework()
    {
        ObjectPooler.current.DecreasePoolCapacity(fireworksConfig.fireworkID);
        if(_gameManager != null)
        {
            _gameManager.RecheckFireworksQuantity();
        }

        foreach (AudioClip clip in fireworksConfig.particleAudio)
        {
            AudioSource.PlayClipAtPoint(clip, gameObject.transform.position);
        }

        if(lightFlare != null)
        {
            lightFlare.SetActive(false);
        }

        // The null check means a repeated start reuses the existing particles instead of spawning
        // a second set and a second destroyed model.
        if(particleSystemObject == null && fireworksConfig.particleSystem != null)
        {
            particleSystemObject = Instantiate(fireworksConfig.particleSystem, gameObject.transform);
            fireworkParticleSystem = particleSystemObject.GetComponentInChildren<ParticleSystem>();
            _allParticleSystems = particleSystemObject.GetComponentsInChildren<ParticleSystem>();

            SpawnDestroyedObject();
        }
    }

    public virtual void StopFirework()
    {
        if(_allParticleSystems != null)
        {
            foreach (ParticleSystem particleSystem in _allParticleSystems)
            {
                particleSystem.Stop();
            }
        }
        
        if(particleSystemObject != null)
        {
            Destroy(particleSystemObject);
        }

        if(_objectDestroyer != null)
        {
            _objectDestroyer.enabled = true;
            _objectDestroyer.StartDestruction();
        }
    }

    void SpawnDestroyedObject()
    {
        if(fireworksConfig.modelDestroyedPrefab != null && normalObject != null)
        {
            // The destroyed model is parented here and placed where the intact model was; the
            // intact model stays hidden until DespawnDestroyedObject shows it again.
            _destoryedObject = Instantiate(fireworksConfig.modelDestroyedPrefab, gameObject.transform);
            _destoryedObject.transform.position = normalObject.transform.position;
            normalObject.SetActive(false);
        }
    }

    void DespawnDestroyedObject()
    {
        if(_destoryedObject != null && normalObject != null)
        {
            Destroy(_destoryedObject);
            normalObject.SetActive(true);
        }
    }
}
