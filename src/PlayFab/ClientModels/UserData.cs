/*
 * Holds a player's items as a list of strings.
 */
namespace PlayFab.ClientModels
{
    using System.Collections.Generic;
    using PlayFab;
    using PlayFab.SharedModels;

    public class UserData
    {
        public List<string> items { get; set; }
    }
}
