using System.Collections.Generic;

namespace EVRALIX
{
    /// <summary>
    /// Remote config, filled from the title data "Config" JSON.
    /// </summary>
    public class Config
    {
        public Ad Ad;
        public Features Features;
        public List<IAPOffer> IAP;
    }

    public class Ad
    {
        public BannerAd BannerAd;
        public InterstitialAd InterstitialAd;
        public RewardVideo RewardVideo;
    }

    /// <summary>
    /// Stored like BannerAd: unset values read as enabled and 100 coins per video.
    /// </summary>
    public class RewardVideo
    {
        public bool enabled
        {
            get
            {
                return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("RewardVideo_Enabled", true);
            }
            set
            {
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("RewardVideo_Enabled", value);
            }
        }
        public int grant_amount
        {
            get
            {
                return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("RewardVideo_GrantAmount", 100);
            }
            set
            {
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("RewardVideo_GrantAmount", value);
            }
        }
    }

    /// <summary>
    /// sync_delay is the seconds between account syncs.
    /// </summary>
    public class Features
    {
        public bool recording_enabled;
        public float sync_delay = 60f;
    }

    /// <summary>
    /// An in-app purchase offer; message is formatted with the reward and the product's price.
    /// </summary>
    public class IAPOffer
    {
        public bool enabled;
        public string message;
        public int reward;
        public string offer_message;
    }
}
