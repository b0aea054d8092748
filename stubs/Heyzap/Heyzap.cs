// Stand-in for the Heyzap ad service (Heyzap SDK): Fetch makes an ad available on a later frame; Show plays it and reports "show", then its end, to the display listener on later frames.
using System;
using UnityEngine;

namespace Heyzap
{
    public static class HeyzapAds
    {
        internal static bool Started;

        public static void Start(string publisherId, int options)
        {
            Started = true;
            Debug.Log("[Heyzap] started for publisher " + publisherId + " (options " + options + ")");
        }
    }

    // One kind of full-screen ad: its availability and its display listener.
    class AdUnit
    {
        const string Tag = "default";
        readonly string kind, endState;
        bool available, fetching;
        public Action<string, string> Listener;

        public AdUnit(string kind, string endState) { this.kind = kind; this.endState = endState; }

        public bool IsAvailable { get { return available; } }

        void Tell(string state) { Listener?.Invoke(state, Tag); }

        /// <summary>
        /// A fetch here always succeeds once HeyzapAds.Start has run, so the listener never hears
        /// "fetch_failed", which Heyzap's real display listener can report.
        /// </summary>
        public void Fetch()
        {
            if (!HeyzapAds.Started) { Debug.LogWarning("[Heyzap] " + kind + " fetch before HeyzapAds.Start"); return; }
            if (available || fetching) return;
            fetching = true;
            Engine.Later(() =>
            {
                fetching = false;
                available = true;
                Debug.Log("[Heyzap] " + kind + " ad available");
                Tell("available");
            });
        }

        public void Show()
        {
            if (!available) { Debug.Log("[Heyzap] no " + kind + " ad available to show"); return; }
            available = false;
            Debug.Log("[Heyzap] showing " + kind + " ad");
            Engine.Later(() =>
            {
                Tell("show");
                Engine.Later(() =>
                {
                    Debug.Log("[Heyzap] " + kind + " ad finished");
                    // An incentivized ad here always ends as "incentivized_result_complete";
                    // Heyzap can also report "incentivized_result_incomplete" when the viewer does
                    // not finish the video.
                    if (endState != "hide") Tell(endState);
                    Tell("hide");
                });
            });
        }
    }

    public static class HZInterstitialAd
    {
        public delegate void AdDisplayListener(string state, string tag);
        static AdUnit unit = new AdUnit("interstitial", "hide");

        public static void Fetch() { unit.Fetch(); }
        public static bool IsAvailable() { return unit.IsAvailable; }
        public static void Show() { unit.Show(); }
        public static void SetDisplayListener(AdDisplayListener listener) { unit.Listener = listener == null ? null : new Action<string, string>(listener); }
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string state, string tag);
        static AdUnit unit = new AdUnit("incentivized", "incentivized_result_complete");

        public static void Fetch() { unit.Fetch(); }
        public static bool IsAvailable() { return unit.IsAvailable; }
        public static void Show() { unit.Show(); }
        public static void SetDisplayListener(AdDisplayListener listener) { unit.Listener = listener == null ? null : new Action<string, string>(listener); }
    }

    public static class HZVideoAd
    {
        static AdUnit unit = new AdUnit("video", "hide");

        public static void Fetch() { unit.Fetch(); }
        public static bool IsAvailable() { return unit.IsAvailable; }
        public static void Show() { unit.Show(); }
    }

    public class HZBannerShowOptions
    {
        public const string POSITION_TOP = "top";
        public const string POSITION_BOTTOM = "bottom";
        public string Position = POSITION_BOTTOM;
    }

    public static class HZBannerAd
    {
        public delegate void AdDisplayListener(string state, string tag);
        static AdDisplayListener listener;

        public static bool Shown { get; private set; }
        public static string Position { get; private set; }

        public static void ShowWithOptions(HZBannerShowOptions options)
        {
            Position = options?.Position ?? HZBannerShowOptions.POSITION_BOTTOM;
            Debug.Log("[Heyzap] banner shown at the " + Position);
            if (!Shown) Engine.Later(() => listener?.Invoke("loaded", "default"));
            Shown = true;
        }

        public static void Hide() { Shown = false; Debug.Log("[Heyzap] banner hidden"); }
        public static void Destroy() { Shown = false; Debug.Log("[Heyzap] banner destroyed"); }
        public static void SetDisplayListener(AdDisplayListener displayListener) { listener = displayListener; }
    }
}
