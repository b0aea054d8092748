/*
 * Handles one shop entry for a firework: it shows the held quantity, pack size and pack cost and
 * sells a pack on tap. Awake takes its references and subscribes to the parent Shopping
 * component's unlock event, so a Shopping component must sit on this object or above it. Start
 * reads pack size and cost from the firework config and hides the max-limit banner, and each
 * enable refreshes the held quantity from the game manager. A purchase charges coins through
 * Shopping, adds up to the maximum, reports the added amount to the game manager and records the
 * purchase with the account manager.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIShop : MonoBehaviour, IPointerUpHandler
{
    private const string SHOP_LOCK_UI_TAG = "ShopLockUI";

    [SerializeField]
    private FireworkConfig _fireworkConfig;
    [SerializeField]
    private TMP_Text _currentQuantityField;
    [SerializeField]
    private TMP_Text _shopQuantityField;
    [SerializeField]
    private TMP_Text _shopCostField;
    private int _currentQuantity = 100;
    private int _shopQuantity = 999;
    private int _shopCost = 9999;
    private GameManager _gameManager;
    [SerializeField]
    private GameObject _maxLimitBanner;
    private Shopping _shopping;
    private UserAccountManager _userAccountManager;
    private GameObject _shopLockUIObject = null;

    private void Awake()
    {
        _gameManager = GameManager.current;
        // Searches this object and its parents; with no Shopping found, the subscription below
        // throws a NullReferenceException.
        _shopping = gameObject.GetComponentInParent<Shopping>();
        _userAccountManager = Singleton<UserAccountManager>.Instance;

        _shopping.OnItemUnlocked += OnItemUnlocked;
    }

    // Start is called before the first frame update
    private void Start()
    {
        // Keeps the last direct child tagged ShopLockUI; a lock overlay that Shopping adds under
        // this entry is found here only if it carries that tag.
        foreach (Transform trans in transform)
        {
            if (trans.tag == SHOP_LOCK_UI_TAG)
            {
                _shopLockUIObject = trans.gameObject;
            }
        }

        _shopQuantity = _fireworkConfig.buyingQuantityMultiples;
        _shopCost = _fireworkConfig.buyingCost;

        _shopQuantityField.text = _shopQuantity.ToString();
        _shopCostField.text = _shopCost.ToString();
        _maxLimitBanner.SetActive(false);
    }

    void OnEnable()
    {
        _currentQuantity = _gameManager.GetCurrentFireworkQunatity(_fireworkConfig.fireworkID);
        _currentQuantityField.text = _currentQuantity.ToString();
    }

    private void OnItemUnlocked(string fireworkID)
    {
        if (_shopLockUIObject != null && fireworkID == _fireworkConfig.fireworkID)
        {
            // Removing the overlay and clearing the field makes a repeated unlock event for the
            // same ID do nothing.
            _fireworkConfig.IsLocked = false;
            Destroy(_shopLockUIObject);
            _shopLockUIObject = null;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!eventData.dragging)
        {
            if (_fireworkConfig.isLocked)
            {
                NotificationManager.Instance.ShowToast("Unlock the item!");
                return;
            }
            else if (_currentQuantity >= _fireworkConfig.maxQuantity)
            {
                _maxLimitBanner.SetActive(true);

                // The delay passed is the number of clip infos on animator layer 0, read as
                // seconds; one playing clip gives a one-second delay.
                Invoke("DisableMaxLimitBanner", _maxLimitBanner.GetComponent<Animator>().GetCurrentAnimatorClipInfo(0).Length);

                return;
            }
            else if (_shopping.DecreasePlayerCoinsBy(_shopCost) && !_fireworkConfig.isLocked)
            {
                // Clamps the held quantity at the maximum. Example: 95 held, pack 10, max 100
                // gives 100. The full pack is still charged, and only the 5 that fit are passed to
                // UpdateCurrentFireworkQuantity.
                int heldBefore = _currentQuantity;
                if (_currentQuantity + _shopQuantity > _fireworkConfig.maxQuantity)
                {
                    // Adds exactly the room left, which leaves the held quantity equal to
                    // maxQuantity.
                    _currentQuantity += (_fireworkConfig.maxQuantity - _currentQuantity);
                }
                else
                {
                    _currentQuantity += _shopQuantity;
                }

                _currentQuantityField.text = _currentQuantity.ToString();
                _gameManager.UpdateCurrentFireworkQuantity(_fireworkConfig.fireworkID, _currentQuantity - heldBefore);
                // The config's Quantity is set to the new total, separately from the game
                // manager's delta update above.
                _fireworkConfig.Quantity = _currentQuantity;

                // Skipped when no account manager instance exists, and no success or error handler
                // is passed.
                _userAccountManager?.BuyItem(_fireworkConfig, null, null);
            }
            else
            {
                // Reached when coins are short; DecreasePlayerCoinsBy leaves the balance unchanged
                // in that case.
                NotificationManager.Instance.ShowToast("You dont have enough coins to buy this item. Watch Video to get more coins");
            }
        }
    }

    private void DisableMaxLimitBanner()
    {
        // Checked so the scheduled call does nothing if the banner is already hidden.
        if (_maxLimitBanner.activeInHierarchy)
        {
            _maxLimitBanner.SetActive(false);
        }
    }
}
