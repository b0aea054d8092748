/*
 * Holds one player account snapshot: first-launch bundle flag, session count, inventory, catalog,
 * currency balances and read-only data.
 */
namespace PlayFab.ClientModels
{
    using System.Collections.Generic;
    using PlayFab;
    using PlayFab.SharedModels;

    public class SyncUserAccount
    {
        public bool FirstLaunchBundleGranted;
        public int TotalSessions;
        public GetUserInventoryResult UserInventory;
        public GetCatalogItemsResult Catalog;
        public Dictionary<string, int> UserVirtualCurrency;
        public Dictionary<string, string> UserReadOnlyData;
    }
}
