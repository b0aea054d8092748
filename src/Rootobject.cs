using System;
using System.Collections.Generic;
using PlayFab.ClientModels;

/// <summary>
/// The player's part of the SyncUserAccount cloud script's answer.
/// </summary>
[Serializable]
public class Rootobject
{
    public Dictionary<string, int> VirtualCurrency;
    public List<ItemInstance> Inventory;
}

/// <summary>
/// The catalog part of the SyncUserAccount cloud script's answer.
/// </summary>
[Serializable]
public class GrantItems
{
    public List<CatalogItem> Catalog;
}
