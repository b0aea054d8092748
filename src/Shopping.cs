/*
 * Runs the shop screen: on start it creates one UI entry per configured firework, puts a lock
 * overlay on locked ones and shows the coin balance. It shows the reward-video offer when the
 * synced config enables it, checking again on each enable and on each config sync. While enabled
 * it hides a set of other objects and restores their earlier state on disable. Spending and
 * granting coins write to the player config and refresh the balance text, and granting an item
 * unlocks it in the game manager and raises OnItemUnlocked.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class Shopping : MonoBehaviour
{
    public delegate void GrantItemEvent(string fireworkID);
    public event GrantItemEvent OnItemUnlocked;

    [SerializeField]
    private List<GameObject> _objectsToDisable;
    /// <summary>
    /// Parallel to _objectsToDisable by index: holds whether each object was active when the shop
    /// opened, with false for null entries.
    /// </summary>
    private List<bool> _objectsState = new List<bool>();

    [SerializeField]
    private GameObject _contentParent;
    [SerializeField]
    private FireworksListConfig _fireworksList;
    [SerializeField]
    private PlayerConfig _playerConfig;
    [SerializeField]
    private TMP_Text _playerCoinsText;
    [SerializeField]
    private GameObject _rewardVideoGameobject;
    [SerializeField]
    private TMP_Text _rewardMessageText;
    private GameManager _gameManager;

    private RewardsManager _rewardsManager;

    void Start()
    {
        _gameManager = GameManager.current;
        _rewardsManager = FindObjectOfType<RewardsManager>();
        _playerCoinsText.text = _playerConfig.Coins.ToString();

        for (var i = 0; i < _fireworksList.fireworksList.Count; i++)
        {
            FireworkConfig fireworkConfig = _fireworksList.fireworksList[i];
            GameObject fireworkObject = Instantiate(fireworkConfig.uiShopPrefab, _contentParent.transform);
            if (fireworkConfig.isLocked)
            {
                // The overlay receives the firework ID and rewards manager so its button can
                // request that item's unlock.
                UIShopLock shopLock = Instantiate(_fireworksList.lockedShopUIPrefab, fireworkObject.transform).GetComponent<UIShopLock>();
                shopLock.fireworkID = fireworkConfig.fireworkID;
                shopLock.rewardsManager = _rewardsManager;
            }
        }

        Singleton<UserAccountManager>.Instance.OnConfigSynced += OnConfigSynced;
        // Called once directly so the offer also reflects a config that synced before this
        // subscription existed.
        OnConfigSynced();
    }

    void OnConfigSynced()
    {
        // The null-conditional checks make a missing config or ad section count as disabled; this
        // method only ever turns the offer on, never off.
        if (DynamicData.Config?.Ad?.RewardVideo.enabled == true)
        {
            _rewardVideoGameobject.SetActive(true);
            _rewardMessageText.text = string.Format("+{0} Free Coins", DynamicData.Config?.Ad?.RewardVideo.grant_amount);
        }
    }

    private void OnEnable()
    {
        _objectsState.Clear();
        foreach (var t in _objectsToDisable)
        {
            _objectsState.Add(t != null && t.activeSelf);
            if (t != null && t.activeSelf)
            {
                t.SetActive(false);
            }
        }

        OnConfigSynced();
    }

    private void OnDestroy()
    {
        // Found, not made: on quit the account manager may already be gone.
        UserAccountManager userAccountManager = FindObjectOfType<UserAccountManager>();
        if (userAccountManager != null)
        {
            userAccountManager.OnConfigSynced -= OnConfigSynced;
        }
    }

    private void OnDisable()
    {
        for (var i = 0; i < _objectsToDisable.Count; i++)
        {
            if (_objectsToDisable[i] != null)
            {
                // Restores each object to its recorded state, relying on OnEnable having filled
                // _objectsState from the same list.
                _objectsToDisable[i].SetActive(_objectsState[i]);
            }
        }
    }

    public bool DecreasePlayerCoinsBy(int amount)
    {
        int decreasedCoins = _playerConfig.Coins;
        // The balance is checked after subtraction: with 50 coins, spending 60 gives -10 and
        // returns false with nothing changed, while spending 50 leaves 0 and succeeds.
        decreasedCoins -= amount;

        if (decreasedCoins < 0)
        {
            return false;
        }
        else
        {
            _playerConfig.Coins = decreasedCoins;
            _playerCoinsText.text = decreasedCoins.ToString();
            return true;
        }
    }

    public void GrantCoins(int amount)
    {
        _playerConfig.Coins = _playerConfig.Coins + amount;
        _playerCoinsText.text = _playerConfig.Coins.ToString();
    }

    public void GrantItem(string fireworkID)
    {
        _gameManager.SetFireworkLockStatus(fireworkID, false);
        OnItemUnlocked?.Invoke(fireworkID);
    }
}
