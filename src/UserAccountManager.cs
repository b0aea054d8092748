/*
 * A persistent singleton that logs in through PlayFab, loads remote config, and repeatedly
 * reconciles local coins and firework inventory with the server. Awake configures the auth service
 * and starts authentication. Start fills DynamicData.Config with empty defaults, which a
 * successful login replaces when title data holds a Config entry. Login then schedules
 * SyncUserAccount at the config's sync_delay, and each successful sync feeds UpdateCoins and
 * UpdateInventory, which push local differences back through cloud scripts. Pausing the app while
 * logged in triggers an extra sync.
 */
using PlayFab;
using EVRALIX;
using PlayFab.Json;
using PlayFab.ClientModels;
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Shape of the SyncUserAccount cloud script's JSON result: the player's inventory, including
/// virtual currency balances, plus the catalog.
/// </summary>
[Serializable]
public class SyncUserAccount
{
    public GetUserInventoryResult UserInventory;
    public GetCatalogItemsResult Catalog;
}
/// <summary>
/// Shape of the GrantItems cloud script's JSON result; only the list of granted item instances is
/// read.
/// </summary>
[Serializable]
public class GrantItemsResult
{
    public List<PlayFab.ClientModels.ItemInstance> Inventory;
}

public class UserAccountManager : Singleton<UserAccountManager>
{
    /// <summary>
    /// Invoked after login only when title data held a Config entry and it has been deserialized
    /// into DynamicData.Config.
    /// </summary>
    public System.Action OnConfigSynced;
    public delegate void AcccountSyncEvent();
    /// <summary>
    /// Raised near the end of every UpdateInventory run, after local fireworks are updated and
    /// before any grants or corrections are sent.
    /// </summary>
    public event AcccountSyncEvent OnAccountSynced;

    /// <summary>
    /// When ticked in the inspector, Awake drops silent and remembered login and resets the auth
    /// type to None before authenticating.
    /// </summary>
    public bool ClearPlayerPrefs;

    [SerializeField]
    public PlayerConfig PlayerConfig;

    [SerializeField]
    public FireworksListConfig Fireworks;

    PlayFabAuthService _AuthService;

    /// <summary>
    /// Passed to the auth service so the login payload carries title data and user data; Awake
    /// builds a default set if the inspector left it null.
    /// </summary>
    public GetPlayerCombinedInfoRequestParams InfoRequestParams;

    public void Awake()
    {
        // Keeps this object, and the repeating sync started after login, alive across scene loads.
        DontDestroyOnLoad(gameObject);

        _AuthService = PlayFabAuthService.Instance;

        if (ClearPlayerPrefs)
        {
            _AuthService.UnlinkSilentAuth();
            _AuthService.ClearRememberMe();
            _AuthService.AuthType = Authtypes.None;
        }

        if (InfoRequestParams == null)
        {
            InfoRequestParams = new GetPlayerCombinedInfoRequestParams()
            {
                GetTitleData = true,
                GetUserReadOnlyData = true,
                GetUserData = true
            };
        }


        _AuthService.InfoRequestParams = InfoRequestParams;


        _AuthService.RememberMe = true;
        Debug.Log("Start Authentication Called");

        // These are static events subscribed before Authenticate, so the login outcome reaches
        // these handlers.
        PlayFabAuthService.OnLoginSuccess += OnLoginSuccess;
        PlayFabAuthService.OnPlayFabError += OnPlayFaberror;

        _AuthService.Authenticate();
        // Counted once per Awake; the value is sent as the session count with every sync.
        DynamicData.SessionCount++;
    }

    private void Start()
    {
        // Builds an empty config tree, so code that reads DynamicData.Config.Ad.RewardVideo or
        // Features finds objects even when the server sends no Config.
        DynamicData.Config = new Config();
        DynamicData.Config.Ad = new Ad();
        DynamicData.Config.Ad.BannerAd = new BannerAd();
        DynamicData.Config.Ad.InterstitialAd = new InterstitialAd();
        DynamicData.Config.Ad.RewardVideo = new RewardVideo();
        DynamicData.Config.Features = new Features();
    }

    private void OnPlayFaberror(PlayFabError error)
    {
        // Login errors are only logged. AccountNotFound logs nothing, and nothing here retries.
        switch (error.Error)
        {
            case PlayFabErrorCode.InvalidEmailOrPassword:
            case PlayFabErrorCode.InvalidEmailAddress:
            case PlayFabErrorCode.InvalidPassword:
                Debug.Log("Invalid Email or Password");
                break;
            case PlayFabErrorCode.UsernameNotAvailable:
                Debug.Log("UserName Not available");
                break;
            case PlayFabErrorCode.DuplicateUsername:
                Debug.Log("UserName Already Exists");
                break;
            case PlayFabErrorCode.InvalidUsername:
                Debug.Log("UserName is invalid");
                break;
            case PlayFabErrorCode.AccountNotFound:
                break;
            default:
                Debug.Log(error.GenerateErrorReport());
                break;
        }
    }

    /// <summary>
    /// Read-only user data entry listing owned items, kept from login and passed to every inventory
    /// sync; stays null if the key is absent.
    /// </summary>
    PlayFab.ClientModels.UserDataRecord userDataRecord;
    private void OnLoginSuccess(PlayFab.ClientModels.LoginResult success)
    {
        Debug.Log("Login Success");

        if (success.InfoResultPayload.TitleData.ContainsKey("Config"))
        {
            DynamicData.Config = JsonWrapper.DeserializeObject<EVRALIX.Config>(success.InfoResultPayload.TitleData["Config"]);
            OnConfigSynced?.Invoke();
        }

        if (success.InfoResultPayload.UserReadOnlyData.ContainsKey("owened_items"))
        {
            userDataRecord = success.InfoResultPayload.UserReadOnlyData["owened_items"];
        }
        // The first sync runs immediately and then repeats every sync_delay seconds; without a
        // server Config, sync_delay comes from the defaults built in Start.
        InvokeRepeating("SyncUserAccount", 0, DynamicData.Config.Features.sync_delay);
    }

    void GetCatalogItems()
    {
        PlayFabClientAPI.GetCatalogItems(new PlayFab.ClientModels.GetCatalogItemsRequest(),
            result =>
            {
            },
            error =>
            {
                Debug.Log(error.ErrorMessage);
            });
    }

    /// <summary>
    /// The last successful sync response. Sync reuses it without a new request, so Sync must not
    /// run before a sync has succeeded.
    /// </summary>
    SyncUserAccount syncUserAccountResponse;


    /// <summary>
    /// Incremented only after a successful sync, so the value sent counts this session's successful
    /// syncs.
    /// </summary>
    int syncCounter;
    void SyncUserAccount()
    {
        PlayFab.PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
        {
            FunctionName = "SyncUserAccount",
            FunctionParameter = new
            {
                _SESSION_COUNT = DynamicData.SessionCount,
                _SYNC_COUNT = syncCounter
            },
            GeneratePlayStreamEvent = true,
        }, (result) =>
        {
            // Cloud-script errors arrive in the success callback with result.Error set; request
            // failures go to the error lambda instead.
            if (result.Error == null)
            {
                syncCounter++;
                syncUserAccountResponse = JsonWrapper.DeserializeObject<SyncUserAccount>(result.FunctionResult.ToString());
                // The CO balance is the server coin count and the RD balance is passed as reward
                // coins; both codes must be present, or the dictionary indexer throws.
                UpdateCoins(syncUserAccountResponse.UserInventory.VirtualCurrency["CO"], syncUserAccountResponse.UserInventory.VirtualCurrency["RD"]);
                UpdateInventory(syncUserAccountResponse.Catalog.Catalog, syncUserAccountResponse.UserInventory.Inventory, userDataRecord);
            }
            else
            {
                Debug.Log(result.Error.Message);
            }
        }, (error) => { Debug.Log(error.ErrorMessage); });
    }

    private void Sync()
    {
        UpdateCoins(syncUserAccountResponse.UserInventory.VirtualCurrency["CO"], syncUserAccountResponse.UserInventory.VirtualCurrency["RD"]);
        UpdateInventory(syncUserAccountResponse.Catalog.Catalog, syncUserAccountResponse.UserInventory.Inventory, userDataRecord);
    }

    /// <summary>
    /// Reconciles local coins with the server count, with an optional reward amount to add locally.
    /// It returns early when PlayerConfig is unassigned.
    /// </summary>
    void UpdateCoins(int serverCoins, int rewardCoins = 0)
    {
        if (PlayerConfig == null)
        {
            return;
        }

        // Once the flag is set, the local count is treated as authoritative and the server is
        // corrected toward it, instead of the reverse.
        if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("coins_local_sync", false))
        {
            if (rewardCoins > 0)
            {
                PlayerConfig.Coins = PlayerConfig.Coins + rewardCoins;
            }
            // Example: local 120 plus reward 30 gives 150; with server 100, dif is 50 and is sent
            // with reward count 30. A dif of 0 sends nothing.
            int dif = PlayerConfig.Coins - serverCoins;

            if (dif != 0)
            {
                PlayFab.PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
                {
                    FunctionName = "UpdateCoins",
                    FunctionParameter = new
                    {
                        _DIF = dif,
                        _REWARD_COUNT = rewardCoins
                    },
                    GeneratePlayStreamEvent = true,
                }, (result) => { Debug.Log("Synced Coins"); }, (error) => { Debug.Log(error.ErrorMessage); });
            }
        }
        else
        {
            // First sync on this device: adopt the server count, ignore rewardCoins, and set the
            // flag so later syncs push local changes.
            PlayerConfig.Coins = serverCoins;
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("coins_local_sync", true);
            AnalyticsManager.Custom("player_coins_sync", null, new AnalyticsConfig { PlayFab = false });
        }
    }

    /// <summary>
    /// Buys the firework's bundle from the Master catalog for CO at buyingCost, a price that
    /// UpdateInventory refreshes from the catalog.
    /// </summary>
    public void BuyItem(FireworkConfig config, Action<PlayFab.ClientModels.PurchaseItemResult> successCallback = null, Action<PlayFabError> errorCallback = null)
    {
        PlayFabClientAPI.PurchaseItem(new PlayFab.ClientModels.PurchaseItemRequest()
        {
            CatalogVersion = "Master",
            ItemId = config.BundleID,
            Price = config.buyingCost,
            VirtualCurrency = "CO"
        },
       success =>
       {
           successCallback?.Invoke(success);
       },
        error =>
        {
            errorCallback?.Invoke(error);
        });
    }

    #region Sync Inventory

    /// <summary>
    /// Sends an empty parameter map to the SyncInventoryItems cloud script and only logs the
    /// outcome.
    /// </summary>
    void SyncInventoryItems()
    {
        Dictionary<string, int> package = new Dictionary<string, int>();
        PlayFab.PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
        {
            FunctionName = "SyncInventoryItems",
            FunctionParameter = package,
            GeneratePlayStreamEvent = true,
        }, (result) => { Debug.Log("Synced Packages"); }, (error) => { Debug.Log(error.ErrorMessage); });
    }

    void ConsumeItem(FireworkConfig config, int consumeCount, Action<PlayFab.ClientModels.PurchaseItemResult> success, Action<PlayFabError> error)
    {
        PlayFabClientAPI.ConsumeItem(new PlayFab.ClientModels.ConsumeItemRequest()
        {
            ConsumeCount = consumeCount,
            ItemInstanceId = config.fireworkID
        }, null, null);
    }

    /// <summary>
    /// Walks every configured firework. It skips those missing from the catalog or not of class
    /// ItemBundle, and refreshes the rest from catalog data. Quantity corrections go into add,
    /// keyed by instance ID, and grants for items the server lacks go into update, keyed by item
    /// ID. Burst statistics are sent in batches, then OnAccountSynced is raised and the collected
    /// changes are pushed.
    /// </summary>
    public void UpdateInventory(List<PlayFab.ClientModels.CatalogItem> catalogItems, List<PlayFab.ClientModels.ItemInstance> inventoryItems, PlayFab.ClientModels.UserDataRecord userDataRecord = null)
    {
        if (Fireworks == null)
        {
            return;
        }
        Dictionary<string, int> add = new Dictionary<string, int>();
        Dictionary<string, int> update = new Dictionary<string, int>();
        List<PlayFab.ClientModels.StatisticUpdate> stats = new List<PlayFab.ClientModels.StatisticUpdate>();

        UserData userData = null;
        if (userDataRecord != null)
        {
            userData = JsonWrapper.DeserializeObject<UserData>(userDataRecord.Value);
        }
        foreach (FireworkConfig firework in Fireworks.fireworksList)
        {
            var isOwned = false;
            // The catalog is matched by BundleID, while the inventory below is matched by
            // fireworkID.
            var catalogItem = catalogItems.Find(x => x.ItemId == firework.BundleID);
            if (catalogItem != null)
            {
                if (catalogItem.ItemClass != "ItemBundle")
                {
                    continue;
                }
                // The catalog entry's CustomData JSON supplies the max quantity and purchase
                // multiples; the price comes from its CO entry, truncated to int.
                var catelog = JsonWrapper.DeserializeObject<FireworkConfig>(catalogItem.CustomData);
                firework.maxQuantity = catelog.maxQuantity;
                firework.buyingCost = (int)catalogItem.VirtualCurrencyPrices["CO"];
                firework.buyingQuantityMultiples = catelog.buyingQuantityMultiples;

                var localQuantity = firework.Quantity;
                var inventoryItem = inventoryItems.Find(x => x.ItemId == firework.fireworkID);
                if (inventoryItem != null)
                {
                    firework.ItemInstanceId = inventoryItem.ItemInstanceId;
                    firework.fireworkName = inventoryItem.DisplayName;

                    // A locked item the server already holds takes the server's remaining uses and
                    // becomes unlocked. RemainingUses must be set, because Value throws on null.
                    if (firework.IsLocked)
                    {
                        firework.Quantity = inventoryItem.RemainingUses.Value;
                        firework.IsLocked = false;
                    }
                    else
                    {
                        // Example: local 7 and server 10 give diff -3, queued under the instance
                        // ID; equal counts queue nothing. Add throws if two fireworks share an
                        // instance ID.
                        var diff = localQuantity - inventoryItem.RemainingUses.Value;
                        if (diff != 0)
                        {
                            add.Add(firework.ItemInstanceId, diff);
                        }
                    }

                    isOwned = true;

                }
                else if (userData != null && userData.items.Find(x => x == firework.fireworkID) != null && localQuantity > 0)
                {
                    // Listed in the owned-items data but absent from inventory, with a positive
                    // local count: the item is unlocked and queued for a grant. isOwned stays
                    // false, so no statistic is sent for it.
                    if (firework.IsLocked)
                    { 
                        firework.IsLocked = false; 
                    }
                    update.Add(firework.fireworkID, localQuantity);
                }
                else if (!firework.IsLocked && localQuantity > 0)
                {
                    // Unlocked locally with stock but unknown to the server: the local quantity is
                    // queued for a grant and the item counts as owned.
                    update.Add(firework.fireworkID, localQuantity); 
                    isOwned = true;
                }
                // Flushing before adding caps each request at 9 statistics; requests are not
                // awaited and only failures are logged.
                if (stats.Count >= 9)
                {
                    PlayFabClientAPI.UpdatePlayerStatistics(new PlayFab.ClientModels.UpdatePlayerStatisticsRequest() { Statistics = stats }, null, error =>
                    {
                        Debug.Log("UserBurstCount Sync Failed: " + error.ErrorMessage);
                    });
                    stats.Clear();
                }
                if (isOwned)
                {
                    // Each owned firework reports its total burst quantity as a statistic named by
                    // its ID.
                    stats.Add(new PlayFab.ClientModels.StatisticUpdate()
                    {
                        StatisticName = firework.fireworkID,
                        Value = firework.TotalBurstQuantity
                    });
                }
            }
        }
        // Sends the remaining batch of fewer than 10.
        if (stats.Count > 0)
        {
            PlayFabClientAPI.UpdatePlayerStatistics(new PlayFab.ClientModels.UpdatePlayerStatisticsRequest() { Statistics = stats }, null, error =>
            {
                Debug.Log("UserBurstCount Sync Failed: " + error.ErrorMessage);
            });
            stats.Clear();
        }

        // Raised before grants and corrections are sent, so listeners see the updated local state
        // rather than server-confirmed state.
        if(OnAccountSynced != null)
        {
            OnAccountSynced();
        }
        else
        {
            Debug.Log("OnAccountSynced Callback is null");
        }

        if (update.Count > 0)
        {
            // Grants go out in batches of up to 9 through GrantItems. Each response maps granted
            // instances back to the requested quantity minus one and sends those to UpdateItems;
            // for example, a local quantity of 5 grants the item and then updates the new instance
            // with 4.
            Dictionary<string, int> packages = new Dictionary<string, int>();

            foreach (KeyValuePair<string, int> pair in update)
            {
                if (packages.Count >= 9)
                {
                    // The full batch is kept in its own variable before packages is replaced, so
                    // the asynchronous callback still reads that batch's quantities.
                    Dictionary<string, int> batch = packages;
                    packages = new Dictionary<string, int>();
                    UpdateItems(batch, "GrantItems", result =>
                    {
                        GrantItemsResult response = JsonWrapper.DeserializeObject<GrantItemsResult>(result.FunctionResult.ToString());
                        Dictionary<string, int> newPacks = new Dictionary<string, int>();
                        foreach (var val in response.Inventory)
                        {
                            if (batch.ContainsKey(val.ItemId))
                            {
                                newPacks.Add(val.ItemInstanceId, batch[val.ItemId] - 1);
                            }
                            else
                            {
                                Debug.Log("Package doesnot contain key: " + val.ItemId);
                            }
                        }
                        UpdateItems(newPacks, "UpdateItems");
                        batch.Clear();
                    });
                }
                packages.Add(pair.Key, pair.Value);
            }

            // The last batch goes out after the loop; its callback reads packages, which then
            // holds only that batch.
            UpdateItems(packages, "GrantItems", result =>
            {
                GrantItemsResult response = JsonWrapper.DeserializeObject<GrantItemsResult>(result.FunctionResult.ToString());
                Dictionary<string, int> newPacks = new Dictionary<string, int>();

                foreach (var val in response.Inventory)
                {
                    // Instances not requested in this batch are skipped without logging, unlike
                    // the loop above.
                    if (packages.ContainsKey(val.ItemId))
                    {
                        newPacks.Add(val.ItemInstanceId, packages[val.ItemId] - 1);
                    }
                }

                UpdateItems(newPacks, "UpdateItems");
                packages.Clear();
            });
        }

        if (add.Count > 0)
        {
            // Corrections keyed by instance ID go to UpdateItems in batches of at most 9, with no
            // result handling.
            Dictionary<string, int> packages = new Dictionary<string, int>();
            foreach (KeyValuePair<string, int> pair in add)
            {
                if (packages.Count >= 9)
                {
                    UpdateItems(packages, "UpdateItems");
                    packages.Clear();
                }
                packages.Add(pair.Key, pair.Value);
            }
            UpdateItems(packages, "UpdateItems");
            packages.Clear();
        }
    }

    /// <summary>
    /// Sends a parameter map to the ConsumeItems cloud script and only logs the outcome.
    /// </summary>
    private void ConsumeItems(Dictionary<string, int> package)
    {
        PlayFab.PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
        {
            FunctionName = "ConsumeItems",
            FunctionParameter = package,
            GeneratePlayStreamEvent = true,
        }, (result) => { Debug.Log("Synced Packages"); }, (error) => { Debug.Log(error.ErrorMessage); });
    }

    /// <summary>
    /// A shared cloud-script call used for both granting and updating. The dictionary becomes the
    /// function's parameters, and the optional callback receives any returned result, including one
    /// that carries a script error. Request failures are only logged.
    /// </summary>
    void UpdateItems(Dictionary<string, int> package, string FunctionName, Action<PlayFab.ClientModels.ExecuteCloudScriptResult> cloudScriptResult = null)
    {
        PlayFab.PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
        {
            FunctionName = FunctionName,
            FunctionParameter = package,
            GeneratePlayStreamEvent = true,
        }, (result) =>
        {
            cloudScriptResult?.Invoke(result);
        }, (error) => { Debug.Log(error.ErrorMessage); });
    }

    #endregion

    void OnApplicationPause(bool pauseStatus)
    {
        // Syncs when the app goes to the background, and only while logged in, so local changes
        // are sent before a possible suspension.
        if (pauseStatus == true && PlayFabClientAPI.IsClientLoggedIn())
        {
            SyncUserAccount();
        }
    }

    void OnApplicationQuit()
    {
        // Quitting only sends an analytics event; no sync is started here.
        AnalyticsManager.Custom("app_quit");
    }
}
