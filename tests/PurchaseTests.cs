/*
 * Checks the coin purchase flow from the shop. It covers the offer text shown on load, and a
 * declined purchase that grants nothing and makes no UpdateCoins cloud call. It also covers a paid
 * purchase that adds 500 coins and updates the server, the purchase counters and the ad interval.
 * Finally, an unrecognised product is still completed, and restore is refused on Android.
 */
using System.Linq;
using EVRALIX;
using Firebase.Analytics;
using PlayFab;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class PurchaseTests : Fresh
{
    static string Label(string name) { return Find(name).GetComponent<TMP_Text>().text; }
    static int Coins { get { return Assets.Player.Coins; } }

    [Fact]
    public void OfferShowsAndAnUnpaidBuyGrantsNothing()
    {
        ToMainScene();
        Assert.True(Find("IAP Coins").activeSelf);
        Assert.Equal("Get 500 coins for only $0.99", Label("IAP Message"));
        Assert.Equal("Best offer", Label("IAP Offer Message"));
        int coins = Coins;
        // Without PayNextPurchase the store declines the purchase, yet the buy_coins event is
        // logged as soon as the button is pressed.
        Run("click Shop Button", "click Buy Coins Button", "wait 0.5");
        Assert.Contains(FirebaseAnalytics.Events, e => e.Name == "buy_coins");
        Assert.Contains("OnPurchaseFailed: FAIL. Product: 'coins', PurchaseFailureReason: PaymentDeclined", Log);
        Assert.Equal(coins, Coins);
        Assert.Equal(coins.ToString(), Label("Coins Text"));
        Assert.DoesNotContain(PlayFabTitle.Current.CloudScriptCalls, c => c.FunctionName == "UpdateCoins");
    }

    [Fact]
    public void PaidBuyIsValidatedAndGrantsTheOffer()
    {
        ToMainScene();
        var ads = Object.FindObjectOfType<AdManager>();
        // The interval is set first so the later assertion shows that the purchase makes the ad
        // manager take the config's interstitial interval.
        DynamicData.Config.Ad.InterstitialAd.interval = 7;
        int coins = Coins;
        UnityPurchasing.PayNextPurchase();
        Run("click Shop Button", "click Buy Coins Button", "wait 0.5");
        Assert.Contains("IAP Validation successful!", Log);
        Assert.Equal(coins + 500, Coins);
        Assert.Equal(Coins.ToString(), Label("Coins Text"));
        Assert.Equal("You have received 500 coins", Find("Notification Text").GetComponent<Text>().text);
        Assert.Equal(500, (int)PlayFabTitle.Current.CloudScriptCalls.Single(c => c.FunctionName == "UpdateCoins").FunctionParameter["coins"]);
        Assert.Equal(1, CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("TotalPurchaseCount"));
        Assert.Equal(1, PlayFabTitle.Current.Statistics["purchase_count"]);
        Assert.Equal(7, ads.interstitial_interval);
        Assert.Contains("[IAP] confirmed pending purchase coins", Log);
    }

    [Fact]
    public void UnknownProductCompletesAndRestoreIsNotSupportedOnAndroid()
    {
        ToMainScene();
        var iap = Object.FindObjectOfType<IAPManager>();
        var gems = new Product(new ProductDefinition("gems", ProductType.Consumable));
        // An unknown product still returns Complete, so the store treats it as finished; the
        // failure shows only in the log.
        Assert.Equal(PurchaseProcessingResult.Complete, iap.ProcessPurchase(new PurchaseEventArgs(gems)));
        Assert.Contains("ProcessPurchase: FAIL. Unrecognized product: 'gems'", Log);
        Run("click Shop Button", "click Restore Button");
        Assert.Contains("RestorePurchases FAIL. Not supported on this platform. Current = Android", Log);
    }
}
