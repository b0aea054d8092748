/*
 * Lock overlay whose button asks the rewards manager to unlock one firework by ID; Shopping sets
 * that ID and manager after creating the overlay, and a click does nothing while either is unset.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIShopLock : MonoBehaviour
{
    public string fireworkID = "";

    public RewardsManager rewardsManager;

    private Button unlockButton;

    private void Awake()
    {
        unlockButton = GetComponentInChildren<Button>();

        if (unlockButton != null)
        {
            unlockButton.onClick.AddListener(OnUnlockClicked);
        }
    }

    void OnUnlockClicked()
    {
        if (rewardsManager != null && fireworkID != "")
        {
            rewardsManager.UnlockItem(fireworkID);
        }
    }
}
