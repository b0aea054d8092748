/*
 * PlayFab client data holder pairing granted item ids with an inventory list.
 */
namespace PlayFab.ClientModels
{
    using System.Collections.Generic;
    using PlayFab;
    using PlayFab.SharedModels;

    public class GrantItemsResult
    {
        public IList<string> item_grants { get; set; }
        public List<ItemInstance> Inventory { get; set; }
    }
}
