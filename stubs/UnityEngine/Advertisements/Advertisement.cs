// Stand-in for the Unity Ads service (UnityEngine.Advertisements): placements become ready a frame after Initialize; Show plays the ad and reports its result on a later frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        static bool initialized, initializing;
        static HashSet<string> playing = new HashSet<string>();

        public static void Initialize(string gameId, bool testMode)
        {
            Debug.Log("[Unity Ads] initialize game " + gameId + (testMode ? " (test mode)" : ""));
            if (initialized || initializing) return;
            initializing = true;
            Engine.Later(() => { initializing = false; initialized = true; });
        }

        public static bool IsReady(string placementId)
        {
            return initialized && placementId != null && !playing.Contains(placementId);
        }

        public static void Show(string placementId) { Show(placementId, null); }

        public static void Show(string placementId, ShowOptions options)
        {
            var callback = options?.resultCallback;
            if (!IsReady(placementId))
            {
                Debug.Log("[Unity Ads] placement " + placementId + " is not ready");
                Engine.Later(() => callback?.Invoke(ShowResult.Failed));
                return;
            }
            playing.Add(placementId);
            Debug.Log("[Unity Ads] showing " + placementId);
            // The ad always ends as Finished a frame later; Unity Ads can report Skipped or
            // Failed, depending on the viewer and the network.
            Engine.Later(() =>
            {
                Debug.Log("[Unity Ads] " + placementId + " finished");
                callback?.Invoke(ShowResult.Finished);
                Engine.Later(() => playing.Remove(placementId));
            });
        }
    }
}
