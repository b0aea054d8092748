/*
 * Picks an ad backend for each ad format (banner, interstitial, rewarded video), initializes it,
 * and forwards load, show and event-subscription calls to it. Start selects the backends and then
 * listens for account sync and purchases. Each of those events reruns UpdatePrefs, which either
 * copies the show flags from the remote config or, for the full version, turns ads off and hides
 * the banner. Twenty seconds after Start, DelayedJob schedules repeating banner and interstitial
 * jobs at the configured intervals. BannerAd and InterstitialAd store their settings in player
 * prefs and read them again on every access.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Heyzap;

namespace EVRALIX{
    /// <summary>
    /// Scene-persistent singleton that all game code goes through for ads. Several entry points
    /// call SelectAdSDK lazily when the backend they need is still null.
    /// </summary>
    public class AdManager : Singleton<AdManager>
    {
        public enum AdSDK { Admob, Heyzap, Unity, Vungle }
        /// <summary>
        /// SelectAdSDK reads these per-format choices once per run, and isInterstitialReady reads
        /// the interstitial choice on every call.
        /// </summary>
        public AdSDK adSDK_Banner = AdSDK.Admob, adSDK_Interstitial = AdSDK.Admob, adSDK_Reward = AdSDK.Admob;
        /// <summary>
        /// The handler is forwarded to the reward backend rather than stored here. If a subscriber
        /// arrives before SelectAdSDK has assigned that backend, the add throws; the exception is
        /// caught and logged, and the handler is not attached.
        /// </summary>
        public event Action<RewardMode> RewardVideoComplete
        {
            add
            {
                try { iAdManagerRewardVideo.RewardVideoComplete += value; }
                catch (Exception e){ Debug.LogError("Failed to subscribe: RewardVideoComplete"+e.Message); }
            }
            remove
            {
                try { iAdManagerRewardVideo.RewardVideoComplete -= value; }
                catch { }
            }
        }
        /// <summary>
        /// Same forwarding as RewardVideoComplete, but any failure to attach or detach is swallowed
        /// without a log.
        /// </summary>
        public event Action<RewardMode> RewardVideoFailed
        {
            add
            {
                try { iAdManagerRewardVideo.RewardVideoFailed += value; }
                catch { }
            }
            remove
            {
                try { iAdManagerRewardVideo.RewardVideoFailed -= value; }
                catch { }
            }
        }
        /// <summary>
        /// Maps this spelling onto the backend's InterstitalStart event. Subscriptions made while
        /// the interstitial backend is null are silently dropped.
        /// </summary>
        public event Action InterstitialStart
        {
            add
            {
                try { iAdManagerInterstitial.InterstitalStart += value; }
                catch { } 
            }
            remove
            {
                try { iAdManagerInterstitial.InterstitalStart -= value; }
                catch { }
            }
        }

        public event Action InterstitialEnd
        {
            add
            {
                try { iAdManagerInterstitial.InterstitalEnd += value; }
                catch { }
            }
            remove
            {
                try { iAdManagerInterstitial.InterstitalEnd -= value; }
                catch { }
            }
        }
        public event Action InterstitialFailed
        {
            add
            {
                try
                {
                    iAdManagerInterstitial.InterstitalFailed += value;
                }
                catch { }
            }
            remove
            {
                try { iAdManagerInterstitial.InterstitalFailed -= value; }
                catch { } 
            }
        }
        /// <summary>
        /// Raised at the end of every SelectAdSDK run, including the lazy runs from the Load and
        /// Show methods, so it can fire more than once.
        /// </summary>
        public event Action OnInitialized;

        /// <summary>
        /// Two or three of these fields can hold the same singleton instance when the formats share
        /// a backend.
        /// </summary>
        IAdManager iAdManagerInterstitial, iAdManagerBanner, iAdManagerRewardVideo;

        /// <summary>
        /// LoadInterstitial, ShowInterstitial, LoadBanner and ShowBanner all check these flags.
        /// Only UpdatePrefs changes them after startup.
        /// </summary>
        public bool show_interstitial = true, show_banner = true;
        public int interstitial_interval = 10, banner_interval = 5;

        private void Awake()
        {
            // Keeps the manager alive across scene loads, so the timers and the event
            // subscriptions set up in Start survive them.
            DontDestroyOnLoad(gameObject);
        }

        private void Start()
        {
            // Backends are selected before the event subscriptions, so UpdatePrefs never runs
            // against null backends.
            SelectAdSDK();
            
            UserAccountManager.Instance.OnAccountSynced += OnAccountSynced;
            IAPManager.Instance.OnPurchaseSuccess += IAPPurchase;
            // The first ad is held back for 20 seconds after Start.
            Invoke("DelayedJob", 20f);
        }

        void DelayedJob()
        {
            // The null-conditional chain yields null when Config or any nested object is missing,
            // and null compared with true is false, so the job is skipped.
            if (DynamicData.Config?.Ad?.InterstitialAd?.enabled == true)
            {
                LoadInterstitial();
                // The configured interval is used both as the first delay and as the repeat
                // period. With an interval of 10, the first show comes 30 s after Start (20 + 10)
                // and then every 10 s.
                InvokeRepeating("InterstitalJob",
                    DynamicData.Config.Ad.InterstitialAd.interval,
                    DynamicData.Config.Ad.InterstitialAd.interval);
            }

            if (DynamicData.Config?.Ad?.BannerAd?.enabled == true)
            {
                LoadBanner();
                InvokeRepeating("BannerJob",
                    DynamicData.Config.Ad.BannerAd.interval,
                    DynamicData.Config.Ad.BannerAd.interval);
            }
        }

        /// <summary>
        /// Loads before showing, so each tick asks the backend for a fresh banner.
        /// </summary>
        void BannerJob()
        {
            LoadBanner();
            ShowBanner();
        }

        /// <summary>
        /// Shows the interstitial preloaded on the previous tick, or by DelayedJob, and then
        /// preloads the next one.
        /// </summary>
        void InterstitalJob()
        {
            ShowInterstitial();
            LoadInterstitial();
        }

        void OnAccountSynced()
        {
            StartCoroutine(UpdatePrefs());
        }

        /// <summary>
        /// The purchase argument is ignored. Any purchase just re-evaluates the ad settings.
        /// </summary>
        void IAPPurchase(string obj)
        {
            StartCoroutine(UpdatePrefs());
        }

        /// <summary>
        /// Only the Heyzap and Unity choices assign a backend; for any other value the field stays
        /// null and its Init call throws, so each format must be set to Heyzap or Unity.
        /// </summary>
        public void SelectAdSDK()
        {
            if(adSDK_Banner==AdSDK.Heyzap)
            {
                adSDK_Banner = AdSDK.Heyzap;
                iAdManagerBanner = Singleton<HeyzapAdManager>.Instance;
            }
            else if (adSDK_Banner == AdSDK.Unity) iAdManagerBanner = Singleton<UnityAdManager>.Instance;
            iAdManagerBanner.Init();

            if (adSDK_Interstitial == AdSDK.Heyzap)
            {
                adSDK_Interstitial = AdSDK.Heyzap;
                
                iAdManagerInterstitial = Singleton<HeyzapAdManager>.Instance;
            }
            else if (adSDK_Interstitial == AdSDK.Unity) iAdManagerInterstitial = Singleton<UnityAdManager>.Instance;

            iAdManagerInterstitial.Init();

            if (adSDK_Reward == AdSDK.Heyzap)
            {
                adSDK_Reward = AdSDK.Heyzap;
               
                iAdManagerRewardVideo = Singleton<HeyzapAdManager>.Instance;
            }
            else if (adSDK_Reward == AdSDK.Unity) iAdManagerRewardVideo = Singleton<UnityAdManager>.Instance;
            iAdManagerRewardVideo.Init();
            OnInitialized?.Invoke();
        }

        /// <summary>
        /// All the work happens in the coroutine's first step, before its single yield. Unlike
        /// DelayedJob, this reads the config without null checks.
        /// </summary>
        IEnumerator UpdatePrefs()
        {
            if (!DynamicData.FullVersion)
            {
                if (DynamicData.Config.Ad.BannerAd.enabled)
                {
                    LoadBanner();
                    ShowBanner();
                    // LoadBanner and ShowBanner check show_banner as it stood before this line. A
                    // banner appears here only if the flag was already true.
                    show_banner = true;
                }
                else
                {
                    show_banner = false;
                }

                if (DynamicData.Config.Ad.InterstitialAd.enabled)
                {
                    show_interstitial = true;
                }
                else
                {
                    show_interstitial = false;
                }

                // Only the fields are updated. The timers started in DelayedJob keep their
                // original period.
                this.interstitial_interval = DynamicData.Config.Ad.InterstitialAd.interval;
                this.banner_interval = DynamicData.Config.Ad.BannerAd.interval;
            }
            else
            {
                this.show_banner = false;
                this.show_interstitial = false;

                // Runs even though show_banner was just cleared, because HideBanner does not check
                // the flag.
                HideBanner();
            }
            yield return null;
        }

        #region Interstitial
        /// <summary>
        /// Returns true only when an ad was actually handed to the backend. When the ad is not
        /// ready, a load is started for the next attempt.
        /// </summary>
        public bool ShowInterstitial()
        {
            if (iAdManagerInterstitial != null && show_interstitial)
            {
                if (this.isInterstitialReady())
                {
                    iAdManagerInterstitial.ShowInterstitial();
                    AnalyticsManager.Custom("ad_reward_trigger", null, null);
                    return true;
                }
                else
                {
                    this.LoadInterstitial();
                    Debug.Log("Interstital not ready");
                }
            }
            else
            {
                Debug.Log("iAdManagerInterstitial is null");
            }
            return false;
        }

        public void LoadInterstitial()
        {
            // Reads the flag through the singleton instance, which is this object once the
            // singleton is set up.
            if (Singleton<AdManager>.Instance.show_interstitial)
            {
                if (iAdManagerInterstitial == null)
                {
                    this.SelectAdSDK();
                }
                iAdManagerInterstitial.LoadInterstitial();
            }
        }

        /// <summary>
        /// Unity Ads waits for its placement itself, so only Heyzap is asked.
        /// </summary>
        public bool isInterstitialReady()
        {
            // For Unity this returns true without checking load state. For every other choice,
            // Heyzap availability decides.
            return adSDK_Interstitial == AdSDK.Unity || HZInterstitialAd.IsAvailable();
        }

        #endregion

        #region Banner
        
        #region BannerAd
        public void LoadBanner()
        {
            if (Singleton<AdManager>.Instance.show_banner)
            {
                if (iAdManagerBanner == null)
                {
                    this.SelectAdSDK();
                }
                iAdManagerBanner.LoadBanner();
            }
        }

        public void ShowBanner()
        {
            if (Singleton<AdManager>.Instance.show_banner)
            {
                if (iAdManagerBanner == null)
                {
                    this.SelectAdSDK();
                }
                iAdManagerBanner.ShowBanner();
            }
        }

        /// <summary>
        /// Not gated by show_banner and has no lazy selection, so the banner backend must already
        /// be set.
        /// </summary>
        public void HideBanner()
        {
            iAdManagerBanner.HideBanner();
        }

        public void DestroyBanner()
        {
            iAdManagerBanner.DestroyBanner();
        }
        #endregion
        
        void RemoteSettings_Updated()
        {
        }
        #endregion

        #region Video
        /// <summary>
        /// Unlike ShowRewardVideo, neither video method selects a backend lazily.
        /// </summary>
        public void LoadVideo()
        {
        iAdManagerRewardVideo.LoadVideo();
        }

        public void ShowVideo()
        {
            iAdManagerRewardVideo.ShowVideo();
        }
        #endregion

        #region RewardVideo
        public void LoadRewardVideo(RewardMode Mode)
        {
            iAdManagerRewardVideo.LoadRewardVideo(Mode);
        }

        /// <summary>
        /// Selects a backend if none is set yet, then returns whatever the backend reports for this
        /// Mode.
        /// </summary>
        public bool ShowRewardVideo(RewardMode Mode)
        {
            if(iAdManagerRewardVideo==null)
            {
                this.SelectAdSDK();
            }
            return iAdManagerRewardVideo.ShowRewardVideo(Mode);
        }
        #endregion

        public void Test()
        {
        }
    }

    /// <summary>
    /// Each property reads or writes storage on every access. enabled defaults to true and interval
    /// to 10. enabled and interval use the obscured prefs store, while sdk uses plain PlayerPrefs
    /// with default 2.
    /// </summary>
    public class BannerAd
    {
        public bool enabled
        {
            get
            {
                return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("BannerAd_Enabled", true);
            }
            set
            {
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("BannerAd_Enabled", value);
            }
        }
        public int interval
        {
            get
            {
                return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("BannerAd_Interval", 10);
            }
            set
            {
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("BannerAd_Interval", value);
            }
        }
        public int sdk
        {
            get
            {
                return PlayerPrefs.GetInt("BannerAd_SDK", 2);
            }
            set
            {
                PlayerPrefs.SetInt("BannerAd_SDK", value);
            }
        }
    }

    /// <summary>
    /// Same storage pattern as BannerAd, under InterstitialAd_ keys, with the same defaults.
    /// </summary>
    public class InterstitialAd
    {
        public bool enabled
        {
            get
            {
                return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("InterstitialAd_Enabled", true);
            }
            set
            {
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("InterstitialAd_Enabled", value);
            }
        }
        public int interval
        {
            get
            {
                return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("InterstitialAd_Interval", 10);
            }
            set
            {
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("InterstitialAd_Interval", value);
            }
        }
        public int sdk
        {
            get
            {
                return PlayerPrefs.GetInt("InterstitialAd_SDK", 2);
            }
            set
            {
                PlayerPrefs.SetInt("InterstitialAd_SDK", value);
            }
        }
    }
}
