/*
 * Holds app-wide state: a static config object that each constructor call replaces, a full-version
 * flag kept in ObscuredPrefs and a session counter kept in PlayerPrefs.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class DynamicData
{
    public static EVRALIX.Config Config;

    public DynamicData()
    {
        Config = new EVRALIX.Config();
    }

    public static bool FullVersion { get => ObscuredPrefs.GetBool("FullVersion", false); set => ObscuredPrefs.SetBool("FullVersion", value); }
    public static int SessionCount { get => PlayerPrefs.GetInt("total_sessions", 0); set => PlayerPrefs.SetInt("total_sessions", value); }
}
