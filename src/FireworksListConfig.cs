/*
 * Asset holding the list of firework configs plus the prefabs shown for locked entries in
 * inventory and shop.
 */
using System.Collections.Generic;

using UnityEngine;

[CreateAssetMenu(fileName = "FireworksListConfig", menuName = "FireworksAR/FireworksListConfig", order = 0)]
public class FireworksListConfig : ScriptableObject
{
    public List<FireworkConfig> fireworksList;
    public GameObject lockedInventoryUIPrefab;
    public GameObject lockedShopUIPrefab;
}
