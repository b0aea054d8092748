/*
 * Unity Ads implementation of IAdManager: Init starts the SDK with the Android game ID,
 * interstitials wait until their placement is ready, and rewarded videos report through the reward
 * events with the mode chosen at show time.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;

[Serializable]
public class UnityAdManager : Singleton<UnityAdManager>, IAdManager
{
	private BannerAdPosition adPosition;
	public object AdFinished { get; private set; }

	private string appID = "";
	private string iosAppID = "ios_app_id";
	private string androidAppID = "YOUR_UNITY_ADS_GAME_ID";
	private string inaterstitialPlacementID = "video";
	private string bannerPlacementID = "banner";

	[SerializeField]
	public BannerAdPosition AdPosition
	{
		get { return adPosition; }
		set { adPosition = value; }
	}

	// Interstital ad events
	public event Action InterstitalStart;
	public event Action InterstitalEnd;
	public event Action InterstitalFailed;

	// Reward Video events
	public event Action<RewardMode> RewardVideoComplete;
	public event Action<RewardMode> RewardVideoFailed;

	private void Awake()
	{
	}

	// Use this for initialization
	private void Start()
	{

	}

	public void DestroyBanner()
	{
		
	}

	public void HideBanner()
	{
		
	}

	RewardMode rewardMode;

	public void Init()
	{
        appID = androidAppID;

        // The second argument of Advertisement.Initialize turns on test mode.
        Advertisement.Initialize(appID, true);	
		
	}

	public void LoadBanner()
	{
	}

	public void ShowBanner()
	{
        LoadBanner();
	}

	public void LoadInterstitial()
	{
	}

	public void ShowInterstitial()
	{
        StartCoroutine(WaitForAd());
	}

	/// <summary>
	/// Polls once per frame with no time limit, so the ad shows as soon as the placement is ready;
	/// calling ShowInterstitial twice starts two waiting loops.
	/// </summary>
	IEnumerator WaitForAd()
	{
		while (!Advertisement.IsReady(inaterstitialPlacementID))
		{
			yield return null;
		}
		Advertisement.Show(inaterstitialPlacementID);
		yield return null;
	}

	public void LoadRewardVideo(RewardMode mode)
	{
    }

	public bool ShowRewardVideo(RewardMode Mode)
	{
		// The mode is stored even when no ad is ready; AdCallbackhandler passes the most recently
		// stored mode to the events.
		rewardMode = Mode;
		if (Advertisement.IsReady("rewardedVideo"))
        {
			// pass options to control callback behavior
			ShowOptions options = new ShowOptions
			{
				resultCallback = AdCallbackhandler
            };

            Advertisement.Show("rewardedVideo", options);
			return true;
		}
        Debug.Log("Ad not ready");
		return false;
	}		

	public void LoadVideo()
	{
	}

	public void ShowVideo()
	{
	}

	public void SetBannerPosition(BannerAdPosition position)
	{
    }

	// Implement a function for acting on the results of a show() operation.
	private void AdCallbackhandler(ShowResult result)
	{
		// Finished counts as complete; Skipped and Failed both raise RewardVideoFailed, so
		// skipping earns no reward.
		switch(result)
		{
			case ShowResult.Finished:
				Debug.Log("Ad Finished. Rewarding player...");
				RewardVideoComplete?.Invoke(rewardMode);
				break;
			case ShowResult.Skipped:
				Debug.Log("Ad skipped.");
				RewardVideoFailed?.Invoke(rewardMode);
				break;
			case ShowResult.Failed:
				Debug.Log("ShowResult.Failed");
				RewardVideoFailed?.Invoke(rewardMode);
				break;
		}
	}
}
