using UnityEngine;
using System;
using Heyzap;

[Serializable]
public class HeyzapAdManager : Singleton<HeyzapAdManager>, IAdManager
{
	private BannerAdPosition adPosition;
	
	[SerializeField]
	public BannerAdPosition AdPosition
	{
		get { return adPosition; }
		set { adPosition = value; }
	}		

	private HZBannerShowOptions showOptions;

	// Interstital ad events
	public event Action InterstitalStart;
	public event Action InterstitalEnd;
	public event Action InterstitalFailed;

	// Reward Video events
	public event Action<RewardMode> RewardVideoComplete;
	public event Action<RewardMode> RewardVideoFailed;
			
	public void HideBanner()
	{
		HZBannerAd.Hide();
	}		

	public void Init()
	{
		HZIncentivizedAd.Fetch();
	}

	RewardMode rewardMode;

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);

#if UNITY_ANDROID

        HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", 0);

        showOptions = new HZBannerShowOptions();
        showOptions.Position = HZBannerShowOptions.POSITION_BOTTOM;

        // Register for Rewarded Video callbacks.
        HZIncentivizedAd.AdDisplayListener adDelegateIncent = delegate (string adState, string adTag)
        {
            if (adState.Equals("incentivized_result_complete"))
            {
                Debug.Log(">>>>> incentivized_result_complete");
                RewardVideoComplete?.Invoke(rewardMode);
            }
            if (adState.Equals("incentivized_result_incomplete"))
            {
                Debug.Log(">>>>> incentivized_result_incomplete");
                RewardVideoFailed?.Invoke(rewardMode);
                AnalyticsManager.Custom("rewardvideo_failed");
            }

            HZIncentivizedAd.Fetch();
        };


        // Register for Interstitial Ad Callbacks
        HZInterstitialAd.AdDisplayListener adListenerInterstitial = (string adState, string adTag) =>
        {
            
            if(adState.Equals("show"))
            {
                AnalyticsManager.Custom("interstitial_shown");
                InterstitalStart?.Invoke();
            }

            if (adState.Equals("hide"))
            {
                InterstitalEnd?.Invoke();
            } 

            if (adState.Equals("click"))
            {
                AnalyticsManager.Custom("interstitial_click");
            }
            if (adState.Equals("failed"))
            {
                AnalyticsManager.Custom("interstitial_failed");
                InterstitalFailed?.Invoke();                    
            }
        };


        HZIncentivizedAd.SetDisplayListener(adDelegateIncent);
        HZInterstitialAd.SetDisplayListener(adListenerInterstitial); 

        // Register for Banner Ad callbacks.
        HZBannerAd.AdDisplayListener allAdsDelegate = (string adState, string adTag) => {
            if (adState != null && adState.Equals("click"))
            {
                // Called when banner is clicked.
                AnalyticsManager.Custom("bannerad_click");
            }

        };
        HZBannerAd.SetDisplayListener(allAdsDelegate);

#endif
    }

    // Use this for initialization
    void Start()
	{
		HZIncentivizedAd.Fetch();		
	}



	public void DestroyBanner()
	{
		HZBannerAd.Destroy();
	}

	public void LoadBanner()
	{
	}

	public void ShowBanner()
	{
		HZBannerAd.ShowWithOptions(showOptions);
	}

	public void LoadInterstitial()
	{
		HZInterstitialAd.Fetch();
	}

	public void ShowInterstitial()
	{
		if (HZInterstitialAd.IsAvailable())
			HZInterstitialAd.Show();

		HZInterstitialAd.Fetch();
	}

	public void LoadRewardVideo()
	{
		HZIncentivizedAd.Fetch();
	}

	public void ShowRewardVideo()
	{		
		if (HZIncentivizedAd.IsAvailable())
			HZIncentivizedAd.Show();
	}

	public void LoadVideo()
	{
		HZVideoAd.Fetch();
	}

	public void ShowVideo()
	{
		if (HZVideoAd.IsAvailable())
			HZVideoAd.Show();
	}

	public void SetBannerPosition(BannerAdPosition position)
	{			
		switch(position)
		{
			case BannerAdPosition.Top:
				showOptions.Position = HZBannerShowOptions.POSITION_TOP;			
				break;
			case BannerAdPosition.Bottom:
				showOptions.Position = HZBannerShowOptions.POSITION_BOTTOM;			
				break;
			default:
			break;
		}
	}

	public void LoadRewardVideo(RewardMode rewardMode)
	{
		HZIncentivizedAd.Fetch();
	}

	public bool ShowRewardVideo(RewardMode mode)
	{
		if (HZIncentivizedAd.IsAvailable())
		{
			this.rewardMode = mode;
			HZIncentivizedAd.Show();
			return true;
		}
		else 
		{
			HZIncentivizedAd.Fetch();
			return false;
		}
	}
}
