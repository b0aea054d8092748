/*
 * Keeps one pool of firework objects per configured firework id. Each pool counts how many objects
 * may still be handed out, beginning at the config's Quantity. getPooledObject reuses an inactive
 * pooled object or creates a new one while that count is above zero, and uses up one unit either
 * way. Start builds the pools and then asks GameManager to recheck quantities. The methods that
 * change capacity also change the shared config's Quantity.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ObjectPooler : MonoBehaviour
{
    [Serializable]
    private class PoolObject
    {
        public FireworkConfig fireworkConfig;
        /// <summary>
        /// Runtime-only counters, rebuilt in Start and not saved with the inspector data.
        /// </summary>
        [NonSerialized]
        public int poolCapacity;
        [NonSerialized]
        public int currentActiveQuantity;         // Current count
        [NonSerialized]
        public List<GameObject> pooledObjects;      // pooled objects
    }

    [SerializeField]
    List<PoolObject> _poolObjects;
    const string tutroialLampID = "999";
    public static ObjectPooler current;

    private GameManager _gameManager;

    private void Awake()
    {
        // Sets the static reference before any Start runs, so other objects can reach the pooler
        // in their own Start.
        current = this;
        _gameManager = GameManager.current;
    }

    void Start()
    {
        //For each obj that needed to pool will initialize here.
        foreach (var item in _poolObjects)
        {
            item.pooledObjects = new List<GameObject>();
            item.poolCapacity = item.fireworkConfig.Quantity;
            item.currentActiveQuantity = item.poolCapacity;
        }
        if (_gameManager != null)
        {
            _gameManager.RecheckFireworksQuantity();
        }
    }

    public Dictionary<string, int> GetCurrentPoolCapacity()
    {
        Dictionary<string, int> pool = new Dictionary<string, int>();
        foreach (var item in _poolObjects)
        {
            // Add throws on a repeated fireworkID, so ids must be unique across _poolObjects.
            pool.Add(item.fireworkConfig.fireworkID, item.poolCapacity);
        }

        return pool;
    }

    public Dictionary<string, int> GetCurrentActiveFireworksQuantity()
    {
        Dictionary<string, int> pool = new Dictionary<string, int>();
        foreach (var item in _poolObjects)
        {
            pool.Add(item.fireworkConfig.fireworkID, item.currentActiveQuantity);
        }

        return pool;
    }

    public GameObject getPooledObject(string fireworkID)
    {
        // The id must exist in _poolObjects; Find returns null otherwise and the next line throws.
        PoolObject objPooled = _poolObjects.Find(x => x.fireworkConfig.fireworkID == fireworkID);

        if (objPooled.currentActiveQuantity > 0 && objPooled.pooledObjects.Count > 0)
        {
            for (int i = 0; i < objPooled.pooledObjects.Count; i++)
            {
                // An object counts as free when it is inactive in the hierarchy.
                if (!objPooled.pooledObjects[i].activeInHierarchy)
                {
                    // Reusing an object still spends one unit; with Quantity 3, a fourth request
                    // returns null unless UpdatePoolCapacity adds more.
                    objPooled.currentActiveQuantity--;
                    return objPooled.pooledObjects[i];
                }
            }
        }
        if (objPooled.currentActiveQuantity > 0)
        {
            var newGameObj = Instantiate(objPooled.fireworkConfig.modelPrefab, Vector3.zero, Quaternion.identity);
            // Returned inactive, like a reused object, so the caller activates it.
            newGameObj.SetActive(false);
            objPooled.pooledObjects.Add(newGameObj);
            objPooled.currentActiveQuantity--;
            return newGameObj;
        }

        return null;
    }

    public void RemoveFromPooledObjects(string fireworkID, GameObject obj)
    {
        PoolObject objPooled = _poolObjects.Find(x => x.fireworkConfig.fireworkID == fireworkID);
        // Removes and destroys the object without giving back the unit spent on it.
        objPooled.pooledObjects.Remove(obj);
        Destroy(obj);
    }

    public void DecreasePoolCapacity(string fireworkID)
    {
        PoolObject objPooled = _poolObjects.Find(x => x.fireworkConfig.fireworkID == fireworkID);
        // Lowers owned capacity and the config's Quantity, and counts one more burst; the
        // available count was already spent when the object was handed out.
        objPooled.poolCapacity = objPooled.poolCapacity - 1;
        objPooled.fireworkConfig.Quantity--;
        objPooled.fireworkConfig.TotalBurstQuantity += 1;
    }
    
    public void UpdatePoolCapacity(string fireworkID, int count)
    {
        PoolObject objPooled = _poolObjects.Find(x => x.fireworkConfig.fireworkID == fireworkID);
        // Adds count to capacity, available count and the config's Quantity together; a negative
        // count lowers all three.
        objPooled.poolCapacity = objPooled.poolCapacity + count;
        objPooled.currentActiveQuantity = objPooled.currentActiveQuantity + count;
        objPooled.fireworkConfig.Quantity += count;
    }
}
