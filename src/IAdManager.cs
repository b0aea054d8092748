/*
 * Declares what an ad backend must provide: load, show, hide and destroy calls for a banner, load
 * and show calls for interstitials, plain video and reward video, and events for interstitial
 * start, end and failure. Reward-video completion and failure events carry the RewardMode that was
 * requested, and ShowRewardVideo returns a bool to the caller.
 */
using System;

public enum RewardMode
{
    Coins,
    ItemUnlock
}

public enum BannerAdPosition
{
    Top,
    Bottom
}

/// <summary>
/// An ad backend; AdManager routes each ad format to one.
/// </summary>
public interface IAdManager
{
    event Action InterstitalStart;
    event Action InterstitalEnd;
    event Action InterstitalFailed;
    event Action<RewardMode> RewardVideoComplete;
    event Action<RewardMode> RewardVideoFailed;

    void Init();
    void LoadBanner();
    void ShowBanner();
    void HideBanner();
    void DestroyBanner();
    void LoadInterstitial();
    void ShowInterstitial();
    void LoadVideo();
    void ShowVideo();
    void LoadRewardVideo(RewardMode mode);
    bool ShowRewardVideo(RewardMode mode);
}
