/*
 * Sends one named event to up to three analytics backends: Unity Analytics and PlayFab each behind
 * a flag in AnalyticsConfig, Firebase on every call. Custom picks a branch on whether parameters
 * were given, and both branches reach PlayFab through GenerateSlug, which turns the free-text
 * event name into a lowercase, underscore-joined name.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using ClientModels = PlayFab.ClientModels;
using PlayFab;
using Firebase.Analytics;

public class AnalyticsManager
{
    public static void Custom(string message, Dictionary<string, object> customParams = null, AnalyticsConfig config = null)
    {
        // A missing config means the defaults, so every backend is enabled.
        if (config == null)
        {
            config = new AnalyticsConfig();
        }

        if (customParams != null)
        {
            //Log analytics to unity
            if (config.Unity)
            {
                UnityEngine.Analytics.AnalyticsEvent.Custom(message, customParams);
            }

            //Log analytics to firebase
            List<Parameter> CustomParams = new List<Parameter>();
            // Firebase receives parameters only when there are ten or fewer; with eleven or more
            // the event is still logged to Firebase, with an empty parameter array. Each value is
            // sent as its ToString text.
            if (customParams.Count <= 10)
            {
                foreach (KeyValuePair<string, object> param in customParams)
                {
                    CustomParams.Add(new Parameter(param.Key, param.Value.ToString()));
                }
            }


            FirebaseAnalytics.LogEvent(message, CustomParams.ToArray());
            if (config.PlayFab)
            {
                //Log analytics to playfab
                try
                {
                    string slug = GenerateSlug(message);
                    ClientModels.WriteClientPlayerEventRequest request = new ClientModels.WriteClientPlayerEventRequest
                    {
                        EventName = slug,
                        Body = customParams
                    };
                    // Result and error callbacks are null, so the outcome of the request is not
                    // observed here; the catch only covers exceptions raised while building or
                    // sending it.
                    PlayFabClientAPI.WritePlayerEvent(request, null, null, null);
                }
                catch (Exception exception)
                {
                    UnityEngine.Debug.LogWarning(">>>>>>>>>> Failed to playfab event : " + exception.Message);
                }
            }
        }
        else
        {
            //Log analytics to unity
            if (config.Unity)
            {
                UnityEngine.Analytics.AnalyticsEvent.Custom(message);
            }
            //Log analytics to firebase
            FirebaseAnalytics.LogEvent(message);
            if (config.PlayFab)
            {
                //Log analytics to playfab
                try
                {
                    string slug = GenerateSlug(message);
                    ClientModels.WriteClientPlayerEventRequest request = new ClientModels.WriteClientPlayerEventRequest
                    {
                        EventName = slug,
                        Body = customParams
                    };
                    PlayFabClientAPI.WritePlayerEvent(request, null, null, null);
                }
                catch (Exception exception)
                {
                    UnityEngine.Debug.LogWarning(">>>>>>>>>> Failed to playfab event : " + exception.Message);
                }
            }
        }
    }

    /// <summary>
    /// Example: "Player Won! Level 3" is lowercased, loses the "!", keeps single spaces, is under
    /// 45 characters and becomes "player_won_level_3". Whitespace is collapsed and trimmed before
    /// the cut so the 45-character limit counts real characters, and trimmed again after it so a
    /// cut at a space leaves no trailing underscore.
    /// </summary>
    public static string GenerateSlug(string phrase)
    {
        string str = phrase.ToLower();
        str = Regex.Replace(str, @"[^a-z0-9\s_]", "");
        str = Regex.Replace(str, @"\s+", " ").Trim();
        str = str.Substring(0, str.Length <= 45 ? str.Length : 45).Trim();
        str = Regex.Replace(str, @"\s", "_");
        return str;
    }
}

public class AnalyticsConfig
{
    public bool PlayFab = true;
    public bool Unity = true;
}
