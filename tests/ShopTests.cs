/*
 * Covers the shop panel and the ads around it. That includes opening and closing the panel and
 * what it hides, and buying packs with coins, including the cap at 50, locked items and too few
 * coins. It also covers reward videos for free coins and unlocks, Heyzap interstitial and banner
 * timing, ad settings taken on account sync and Unity Ads reward results. Each grant or spend is
 * checked against the player asset, the on-screen label, the server balance and the cloud script
 * calls.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EVRALIX;
using Firebase.Analytics;
using Heyzap;
using PlayFab;
using TMPro;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;
using Xunit;

public class ShopTests : Fresh
{
    static string Label(string name) { return Find(name).GetComponent<TMP_Text>().text; }
    static string Toast() { return Find("Notification Text").GetComponent<Text>().text; }
    static int Events(string name) { return FirebaseAnalytics.Events.Count(e => e.Name == name); }
    static string Entry(string name) { return name + " Shop Entry(Clone)"; }
    static string Held(string name) { return Find(Entry(name)).transform.Find("Held").GetComponent<TMP_Text>().text; }
    static int Coins { get { return Assets.Player.Coins; } }

    [Fact]
    public void ShopOpensWithItsEntriesAndClosesBackToPlay()
    {
        ToMainScene();
        // Adding Mode Text to the shop's disable list means closing the shop must show it again.
        Get<List<GameObject>>(Find("Shop Panel").GetComponent<Shopping>(), "_objectsToDisable").Add(Find("Mode Text"));
        Find("Shop Button").GetComponent<Button>().onClick.Invoke();
        Assert.Equal(new Vector4(24, 24, 24, 24), Find("Shop Header").GetComponent<ProceduralImage>().radius);
        Run("wait 0.1");
        Assert.True(Find("Shop Panel").activeSelf);
        Assert.Equal(1, Events("in_shop_mode"));
        Assert.False(Find("Record Holder").activeSelf);
        Assert.False(Find("Mode Panel").activeSelf);
        Assert.False(Find("Side Panel").activeSelf);
        Assert.Equal(Coins.ToString(), Label("Coins Text"));
        Assert.True(Find("Reward Banner").activeSelf);
        Assert.Equal("+100 Free Coins", Label("Reward Text"));
        var list = Assets.Fireworks.fireworksList;
        // At least one firework must be locked, and each entry has a lock child exactly when its
        // item is locked.
        Assert.Contains(list, c => c.isLocked);
        foreach (var c in list)
            Assert.Equal(c.isLocked, Find(Entry(c.fireworkName)).transform.Find("Shop Lock(Clone)") != null);

        Run("click Close Shop Button");
        Assert.False(Find("Shop Panel").activeSelf);
        Assert.True(Find("Record Holder").activeSelf);
        Assert.True(Find("Mode Panel").activeSelf);
        Assert.True(Find("Side Panel").activeSelf);
        Assert.True(Find("Mode Text").activeSelf);
        Assert.Equal("Play Mode", Find("Mode Text").GetComponent<Text>().text);

        // With recording disabled in the config, closing the shop no longer restores the record
        // holder. Reopening the shop adds no entries, leaving one per firework.
        DynamicData.Config.Features.recording_enabled = false;
        Run("click Shop Button", "click Close Shop Button");
        Assert.False(Find("Record Holder").activeSelf);
        Assert.Equal(list.Count, Find("Shop Content").transform.childCount);

        // After a scene load, a later sign-in reaches no destroyed shop.
        SceneManager.LoadSceneAsync(2);
        Run("wait 0.1");
        PlayFabAuthService.Instance.Authenticate();
        Run("wait 0.2");
        Assert.DoesNotContain("Exception", Log);
    }

    [Fact]
    public void BuyingAPackSpendsCoinsAndFillsTheSlot()
    {
        ToMainScene();
        var candle = Assets.Config("candle");
        int coins = Coins, held = GameManager.current.GetCurrentFireworkQunatity("candle"), server = PlayFabTitle.Current.VirtualCurrency["CO"];
        Run("click Shop Button", "tap " + Entry("Candle"));
        // One tap costs the candle's buying cost and adds 5 to the entry, the config quantity and
        // the game manager's pool; the slot shows the same count after closing.
        Assert.Equal(coins - candle.buyingCost, Coins);
        Assert.Equal(Coins.ToString(), Label("Coins Text"));
        Assert.Equal((held + 5).ToString(), Held("Candle"));
        Assert.Equal(held + 5, (int)candle.Quantity);
        Assert.Equal(held + 5, GameManager.current.GetCurrentFireworkQunatity("candle"));
        Run("click Close Shop Button");
        Assert.Equal((held + 5).ToString(), Find("Candle Slot").transform.Find("Count").GetComponent<TMP_Text>().text);
        // The server balance is compared only after a wait, since it is updated later than the
        // local one.
        Run("wait 0.5");
        Assert.Equal(server - candle.buyingCost, PlayFabTitle.Current.VirtualCurrency["CO"]);
    }

    [Fact]
    public void BuyingClampsAtTheMaximumAndRefusesWithoutCoinsOrWhenLocked()
    {
        ToMainScene();
        Run("click Shop Button");
        var entry = Find(Entry("Chakra")).GetComponent<UIShop>();
        int coins = Coins, pool = GameManager.current.GetCurrentFireworkQunatity("chakra");
        // With 48 held, a tap stops at 50 and the pool gains only the 2 that fit.
        Put(entry, "_currentQuantity", 48);
        Run("tap " + Entry("Chakra"));
        Assert.Equal("50", Held("Chakra"));
        Assert.Equal(50, (int)Assets.Config("chakra").Quantity);
        Assert.Equal(pool + 2, GameManager.current.GetCurrentFireworkQunatity("chakra"));
        coins = Coins;

        var banner = Find(Entry("Chakra")).transform.Find("Max Limit Banner").gameObject;
        // At the cap a tap spends nothing and shows the max limit banner for about a second.
        Run("tap " + Entry("Chakra"));
        Assert.True(banner.activeSelf);
        Assert.Equal(coins, Coins);
        Run("wait 1.1");
        Assert.False(banner.activeSelf);

        // A locked item is refused with a toast. With only 10 coins the candle is refused too, and
        // its held count stays 5.
        Run("tap " + Entry("Set Rocket"));
        Assert.Equal("Unlock the item!", Toast());
        Assert.Equal(coins, Coins);

        Assets.Player.Coins = 10;
        Run("tap " + Entry("Candle"));
        Assert.Equal("You dont have enough coins to buy this item. Watch Video to get more coins", Toast());
        Assert.Equal(10, Coins);
        Assert.Equal("5", Held("Candle"));
    }

    [Fact]
    public void FreeCoinsVideoGrantsCoins()
    {
        ToMainScene();
        int coins = Coins;
        // The video grants 100 coins, logs one event and calls UpdateCoins with the key _COUNT
        // rather than the coins key used by the purchase path.
        Run("click Shop Button", "click Free Coins Button", "wait 0.5");
        Assert.Equal(coins + 100, Coins);
        Assert.Equal(Coins.ToString(), Label("Coins Text"));
        Assert.Equal("You have received 100 coins", Toast());
        Assert.Equal(1, Events("grant_free_coins"));
        Assert.Equal(100, (int)PlayFabTitle.Current.CloudScriptCalls.Single(c => c.FunctionName == "UpdateCoins").FunctionParameter["_COUNT"]);
    }

    [Fact]
    public void FreeCoinsNotReadyOrDisabledSaySo()
    {
        ToMainScene();
        const string notReady = "Reward video not ready. Please try again after some time";
        // The second quick click finds the video not ready. After the wait, disabling reward
        // videos gives the same toast with no show and no grant; the toast is blanked first so a
        // new message is seen.
        Run("click Shop Button", "click Free Coins Button", "click Free Coins Button");
        Assert.Equal(notReady, Toast());
        Run("wait 0.5");
        int coins = Coins, shows = Shows();
        DynamicData.Config.Ad.RewardVideo.enabled = false;
        Find("Notification Text").GetComponent<Text>().text = "";
        Run("click Free Coins Button", "wait 0.5");
        Assert.Equal(notReady, Toast());
        Assert.Equal(coins, Coins);
        Assert.Equal(shows, Shows());
    }

    int Shows() { return Log.Split('\n').Count(l => l.StartsWith("[Heyzap] showing incentivized")); }

    [Fact]
    public void UnlockButtonUnlocksTheItemAfterTheVideo()
    {
        ToMainScene();
        // After the video the lock is gone from both the shop entry and the inventory slot, false
        // is saved under set_rocket_Unlocked, and a tap then buys 10.
        Run("click Shop Button", "click Unlock Button", "wait 0.5");
        Assert.Null(Find(Entry("Set Rocket")).transform.Find("Shop Lock(Clone)"));
        Assert.Null(Find("Set Rocket Slot").transform.Find("Lock"));
        Assert.False(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("set_rocket_Unlocked", true));
        Assert.Equal("You have unlocked new Item!", Toast());
        Assert.Equal("set_rocket", FirebaseAnalytics.Events.Single(e => e.Name == "unlock_item").Parameters[0].Value);
        Run("tap " + Entry("Set Rocket"));
        Assert.Equal("10", Held("Set Rocket"));
    }

    [Fact]
    public void HeyzapAdsStartAndShowOnTheirIntervals()
    {
        ToMainScene();
        Assert.True(HZIncentivizedAd.IsAvailable());
        // Nothing shows by 19 seconds. By 30 seconds the first interstitial and banner have shown,
        // and by 40 the second of each.
        Run("wait 19");
        Assert.Equal(0, Events("interstitial_shown"));
        Assert.False(HZBannerAd.Shown);
        Run("wait 11");
        Assert.Equal(1, Events("interstitial_shown"));
        Assert.True(HZBannerAd.Shown);
        Run("wait 10");
        Assert.Equal(2, Events("interstitial_shown"));
        Assert.Equal(2, Log.Split('\n').Count(l => l.StartsWith("[Heyzap] banner shown")));
    }

    [Fact]
    public void AccountSyncTakesAdSettingsAndFullVersionGetsNoAds()
    {
        ToMainScene();
        var ads = Object.FindObjectOfType<AdManager>();
        var ad = DynamicData.Config.Ad;
        ad.InterstitialAd.interval = 7;
        ad.BannerAd.interval = 3;
        // Sync invokes the private sync method by name and waits. The ad manager then takes the
        // config's intervals, and disabling both ad types clears both show flags.
        Sync();
        Assert.True(HZBannerAd.Shown);
        Assert.Equal(7, ads.interstitial_interval);
        Assert.Equal(3, ads.banner_interval);
        ad.InterstitialAd.enabled = ad.BannerAd.enabled = false;
        Sync();
        Assert.False(ads.show_banner || ads.show_interstitial);

        ad.InterstitialAd.enabled = ad.BannerAd.enabled = true;
        // In the full version a sync hides the banner and 30 seconds pass with no interstitial.
        DynamicData.FullVersion = true;
        Sync();
        Assert.False(HZBannerAd.Shown);
        Run("wait 30");
        Assert.Equal(0, Events("interstitial_shown"));
        Assert.False(HZBannerAd.Shown);
    }

    void Sync() { UserAccountManager.Instance.Invoke("SyncUserAccount", 0); Run("wait 0.2"); }

    [Fact]
    public void UnityAdsPlayRewardVideosAndMapTheirResults()
    {
        ToMainScene();
        var ads = Object.FindObjectOfType<AdManager>();
        ads.adSDK_Banner = ads.adSDK_Interstitial = ads.adSDK_Reward = AdManager.AdSDK.Unity;
        ads.SelectAdSDK();
        Run("wait 30");
        Assert.Contains("[Unity Ads] showing video", Log);
        Assert.DoesNotContain("Interstital not ready", Log);
        int coins = Coins;
        Run("click Shop Button", "click Free Coins Button", "wait 0.5");
        Assert.Contains("[Unity Ads] showing rewardedVideo", Log);
        Assert.Equal(coins + 100, Coins);

        string got = "";
        ads.RewardVideoComplete += m => got += "complete " + m + ";";
        ads.RewardVideoFailed += m => got += "failed " + m + ";";
        var unity = Object.FindObjectOfType<UnityAdManager>();
        Assert.True(unity.ShowRewardVideo(RewardMode.ItemUnlock));
        // The private callback is invoked with each result. Finished raises RewardVideoComplete,
        // while Skipped and Failed both raise RewardVideoFailed, each carrying the mode given to
        // ShowRewardVideo.
        var handler = typeof(UnityAdManager).GetMethod("AdCallbackhandler", BindingFlags.NonPublic | BindingFlags.Instance);
        foreach (var r in new[] { ShowResult.Finished, ShowResult.Skipped, ShowResult.Failed }) handler.Invoke(unity, new object[] { r });
        Assert.Equal("complete ItemUnlock;failed ItemUnlock;failed ItemUnlock;", got);
    }
}
