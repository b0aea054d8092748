// Stand-in for the PlayFab game server (PlayFab SDK): the title and its one player kept in memory, loaded from PlayFab/title.json beside the program, and the server's work for each client call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    public record CloudScriptCall(string FunctionName, JToken FunctionParameter);

    public class PlayFabTitle
    {
        // Loaded from title.json.
        public Dictionary<string, string> TitleData = new Dictionary<string, string>();
        public List<CatalogItem> Catalog = new List<CatalogItem>();
        public List<ItemInstance> Inventory = new List<ItemInstance>();
        public Dictionary<string, int> VirtualCurrency = new Dictionary<string, int>();
        public Dictionary<string, string> UserReadOnlyData = new Dictionary<string, string>();
        public Dictionary<string, string> UserData = new Dictionary<string, string>();

        // Kept while running, for tests.
        [JsonIgnore] public bool RefuseLogin;
        [JsonIgnore] public string DisplayName;
        [JsonIgnore] public readonly HashSet<string> LinkedLogins = new HashSet<string>();
        [JsonIgnore] public readonly Dictionary<string, int> Statistics = new Dictionary<string, int>();
        [JsonIgnore] public readonly List<List<StatisticUpdate>> StatisticCalls = new List<List<StatisticUpdate>>();
        [JsonIgnore] public readonly List<WriteClientPlayerEventRequest> PlayerEvents = new List<WriteClientPlayerEventRequest>();
        [JsonIgnore] public readonly List<CloudScriptCall> CloudScriptCalls = new List<CloudScriptCall>();

        static PlayFabTitle current;
        public static string FilePath { get { return Path.Combine(AppContext.BaseDirectory, "PlayFab", "title.json"); } }
        public static PlayFabTitle Current { get { return current ?? Reload(); } }

        /// <summary>Reads title.json again, dropping everything the calls changed or kept.</summary>
        public static PlayFabTitle Reload()
        {
            current = JsonConvert.DeserializeObject<PlayFabTitle>(File.ReadAllText(FilePath));
            return current;
        }

        internal static JsonSerializerSettings Wire = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };

        internal class Rejection : Exception
        {
            public readonly PlayFabErrorCode Code;
            public Rejection(PlayFabErrorCode code, string message) : base(message) { Code = code; }
        }

        static string NewInstanceId() { return Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant(); }

        // The display name of an item: its own catalog entry, or the bundle that holds it.
        string NameOf(string itemId)
        {
            var item = Catalog.FirstOrDefault(c => c.ItemId == itemId) ?? Catalog.FirstOrDefault(c => c.Bundle?.BundledItems?.Contains(itemId) == true);
            return item?.DisplayName ?? itemId;
        }

        internal LoginResult Login(string kind, string id, GetPlayerCombinedInfoRequestParams info)
        {
            if (RefuseLogin) throw new Rejection(PlayFabErrorCode.NotAuthorized, "The title refused the login");
            if (string.IsNullOrEmpty(id)) throw new Rejection(PlayFabErrorCode.InvalidParams, kind + " is required");
            bool created = LinkedLogins.Add(kind + ":" + id);
            string playFabId;
            // The PlayFabId is the first 16 hex digits of a SHA-256 hash of kind and id, so the
            // same login always gives the same player, and NewlyCreated covers only logins seen
            // since the last Reload; the service instead assigns an account id when it first
            // creates the account.
            using (var sha = SHA256.Create())
                playFabId = Convert.ToHexString(sha.ComputeHash(Encoding.UTF8.GetBytes(kind + ":" + id))).Substring(0, 16);
            Debug.Log("[PlayFab] " + kind + " login: player " + playFabId + (created ? " (new account)" : ""));
            Func<Dictionary<string, string>, Dictionary<string, UserDataRecord>> records =
                d => d.ToDictionary(p => p.Key, p => new UserDataRecord { Value = p.Value });
            return new LoginResult
            {
                PlayFabId = playFabId,
                SessionTicket = playFabId + "-" + Guid.NewGuid().ToString("N"),
                NewlyCreated = created,
                InfoResultPayload = info == null ? null : new GetPlayerCombinedInfoResultPayload
                {
                    TitleData = info.GetTitleData ? TitleData : null,
                    UserReadOnlyData = info.GetUserReadOnlyData ? records(UserReadOnlyData) : null,
                    UserData = info.GetUserData ? records(UserData) : null,
                    UserInventory = info.GetUserInventory ? Inventory : null,
                    UserVirtualCurrency = info.GetUserVirtualCurrency ? VirtualCurrency : null,
                },
            };
        }

        internal UnlinkAndroidDeviceIDResult Unlink(string androidDeviceId)
        {
            LinkedLogins.Remove("AndroidDeviceID:" + androidDeviceId);
            return new UnlinkAndroidDeviceIDResult();
        }

        internal UpdateUserTitleDisplayNameResult SetDisplayName(string name)
        {
            if (string.IsNullOrWhiteSpace(name)) throw new Rejection(PlayFabErrorCode.InvalidParams, "DisplayName is required");
            DisplayName = name;
            return new UpdateUserTitleDisplayNameResult { DisplayName = name };
        }

        internal PurchaseItemResult Purchase(PurchaseItemRequest request)
        {
            var item = Catalog.FirstOrDefault(c => c.ItemId == request.ItemId);
            if (item == null) throw new Rejection(PlayFabErrorCode.ItemNotFound, "No catalog item " + request.ItemId);
            string currency = request.VirtualCurrency ?? "";
            if (item.VirtualCurrencyPrices == null || !item.VirtualCurrencyPrices.TryGetValue(currency, out uint price))
                throw new Rejection(PlayFabErrorCode.WrongVirtualCurrency, request.ItemId + " is not sold for " + currency);
            if (request.Price != price) throw new Rejection(PlayFabErrorCode.WrongPrice, request.ItemId + " costs " + price + " " + currency + ", not " + request.Price);
            VirtualCurrency.TryGetValue(currency, out int balance);
            if (balance < price) throw new Rejection(PlayFabErrorCode.InsufficientFunds, "Need " + price + " " + currency + ", have " + balance);
            VirtualCurrency[currency] = balance - (int)price;

            int? uses = item.Consumable?.UsageCount == null ? (int?)null : (int)item.Consumable.UsageCount.Value;
            var granted = new List<ItemInstance>();
            foreach (var id in item.Bundle?.BundledItems ?? new List<string> { item.ItemId })
            {
                var instance = uses == null ? null : Inventory.FirstOrDefault(i => i.ItemId == id);
                if (instance != null) instance.RemainingUses = (instance.RemainingUses ?? 0) + uses;
                else Inventory.Add(instance = new ItemInstance { ItemId = id, ItemInstanceId = NewInstanceId(), DisplayName = NameOf(id), RemainingUses = uses });
                granted.Add(instance);
            }
            Debug.Log("[PlayFab] purchased " + item.ItemId + " for " + price + " " + currency);
            return new PurchaseItemResult { Items = granted };
        }

        internal ConsumeItemResult Consume(ConsumeItemRequest request)
        {
            var instance = Inventory.FirstOrDefault(i => i.ItemInstanceId == request.ItemInstanceId);
            if (instance == null) throw new Rejection(PlayFabErrorCode.ItemNotFound, "No item instance " + request.ItemInstanceId);
            if (request.ConsumeCount <= 0) throw new Rejection(PlayFabErrorCode.InvalidParams, "ConsumeCount must be above 0");
            if ((instance.RemainingUses ?? 0) < request.ConsumeCount) throw new Rejection(PlayFabErrorCode.NoRemainingUses, instance.ItemId + " has " + (instance.RemainingUses ?? 0) + " uses left");
            instance.RemainingUses -= request.ConsumeCount;
            if (instance.RemainingUses == 0) Inventory.Remove(instance);
            return new ConsumeItemResult { ItemInstanceId = instance.ItemInstanceId, RemainingUses = instance.RemainingUses.Value };
        }

        internal UpdatePlayerStatisticsResult UpdateStatistics(List<StatisticUpdate> statistics)
        {
            if (statistics == null) throw new Rejection(PlayFabErrorCode.InvalidParams, "Statistics are required");
            StatisticCalls.Add(statistics);
            // Each value simply replaces the stored one; the service combines values by the
            // statistic's aggregation method, such as Last, Min, Max or Sum.
            foreach (var s in statistics) Statistics[s.StatisticName] = s.Value;
            return new UpdatePlayerStatisticsResult();
        }

        internal WriteEventResponse WriteEvent(WriteClientPlayerEventRequest request)
        {
            if (string.IsNullOrEmpty(request.EventName)) throw new Rejection(PlayFabErrorCode.InvalidParams, "EventName is required");
            PlayerEvents.Add(request);
            Debug.Log("[PlayFab] event " + request.EventName + (request.Body == null ? "" : " " + JsonConvert.SerializeObject(request.Body)));
            return new WriteEventResponse { EventId = Guid.NewGuid().ToString("N") };
        }

        internal ValidateGooglePlayPurchaseResult Validate(ValidateGooglePlayPurchaseRequest request)
        {
            if (!UnityEngine.Purchasing.UnityPurchasing.IsIssued(request.ReceiptJson, request.Signature))
                throw new Rejection(PlayFabErrorCode.InvalidReceipt, "The receipt was not issued by the store for a paid purchase");
            Debug.Log("[PlayFab] Google Play receipt is valid");
            return new ValidateGooglePlayPurchaseResult();
        }

        internal ExecuteCloudScriptResult RunCloudScript(string name, JToken parameter)
        {
            CloudScriptCalls.Add(new CloudScriptCall(name, parameter));
            Debug.Log("[PlayFab] cloud script " + name + (parameter == null ? "" : " " + parameter.ToString(Formatting.None)));
            var serializer = JsonSerializer.Create(Wire);
            var result = new ExecuteCloudScriptResult { FunctionName = name, FunctionResult = new JObject() };
            // Only SyncUserAccount and GrantItems do anything here, and any other name answers
            // with an empty object and no error; the service runs the handler the title uploaded.
            if (name == "SyncUserAccount")
            {
                result.FunctionResult = JObject.FromObject(new
                {
                    UserInventory = new GetUserInventoryResult { VirtualCurrency = VirtualCurrency, Inventory = Inventory },
                    Catalog = new GetCatalogItemsResult { Catalog = Catalog },
                }, serializer);
            }
            else if (name == "GrantItems")
            {
                Dictionary<string, int> counts;
                try { counts = parameter?.ToObject<Dictionary<string, int>>() ?? new Dictionary<string, int>(); }
                catch (Exception e)
                {
                    result.Error = new ScriptExecutionError { Error = "JavascriptException", Message = "GrantItems wants item ids and counts: " + e.Message };
                    result.FunctionResult = null;
                    return result;
                }
                var granted = counts.Select(p => new ItemInstance { ItemId = p.Key, ItemInstanceId = NewInstanceId(), DisplayName = NameOf(p.Key), RemainingUses = p.Value }).ToList();
                Inventory.AddRange(granted);
                result.FunctionResult = JObject.FromObject(new { Inventory = granted }, serializer);
            }
            return result;
        }
    }
}
