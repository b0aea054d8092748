/*
 * Holds a shared message for when a reward video cannot be shown.
 */
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.Networking;

public class GlobalStrings
{
    public const string NOTIFICATION_REWARDVIDEO_FAILED = "Reward video not ready. Please try again after some time";
}
