/*
 * Tests the account flow against a simulated PlayFab title reached through T: sign-in and config
 * sync, coin and inventory reconciliation, batching of statistics and grants, pause and quit, a
 * refused login, display names and a prefs reset. Each test sets up title state on T, advances
 * play with Run commands such as "wait 0.2", and then checks the CloudScript calls, statistics and
 * game state that the title recorded. Calls picks out the recorded parameters of one CloudScript
 * function in call order, J turns them into compact JSON for exact string checks, and C looks up a
 * firework config by id.
 */
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Firebase.Analytics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

public class AccountTests : Fresh
{
    static PlayFabTitle T { get { return PlayFabTitle.Current; } }
    /// <summary>
    /// The parameters come back in the order the calls were recorded, so tests can take [0], [1],
    /// Single or Last from them.
    /// </summary>
    static List<JToken> Calls(string name) { return T.CloudScriptCalls.Where(c => c.FunctionName == name).Select(c => c.FunctionParameter).ToList(); }
    /// <summary>
    /// Formatting.None leaves out all whitespace, so the expected strings must match character for
    /// character, including the order of properties.
    /// </summary>
    static string J(JToken t) { return t.ToString(Formatting.None); }
    static FireworkConfig C(string id) { return Assets.Config(id); }

    [Fact]
    public void SignsInTakesTheConfigAndSyncs()
    {
        int configs = 0;
        // The handler is added before the first wait so that it counts the config sync raised
        // during sign-in.
        UserAccountManager.Instance.OnConfigSynced += () => configs++;
        Run("wait 0.2");
        Assert.Equal(1, DynamicData.SessionCount);
        Assert.Contains("AndroidDeviceID:" + SystemInfo.deviceUniqueIdentifier, T.LinkedLogins);
        Assert.Equal(1, configs);
        Assert.Single(DynamicData.Config.IAP);
        // The first sync reports session 1 with a sync count of 0.
        Assert.Equal("{\"_SESSION_COUNT\":1,\"_SYNC_COUNT\":0}", J(Calls("SyncUserAccount").Single()));
        Assert.Equal(1000, (int)Assets.Player.Coins);
        Assert.False(C("lantern").IsLocked);
        Assert.Equal(6, T.Statistics.Count);
        ToMainScene();
        Assert.True(Find("Record Holder").activeSelf);
        Run("click Shop Button");
        Assert.Equal("+100 Free Coins", Find("Reward Text").GetComponent<TMP_Text>().text);
    }

    [Fact]
    public void CoinsComeFromTheServerFirstThenRewardsAndDifferencesGoBack()
    {
        // Shortening sync_delay from 60 to 5 lets each "wait 5" below reach another
        // SyncUserAccount call; the test expects three in all.
        T.TitleData["Config"] = T.TitleData["Config"].Replace("\"sync_delay\":60", "\"sync_delay\":5");
        var p = Assets.Player;
        p.Coins = 300;
        Run("wait 0.2");
        // The local 300 is replaced by the server's 1000, and no UpdateCoins call is made for
        // that.
        Assert.Equal(1000, (int)p.Coins);
        Assert.True(ObscuredPrefs.GetBool("coins_local_sync"));
        Assert.Empty(Calls("UpdateCoins"));
        p.Coins = 1100;
        T.VirtualCurrency["RD"] = 30;
        Run("wait 5");
        // Worked: the local 1100 plus the 30 from RD gives 1130, and the difference sent is 1130 −
        // 1000 = 130 along with _REWARD_COUNT 30.
        Assert.Equal(1130, (int)p.Coins);
        Assert.Equal("{\"_DIF\":130,\"_REWARD_COUNT\":30}", J(Calls("UpdateCoins").Single()));
        T.VirtualCurrency["CO"] = 1130;
        T.VirtualCurrency["RD"] = 0;
        Run("wait 5");
        Assert.Equal(3, Calls("SyncUserAccount").Count);
        Assert.Equal(1130, (int)p.Coins);
        // Once the server's CO equals 1130 and RD is 0, the next sync sends no further UpdateCoins
        // call.
        Assert.Single(Calls("UpdateCoins"));
    }

    [Fact]
    public void InventorySyncUnlocksGrantsAndSendsDifferences()
    {
        T.Inventory.Add(new ItemInstance { ItemId = "lantern", ItemInstanceId = "L1", DisplayName = "Lantern", RemainingUses = 7 });
        T.UserReadOnlyData["owened_items"] = "{\"items\":[\"set_rocket\"]}";
        T.Catalog.Find(c => c.ItemId == "rocket_bundle").ItemClass = "Item";
        T.Catalog[0].CustomData = "{\"maxQuantity\":40,\"buyingQuantityMultiples\":4}";
        C("flowerpot").Quantity = 0;
        C("candle").TotalBurstQuantity = 3;
        int synced = 0;
        UserAccountManager.Instance.OnAccountSynced += () => synced++;
        Run("wait 0.2");
        Assert.Equal(1, synced);
        var candle = C("candle");
        // maxQuantity and buyingQuantityMultiples match the custom data set on Catalog[0] above;
        // the cost is checked as 50.
        Assert.Equal((40, 4, 50), (candle.maxQuantity, candle.buyingQuantityMultiples, candle.buyingCost));
        Assert.Equal(100, C("rocket").buyingCost);
        Assert.False(C("lantern").IsLocked);
        Assert.Equal(7, (int)C("lantern").Quantity);
        Assert.False(C("set_rocket").IsLocked);
        Assert.Equal("{\"chakra\":5,\"cracker_garland\":5,\"set_rocket\":5,\"sparkling_cracker\":5}", J(Calls("GrantItems").Single()));
        var updates = Calls("UpdateItems");
        Assert.Equal(2, updates.Count);
        // The first UpdateItems call carries a change of −5 for a single instance.
        Assert.Equal("{\"5E1C0A7D2B9F4C31\":-5}", J(updates[0]));
        // The instances after the first two in the inventory are the granted ones, and each of
        // them is expected with 4.
        var granted = T.Inventory.Skip(2).ToDictionary(i => i.ItemInstanceId, i => 4);
        Assert.Equal(JsonConvert.SerializeObject(granted), J(updates[1]));
        var stats = T.StatisticCalls.Single().Select(s => s.StatisticName + s.Value);
        // A single statistics call sends every value; candle reports the 3 set as its
        // TotalBurstQuantity above.
        Assert.Equal("candle3 chakra0 cracker_garland0 lantern0 sparkling_cracker0", string.Join(" ", stats));
    }

    [Fact]
    public void StatisticsAndGrantsGoInBatchesOfNine()
    {
        // Four more fireworks, each with a bundle priced at 10 CO, push the counts beyond nine.
        for (int i = 0; i < 4; i++)
        {
            var c = ScriptableObject.CreateInstance<FireworkConfig>();
            c.fireworkID = "x" + i;
            c.BundleID = c.fireworkID + "_bundle";
            c.initialQuantity = 5;
            Assets.Fireworks.fireworksList.Add(c);
            T.Catalog.Add(new CatalogItem { ItemId = c.BundleID, ItemClass = "ItemBundle", CustomData = "{}", VirtualCurrencyPrices = new Dictionary<string, uint> { ["CO"] = 10 } });
        }
        Run("wait 0.2");
        // Worked: 10 statistics are sent as a batch of 9 and then a batch of 1.
        Assert.Equal(new[] { 9, 1 }, T.StatisticCalls.Select(s => s.Count));
        Assert.Equal(10, T.Statistics.Count);
        Assert.Equal(new[] { 9, 1 }, Calls("GrantItems").Select(p => p.Count()));
        // The first UpdateItems call is skipped; the batches that follow cover every inventory
        // instance after the first.
        var updates = Calls("UpdateItems").Skip(1).ToList();
        Assert.Equal(new[] { 9, 1 }, updates.Select(p => p.Count()));
        var sent = updates.SelectMany(p => ((JObject)p).Properties()).ToDictionary(x => x.Name, x => (int)x.Value);
        Assert.Equal(T.Inventory.Skip(1).ToDictionary(i => i.ItemInstanceId, i => 4), sent);
    }

    [Fact]
    public void PauseSyncsAgainAndQuitSendsAppQuit()
    {
        Run("wait 0.2");
        Engine.Broadcast("OnApplicationPause", false);
        // After OnApplicationPause(false) is broadcast, the "pause" command brings a second sync
        // whose _SYNC_COUNT is 1.
        Run("wait 0.1", "pause", "wait 0.1");
        Assert.Equal("{\"_SESSION_COUNT\":1,\"_SYNC_COUNT\":1}", J(Calls("SyncUserAccount").Last()));
        Assert.Equal(2, Calls("SyncUserAccount").Count);
        Run("quit");
        Assert.Contains(AnalyticsEvent.Events, e => e.Name == "app_quit");
        Assert.Contains(FirebaseAnalytics.Events, e => e.Name == "app_quit");
    }

    [Fact]
    public void RefusedLoginIsReported()
    {
        // With the login refused, the test checks for the logged error, the absence of any
        // CloudScript call and recording being left off.
        T.RefuseLogin = true;
        Run("wait 0.2");
        Assert.Contains("\n/Client/LoginWithAndroidDeviceID: NotAuthorized (401 Unauthorized): The title refused the login", Log);
        Assert.Empty(T.CloudScriptCalls);
        Assert.False(DynamicData.Config.Features.recording_enabled);
    }

    [Fact]
    public void DisplayNameIsSavedOrItsFailureRaised()
    {
        var auth = PlayFabAuthService.Instance;
        UpdateUserTitleDisplayNameResult ok = null;
        PlayFabError failed = null;
        PlayFabAuthService.OnUserNameSuccess += r => ok = r;
        PlayFabAuthService.OnUserNameFailedEvent += e => failed = e;
        auth.Username = "Ann";
        auth.UpdateDisplayName();
        Run("wait 0.1");
        Assert.Equal("Ann", ok.DisplayName);
        Assert.Equal("Ann", PlayFabAuthService.AccountUsername);
        Assert.Null(failed);
        // A blank name fails with InvalidParams, and the name saved earlier, "Ann", is kept.
        auth.Username = " ";
        auth.UpdateDisplayName();
        Run("wait 0.1");
        Assert.Equal(PlayFabErrorCode.InvalidParams, failed.Error);
        Assert.Equal("Ann", PlayFabAuthService.AccountUsername);
    }

    [Fact]
    public void ClearPlayerPrefsUnlinksAndSignsInAfresh()
    {
        Run("wait 0.2");
        string device = "AndroidDeviceID:" + SystemInfo.deviceUniqueIdentifier;
        Assert.Contains(device, T.LinkedLogins);
        var account = UserAccountManager.Instance;
        account.ClearPlayerPrefs = true;
        // Later checks read only the log written after this point, from Log.Substring(at).
        int at = Log.Length;
        // Calling Awake again with ClearPlayerPrefs set signs in afresh: the session count rises
        // to 2 and the device login is no longer linked.
        account.Awake();
        Run("wait 0.2");
        Assert.Equal(2, DynamicData.SessionCount);
        Assert.DoesNotContain(device, T.LinkedLogins);
        Assert.Contains("AuthType: None", Log.Substring(at));
        Assert.Contains("Login Success", Log.Substring(at));
    }
}
