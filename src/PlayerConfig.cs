/*
 * Player coin values: CurrentCoins lives only in memory and is capped at 100000, while Coins is
 * stored under the "Coins" key and reads 0 until first saved.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[CreateAssetMenu(fileName = "PlayerConfig", menuName = "FireworksAR/PlayerConfig", order = 0)]
public class PlayerConfig : ScriptableObject
{
    public int initialCoins;

    int _currentCoins;
    public int CurrentCoins
    {
        get
        {
            return _currentCoins;
        }
        set
        {
            if(value > 100000)
            {
                value = 100000;
            }
            _currentCoins = value;
        }
    }
    public ObscuredInt Coins {
        get{
            return ObscuredPrefs.GetInt("Coins", 0);
        }
        set{
            ObscuredPrefs.SetInt("Coins", value);
        }
    }
}
