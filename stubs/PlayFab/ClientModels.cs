// Stand-in for the PlayFab game server's client models (PlayFab SDK, PlayFab.ClientModels): the requests, results and records the game sends and reads.
// GrantItemsResult, SyncUserAccount and UserData are the game's own (src/PlayFab/ClientModels).
using System.Collections.Generic;
using PlayFab.SharedModels;

namespace PlayFab.ClientModels
{
    /// <summary>
    /// Only a few of PlayFab's ItemInstance fields exist here; others, such as CustomData and
    /// PurchaseDate, are absent, so they vanish when an answer makes its JSON round trip.
    /// </summary>
    public class ItemInstance
    {
        public string ItemId;
        public string ItemInstanceId;
        public string DisplayName;
        public int? RemainingUses;
    }

    public class CatalogItemBundleInfo { public List<string> BundledItems; }
    public class CatalogItemConsumableInfo { public uint? UsageCount; }

    public class CatalogItem
    {
        public string ItemId;
        public string ItemClass;
        public string DisplayName;
        public string CustomData;
        public Dictionary<string, uint> VirtualCurrencyPrices;
        public CatalogItemBundleInfo Bundle;
        public CatalogItemConsumableInfo Consumable;
    }

    public class UserDataRecord
    {
        public string Value;
    }

    public class StatisticUpdate
    {
        public string StatisticName;
        public int Value;
    }

    public class ScriptExecutionError
    {
        public string Error;
        public string Message;
    }

    public class GetPlayerCombinedInfoRequestParams
    {
        public bool GetTitleData;
        public bool GetUserReadOnlyData;
        public bool GetUserData;
        public bool GetUserInventory;
        public bool GetUserVirtualCurrency;
    }

    /// <summary>
    /// PlayFab's combined-info payload also has parts such as AccountInfo, PlayerProfile and
    /// PlayerStatistics; only these five are kept here.
    /// </summary>
    public class GetPlayerCombinedInfoResultPayload
    {
        public Dictionary<string, string> TitleData;
        public Dictionary<string, UserDataRecord> UserReadOnlyData;
        public Dictionary<string, UserDataRecord> UserData;
        public List<ItemInstance> UserInventory;
        public Dictionary<string, int> UserVirtualCurrency;
    }

    public class LoginWithCustomIDRequest : PlayFabRequestCommon
    {
        public string TitleId;
        public string CustomId;
        public bool? CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithAndroidDeviceIDRequest : PlayFabRequestCommon
    {
        public string TitleId;
        public string AndroidDeviceId;
        public string AndroidDevice;
        public string OS;
        public bool? CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    /// <summary>
    /// PlayFab's LoginResult also carries fields such as EntityToken and LastLoginTime, which this
    /// class does not have.
    /// </summary>
    public class LoginResult : PlayFabResultCommon
    {
        public string PlayFabId;
        public string SessionTicket;
        public bool NewlyCreated;
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    public class UpdateUserTitleDisplayNameRequest : PlayFabRequestCommon { public string DisplayName; }
    public class UpdateUserTitleDisplayNameResult : PlayFabResultCommon { public string DisplayName; }

    public class UnlinkAndroidDeviceIDRequest : PlayFabRequestCommon { public string AndroidDeviceId; }
    public class UnlinkAndroidDeviceIDResult : PlayFabResultCommon { }

    public class GetCatalogItemsRequest : PlayFabRequestCommon { }
    public class GetCatalogItemsResult : PlayFabResultCommon { public List<CatalogItem> Catalog; }

    public class GetUserInventoryResult : PlayFabResultCommon
    {
        public List<ItemInstance> Inventory;
        public Dictionary<string, int> VirtualCurrency;
    }

    public class PurchaseItemRequest : PlayFabRequestCommon
    {
        public string CatalogVersion;
        public string ItemId;
        public int Price;
        public string VirtualCurrency;
    }
    public class PurchaseItemResult : PlayFabResultCommon { public List<ItemInstance> Items; }

    public class ConsumeItemRequest : PlayFabRequestCommon
    {
        public string ItemInstanceId;
        public int ConsumeCount;
    }
    public class ConsumeItemResult : PlayFabResultCommon
    {
        public string ItemInstanceId;
        public int RemainingUses;
    }

    public class UpdatePlayerStatisticsRequest : PlayFabRequestCommon { public List<StatisticUpdate> Statistics; }
    public class UpdatePlayerStatisticsResult : PlayFabResultCommon { }

    public class WriteClientPlayerEventRequest : PlayFabRequestCommon
    {
        public string EventName;
        public Dictionary<string, object> Body;
    }
    public class WriteEventResponse : PlayFabResultCommon { public string EventId; }

    public class ValidateGooglePlayPurchaseRequest : PlayFabRequestCommon
    {
        public string CurrencyCode;
        public uint? PurchasePrice;
        public string ReceiptJson;
        public string Signature;
    }
    public class ValidateGooglePlayPurchaseResult : PlayFabResultCommon { }

    public class ExecuteCloudScriptRequest : PlayFabRequestCommon
    {
        public string FunctionName;
        public object FunctionParameter;
        public bool? GeneratePlayStreamEvent;
    }
    public class ExecuteCloudScriptResult : PlayFabResultCommon
    {
        public string FunctionName;
        public object FunctionResult;
        public ScriptExecutionError Error;
    }
}
