// Stand-in for the PlayFab game server and sign-in service (PlayFab SDK): the client calls. Each request travels as JSON and is answered on a later frame by PlayFabTitle.Current.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using PlayFab.SharedModels;
using UnityEngine;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        static bool loggedIn;

        /// <summary>True once a login has answered.</summary>
        public static bool IsClientLoggedIn() { return loggedIn; }

        static void Call<TRequest, TResult>(string api, TRequest request, Func<PlayFabTitle, TRequest, TResult> serve,
            Action<TResult> resultCallback, Action<PlayFabError> errorCallback, object customData)
            where TRequest : PlayFabRequestCommon, new() where TResult : PlayFabResultCommon
        {
            string sent = JsonConvert.SerializeObject(request ?? new TRequest(), PlayFabTitle.Wire);
            Engine.Later(() =>
            {
                TResult result;
                try
                {
                    var answer = serve(PlayFabTitle.Current, JsonConvert.DeserializeObject<TRequest>(sent, PlayFabTitle.Wire));
                    result = JsonConvert.DeserializeObject<TResult>(JsonConvert.SerializeObject(answer, PlayFabTitle.Wire), PlayFabTitle.Wire);
                }
                catch (Exception e) when (e is PlayFabTitle.Rejection || e is System.IO.IOException || e is JsonException)
                {
                    var code = e is PlayFabTitle.Rejection r ? r.Code : PlayFabErrorCode.ServiceUnavailable;
                    var error = new PlayFabError
                    {
                        ApiEndpoint = "/Client/" + api, Error = code, ErrorMessage = e.Message, CustomData = customData,
                        HttpCode = code == PlayFabErrorCode.NotAuthorized ? 401 : code == PlayFabErrorCode.ServiceUnavailable ? 503 : 400,
                        HttpStatus = code == PlayFabErrorCode.NotAuthorized ? "Unauthorized" : code == PlayFabErrorCode.ServiceUnavailable ? "ServiceUnavailable" : "BadRequest",
                    };
                    if (errorCallback != null) errorCallback(error);
                    else Debug.LogWarning("[PlayFab] " + error.GenerateErrorReport());
                    return;
                }
                result.Request = request;
                result.CustomData = customData;
                if (result is LoginResult) loggedIn = true;
                resultCallback?.Invoke(result);
            });
        }

        /// <summary>
        /// Every call here ignores extraHeaders; the PlayFab SDK adds them to the HTTP request it
        /// sends.
        /// </summary>
        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call("LoginWithCustomID", request, (t, r) => t.Login("CustomID", r.CustomId, r.InfoRequestParameters), resultCallback, errorCallback, customData);
        }

        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call("LoginWithAndroidDeviceID", request, (t, r) => t.Login("AndroidDeviceID", r.AndroidDeviceId, r.InfoRequestParameters), resultCallback, errorCallback, customData);
        }

        public static void UnlinkAndroidDeviceID(UnlinkAndroidDeviceIDRequest request, Action<UnlinkAndroidDeviceIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call("UnlinkAndroidDeviceID", request, (t, r) => t.Unlink(r.AndroidDeviceId), resultCallback, errorCallback, customData);
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call("UpdateUserTitleDisplayName", request, (t, r) => t.SetDisplayName(r.DisplayName), resultCallback, errorCallback, customData);
        }

        public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call("GetCatalogItems", request, (t, r) => new GetCatalogItemsResult { Catalog = t.Catalog }, resultCallback, errorCallback, customData);
        }

        public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call("PurchaseItem", request, (t, r) => t.Purchase(r), resultCallback, errorCallback, customData);
        }

        public static void ConsumeItem(ConsumeItemRequest request, Action<ConsumeItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call("ConsumeItem", request, (t, r) => t.Consume(r), resultCallback, errorCallback, customData);
        }

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call("UpdatePlayerStatistics", request, (t, r) => t.UpdateStatistics(r.Statistics), resultCallback, errorCallback, customData);
        }

        public static void WritePlayerEvent(WriteClientPlayerEventRequest request, Action<WriteEventResponse> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call("WritePlayerEvent", request, (t, r) => t.WriteEvent(r), resultCallback, errorCallback, customData);
        }

        public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call("ValidateGooglePlayPurchase", request, (t, r) => t.Validate(r), resultCallback, errorCallback, customData);
        }

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            // Only FunctionName and FunctionParameter reach the title here, so
            // GeneratePlayStreamEvent is ignored; on PlayFab it decides whether the run emits a
            // PlayStream event.
            Call("ExecuteCloudScript", request, (t, r) => t.RunCloudScript(r.FunctionName, r.FunctionParameter == null ? null : JToken.FromObject(r.FunctionParameter)), resultCallback, errorCallback, customData);
        }
    }
}
