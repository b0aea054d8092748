// Stand-in for the PlayFab SDK's shared models (PlayFab.SharedModels): base classes of every request and result.
using Newtonsoft.Json;

namespace PlayFab.SharedModels
{
    public class PlayFabRequestCommon { }

    public class PlayFabResultCommon
    {
        [JsonIgnore] public PlayFabRequestCommon Request;
        [JsonIgnore] public object CustomData;
    }
}
