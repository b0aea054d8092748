/*
 * Logs the player into PlayFab and keeps the resulting PlayFab ID and session ticket in static
 * fields for other code to read. Authenticate reads the stored auth type from PlayerPrefs, turns
 * None into Silent, and Silent runs SilentlyAuthenticate. That method logs in with a remembered
 * custom ID when remember-me is on and an ID is stored, and otherwise with the Android device ID,
 * creating an account if needed. The device-ID path reports to a per-call callback when one is
 * given and otherwise to the static events, and display-name updates report through their own
 * events. Login preferences live in PlayerPrefs under fixed keys, so they persist between
 * launches.
 */
using UnityEngine;
using System;
using PlayFab;
using PlayFab.ClientModels;

public class PlayFabAuthService : Singleton<PlayFabAuthService>
{
    /// <summary>
    /// Passed as InfoRequestParameters to both login requests, so it sets what extra player data
    /// PlayFab returns with a login.
    /// </summary>
    public GetPlayerCombinedInfoRequestParams InfoRequestParams;
    public bool ForceLink;

    /// <summary>
    /// Set by both successful login paths, and IsLinkedAccount's setter stores whatever this holds
    /// at the time it is called.
    /// </summary>
    public static string _playFabId;
    private static string _sessionTicket;
    private static string _isLoggedIn;
    private const string _AccountCreatedKey = "AccountID";
    private const string _AccountUsernameKey = "AccountUsername";
    private const string _LoginRememberKey = "PlayFabLoginRemember";
    private const string _PlayFabRememberMeIdKey = "PlayFabIdPassGuid";
    private const string _PlayFabAuthTypeKey = "PlayFabAuthType";

    public static event DisplayAuthenticationEvent OnDisplayAuthentication;
    public static event LoginSuccessEvent OnLoginSuccess;
    public static event UserNameSuccessEvent OnUserNameSuccess;
    public static event UserNameFailedEvent OnUserNameFailedEvent;
    public static event PlayFabErrorEvent OnPlayFabError;

    public string Username { get; set; }
    public static string PlayFabId { get { return _playFabId; } }
    public static string SessionTicket { get { return _sessionTicket; } }
    public static string IsLoggedIn { get { return _isLoggedIn; } }
    public static bool IsLinkedAccount
    {
        // True when any non-empty string is stored under the account key; the setter writes the
        // current PlayFab ID, or an empty string for false.
        get { return (PlayerPrefs.GetString(_AccountCreatedKey, "") != "") ? true : false; }
        set { PlayerPrefs.SetString(_AccountCreatedKey, value ? _playFabId : ""); }
    }
    public bool askForUserName = false;
    public bool isWaitingForLogin = false;

    /// <summary>
    /// Set to true only by the device-ID login success; the custom-ID path does not change it.
    /// </summary>
    public static bool LoggedIn = false;

    public static string AccountUsername
    {
        get { return PlayerPrefs.GetString(_AccountUsernameKey, ""); }
        set { PlayerPrefs.SetString(_AccountUsernameKey, value); }
    }
    public static bool IsAccountUsernameSet
    {
        get { return (PlayerPrefs.GetString(_AccountUsernameKey, "") != "") ? true : false; }
    }

    public string DisplayName { get; set; }

    public string PlayFabUserID { get; set; }

    public bool RememberMe
    {
        // Stored as an int: any nonzero value reads as true, and a missing key reads as false.
        get { return PlayerPrefs.GetInt(_LoginRememberKey, 0) != 0 ? true : false; }
        set { PlayerPrefs.SetInt(_LoginRememberKey, value ? 1 : 0); }
    }

    public Authtypes AuthType
    {
        // Stored as the enum's int value; with no stored key it reads as None, which Authenticate
        // turns into Silent.
        get { return (Authtypes)PlayerPrefs.GetInt(_PlayFabAuthTypeKey, (int)Authtypes.None); }
        set { PlayerPrefs.SetInt(_PlayFabAuthTypeKey, (int)value); }
    }
    private string RememberMeId
    {
        get { return PlayerPrefs.GetString(_PlayFabRememberMeIdKey, ""); }
        set
        {
            // A null or empty value is replaced by a fresh GUID, so assigning empty creates a new
            // ID rather than clearing it.
            string id = String.IsNullOrEmpty(value) ? System.Guid.NewGuid().ToString() : value;
            PlayerPrefs.SetString(_PlayFabRememberMeIdKey, id);
        }
    }

    public void ClearRememberMe()
    {
        // With both keys gone RememberMe reads false, so the next silent login takes the device-ID
        // path.
        PlayerPrefs.DeleteKey(_LoginRememberKey);
        PlayerPrefs.DeleteKey(_PlayFabRememberMeIdKey);
    }

    private void Awake()
    {
        // Keeps this object across scene loads so the same instance stays usable after scene
        // changes.
        DontDestroyOnLoad(this.gameObject);
    }


    /// <summary>
    /// Initiate all authentications and call appropriate callbacks
    /// </summary>

    public void Authenticate(Authtypes authType)
    {
        // Saves the type first, so the parameterless overload and later launches read the same
        // value from PlayerPrefs.
        AuthType = authType;
        Authenticate();
    }

    public void Authenticate()
    {

        var auth = AuthType;
        Debug.Log("Authenticate Called with AuthType: " + auth);
        // Only None and Silent are handled; any other stored type logs the call and does nothing
        // more.
        switch (auth)
        {
            case Authtypes.None:
                {

                    // Saves Silent and calls back in once; that pass takes the Silent case, and
                    // later launches skip this step because Silent is now stored.
                    Authenticate(Authtypes.Silent);
                    break;
                }
            case Authtypes.Silent:
                {
                    Debug.Log("Silent Login");
                    SilentlyAuthenticate();
                    break;
                }
        }

    }

    public void UpdateDisplayName()
    {
        Debug.Log("!!! updating  DisplayName: " + Username);

        // AccountUsername is written only after PlayFab accepts the name, so IsAccountUsernameSet
        // stays false after a failed update.
        PlayFab.PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest
        {
            DisplayName = Username
        }, result =>
        {
            AccountUsername = Username;

            OnUserNameSuccess.Invoke(result);
        }, error =>
        {
            Debug.Log("!!! Failed To save DisplayName: " + error.ErrorMessage);
            OnUserNameFailedEvent.Invoke(error);
        });

    }



    private void AuthenticateFacebook()
    {

    }


    private void AuthenticateGooglePlayGames()
    {

    }

    private void AuthenticateSteam()
    {

    }

    public void SilentlyAuthenticate(Action<LoginResult> callback = null)
    {
        // The remembered path needs both the flag and a stored ID; if either is missing, login
        // falls back to the Android device ID.
        if (RememberMe && !string.IsNullOrEmpty(RememberMeId))
        {
            Debug.Log(" >> SilentlyAuthenticate USer Already Created ID");
            // This path reports only through OnLoginSuccess and OnPlayFabError; the callback
            // argument is not called here.
            PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest
            {
                TitleId = PlayFabSettings.TitleId,
                CustomId = RememberMeId,
                InfoRequestParameters = InfoRequestParams
            },
            result =>
            {
                // The ID and ticket are stored before listeners run, so handlers can read
                // PlayFabId and SessionTicket.
                _playFabId = result.PlayFabId;
                _sessionTicket = result.SessionTicket;


                if (OnLoginSuccess != null)
                {

                    Debug.Log(">> SilentlyAuthenticate User Login Success " + result);

                    OnLoginSuccess.Invoke(result);
                }
                else
                {
                    Debug.Log(">> SilentlyAuthenticate User login failure " + result);
                }
            },
             error =>
             {
                 if (OnPlayFabError != null)
                     OnPlayFabError.Invoke(error);
             });
        }
        else
        {
            Debug.Log("Waiting for login..");

            // Marks a login in progress; both the success and the error handler reset it.
            isWaitingForLogin = true;
            // Reads Android's secure ANDROID_ID setting through JNI, using the current Unity
            // activity's content resolver, so this branch needs an Android player.
            AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
            AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");
            String android_id = secure.CallStatic<String>("getString", contentResolver, "android_id");

            // CreateAccount is true, so a device PlayFab does not know gets a new account instead
            // of an error.
            PlayFabClientAPI.LoginWithAndroidDeviceID(new LoginWithAndroidDeviceIDRequest()
            {
                TitleId = PlayFabSettings.TitleId,
                AndroidDevice = SystemInfo.deviceModel,
                OS = SystemInfo.operatingSystem,
                AndroidDeviceId = android_id,
                CreateAccount = true,
                InfoRequestParameters = InfoRequestParams
            }, result =>
            {
                Debug.Log("Login Complete");
                isWaitingForLogin = false;
                _playFabId = result.PlayFabId;
                _sessionTicket = result.SessionTicket;

                LoggedIn = true;

                // A supplied callback takes priority: when one is given, OnLoginSuccess is not
                // raised.
                if (callback == null && OnLoginSuccess != null)
                {
                    OnLoginSuccess.Invoke(result);
                }
                else if (callback != null)
                {
                    callback.Invoke(result);
                }
                else if (OnLoginSuccess == null)
                {
                    Debug.Log("No Callbacks for login!");
                }
            },
            error =>
           {
               isWaitingForLogin = false;
               // Without a callback the error goes to OnPlayFabError if anything subscribed; with
               // a callback, the callback receives null and the error report is logged.
               if (callback == null
               && OnPlayFabError != null)
                   OnPlayFabError.Invoke(error);
               else
               {
                   callback?.Invoke(null);

                   Debug.LogError(error.GenerateErrorReport());
               }
           });
        }

    }

    public void UnlinkSilentAuth()
    {

        // Logs in through the silent flow first, then inside its callback unlinks this device's
        // Android ID from the account; null handlers mean the unlink result and any error are not
        // reported.
        SilentlyAuthenticate((loginResult) =>
        {

            AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
            AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");
            String android_id = secure.CallStatic<String>("getString", contentResolver, "android_id");
            PlayFabClientAPI.UnlinkAndroidDeviceID(new UnlinkAndroidDeviceIDRequest()
            {
                AndroidDeviceId = android_id,
            }, null, null);
        });

    }

    /// <summary>
    /// Builds a string of length decimal digits, each drawn from 0 to 9; length 4 could give
    /// "0372", and zero or a negative length gives an empty string.
    /// </summary>
    public string RandomDigits(int length)
    {

        var random = new System.Random();
        string s = string.Empty;
        for (int i = 0; i < length; i++)
            s = String.Concat(s, random.Next(10).ToString());

        return s;
    }

    /// <summary>
    /// Delegate types for the static events above; subscribers must match these signatures.
    /// </summary>
    public delegate void DisplayAuthenticationEvent();

    public delegate void LoginSuccessEvent(LoginResult success);

    public delegate void UserNameSuccessEvent(UpdateUserTitleDisplayNameResult success);
    public delegate void UserNameFailedEvent(PlayFabError error);

    public delegate void PlayFabErrorEvent(PlayFabError error);
}
