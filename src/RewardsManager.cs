/*
 * Runs rewarded-video flows that either grant coins or unlock one item. Start waits for the ad
 * manager to initialize, which then preloads a coins video and finds a Shopping instance if none
 * was assigned. GetRewarded and UnlockItem check the remote config flag, try to show a video, and
 * subscribe RewardVideoComplete only if showing started. That handler unsubscribes itself,
 * preloads the next video, and grants coins with a cloud-script sync, or grants the item stored in
 * unlockFireworkID, which carries the choice across the asynchronous video.
 */
using EVRALIX;
using PlayFab.ClientModels;
using UnityEngine;

public class RewardsManager : MonoBehaviour
{
    AdManager _adManager;
    public PlayerConfig PlayerConfig;

    public Shopping _shopping;

    /// <summary>
    /// Set by UnlockItem before the video is shown and read only when a completion arrives in
    /// ItemUnlock mode; a later UnlockItem call overwrites it.
    /// </summary>
    string unlockFireworkID;


    private void Start()
    {
        _adManager = Singleton<AdManager>.Instance;
        _adManager.OnInitialized += OnInitialized;
    }

    private void OnInitialized()
    {
        // Preloads a coins video as soon as ads are ready, so one is loaded before the first
        // request.
        _adManager.LoadRewardVideo(RewardMode.Coins);
        if (_shopping == null)
        {
            _shopping = FindObjectOfType<Shopping>();
        }
    }

    void RewardVideoComplete(RewardMode rewardMode)
    {
        // Unsubscribing first means each shown video grants at most once; GetRewarded and
        // UnlockItem resubscribe for every show.
        _adManager.RewardVideoComplete -= RewardVideoComplete;
        Debug.Log("RewardVideoComplete : " + rewardMode);
        // The next preload is always in Coins mode, even after an item unlock.
        _adManager.LoadRewardVideo(RewardMode.Coins);
        if (rewardMode == RewardMode.Coins)
        {
            int _grant_amount = DynamicData.Config.Ad.RewardVideo.grant_amount;
            AnalyticsManager.Custom("grant_free_coins", new System.Collections.Generic.Dictionary<string, object>
            {
                { "grant_amount",_grant_amount },
            });
            Singleton<NotificationManager>.Instance.ShowToast(string.Format("You have received {0} coins", _grant_amount));

            // Sends the grant amount with PlayerConfig.Coins read before GrantCoins runs, so the
            // server gets the pre-reward total. The local grant below does not wait for this
            // reply.
            PlayFab.PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
            {
                FunctionName = "UpdateCoins",
                FunctionParameter = new
                {
                    _COUNT = _grant_amount,
                    _COINS_SYNCED = PlayerConfig.Coins
                },
                GeneratePlayStreamEvent = true,
            }, (result) =>{Debug.Log("Synced Coins");}, (error) => { Debug.Log(error.ErrorMessage); });
            // If no Shopping instance was found, the coins reach only the cloud script and nothing
            // is granted locally.
            _shopping?.GrantCoins(_grant_amount);
            return;
        }
        if (rewardMode == RewardMode.ItemUnlock)
        {
            AnalyticsManager.Custom("unlock_item", new System.Collections.Generic.Dictionary<string, object>
            {
                { "item_id",unlockFireworkID },
            });

            Singleton<NotificationManager>.Instance.ShowToast(string.Format("You have unlocked new Item!"));
            _shopping?.GrantItem(unlockFireworkID);
        }

    }


    public void GetRewarded()
    {
        AnalyticsManager.Custom("click_free_coins");
        // Comparing to true makes a missing Config, Ad or RewardVideo count as disabled instead of
        // throwing.
        if (DynamicData.Config?.Ad?.RewardVideo?.enabled == true)
        {
            // Removing any earlier subscription keeps the handler from being attached twice when
            // the button is pressed repeatedly.
            _adManager.RewardVideoComplete -= RewardVideoComplete;
            Debug.Log("get Rewarded Coins");
            if (_adManager.ShowRewardVideo(RewardMode.Coins))
            {
                _adManager.RewardVideoComplete += RewardVideoComplete;
            }
            else
            {
                AnalyticsManager.Custom("click_free_coins_failed");
                Singleton<NotificationManager>.Instance.ShowToast(GlobalStrings.NOTIFICATION_REWARDVIDEO_FAILED);
                // A failed show still requests a fresh coins video, so a later press can succeed.
                _adManager.LoadRewardVideo(RewardMode.Coins);
            }
        }
        else
        {
            AnalyticsManager.Custom("click_free_coins_disabled");
            Debug.Log("get Rewarded Failed");
            Singleton<NotificationManager>.Instance.ShowToast(GlobalStrings.NOTIFICATION_REWARDVIDEO_FAILED);
        }
    }


    public void UnlockItem(string fireworkID)
    {
        AnalyticsManager.Custom("click_unlock_item");
        if (DynamicData.Config?.Ad?.RewardVideo?.enabled == true)
        {
            _adManager.RewardVideoComplete -= RewardVideoComplete;
            // Stored before showing, so the completion handler knows which item to grant.
            unlockFireworkID = fireworkID;
            Debug.Log("get Rewarded Item");
            if (_adManager.ShowRewardVideo(RewardMode.ItemUnlock))
            {
                _adManager.RewardVideoComplete += RewardVideoComplete;
            }
            else
            {
                Singleton<NotificationManager>.Instance.ShowToast(GlobalStrings.NOTIFICATION_REWARDVIDEO_FAILED);
                _adManager.LoadRewardVideo(RewardMode.Coins);
            }
        }
        else
        {
            Debug.Log("UnlockItem Failed");
            AnalyticsManager.Custom("click_unlock_item_failed");
            Singleton<NotificationManager>.Instance.ShowToast(GlobalStrings.NOTIFICATION_REWARDVIDEO_FAILED);
        }
    }
}
