/*
 * Asset describing one firework: its prefabs, audio, timings, shop numbers, and player values
 * stored in ObscuredPrefs. Stored keys are built from fireworkID, so configs sharing an ID share
 * lock state, quantity and burst count.
 */
using CodeStage.AntiCheat.ObscuredTypes;

using UnityEngine;

[CreateAssetMenu(fileName = "FireworkConfig", menuName = "FireworksAR/FireworkConfig", order = 0)]
public class FireworkConfig : ScriptableObject
{
    public string fireworkName;
    public string fireworkID;
    public string BundleID;
    [HideInInspector]
    public string ItemInstanceId;
    public int maxQuantity;
    public int initialQuantity;
    public int buyingQuantityMultiples;
    public int buyingCost;


    public GameObject particleSystem;
    public AudioClip[] particleAudio;

    public GameObject modelPrefab;
    public GameObject modelDestroyedPrefab;

    public GameObject uiInventoryPrefab;
    public GameObject uiShopPrefab;

    public float lightTime;
    public float particleActiveTime;
    public float destroyDelayTime;
    public int numberOfCollisionToLight;
    public bool isLocked;
    public ObscuredBool IsLocked
    {
        get{
            // Reads the stored flag with the serialized field as fallback and copies the result
            // into the field, so the field holds the last value read or written.
            isLocked = ObscuredPrefs.GetBool(fireworkID + "_Unlocked", isLocked);
            return isLocked;
        }
        set{
            isLocked = value;
            ObscuredPrefs.SetBool(fireworkID + "_Unlocked", isLocked);
        }

    }
    
    public ObscuredInt Quantity {
        get{
            // Until a quantity is saved, the asset's initialQuantity is returned.
            return ObscuredPrefs.GetInt(fireworkID + "_Quantity", initialQuantity);
        }
        set{
            ObscuredPrefs.SetInt(fireworkID + "_Quantity", value);
        }
    }

    public ObscuredInt TotalBurstQuantity {
        get{
            return ObscuredPrefs.GetInt(fireworkID + "_BurstQuantity", 0);
        }
        set{
            ObscuredPrefs.SetInt(fireworkID + "_BurstQuantity", value);
        }
    }
}
