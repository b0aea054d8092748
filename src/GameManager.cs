/*
 * Coordinates an AR fireworks scene: it anchors a play area to the first detected AR plane,
 * switches between play, draw, mandala, tutorial and shop modes, records the screen to video, and
 * spawns pooled fireworks at the point the screen centre is aimed at. Mode changes go through the
 * CurrentGameMode property, whose setter updates UI and tools in OnGameModeChanged and then stops
 * any running recording. Recording state goes through RecordingStatus, whose setter starts or
 * tears down the recorders and the on-screen timer. Firework counts come from ObjectPooler.current
 * and are pushed to UI through OnFireworkCountChanged after each spawn, capacity change or shop
 * close.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR.ARFoundation;
using UnityEngine.SceneManagement;
using TMPro;
using NatCorderU.Core;
using NatCorderU.Core.Clocks;
using NatCorderU.Core.Recorders;
using NatShareU;
using UnityEngine.Networking;
using UnityEngine.UI.ProceduralImage;
using EVRALIX;


public class GameManager : MonoBehaviour
{
    #region fields
    /// <summary>
    /// Static handle to the first GameManager that wakes; Awake never replaces it with a later
    /// instance.
    /// </summary>
    public  static GameManager current;

    /// <summary>
    /// PlayerPrefs key; an absent key reads as 1, meaning the app has not been launched before.
    /// </summary>
    private const string FIRST_LAUNCH = "first_launch";

    [SerializeField] private List<GameObject> _christmasObjects = new List<GameObject>();

    private GameMode _currentGameMode;
    /// <summary>
    /// Only PlayMode, DrawMode and MandalaMode have their own case in OnGameModeChanged;
    /// TutorialMode and ShopMode just get the shared non-play handling that hides the lighter and
    /// inventory.
    /// </summary>
    private enum GameMode
    {
        PlayMode,
        DrawMode,
        MandalaMode,
        TutorialMode,
        ShopMode
    }
    [SerializeField] private Text _modePanelText;
    [SerializeField] private GameObject _backButton;
    [SerializeField] private SideOptionsSlider _sideOptionsSlider;
    [SerializeField] private LighterDrawer _lighterDrawer;
    [SerializeField] private MandalaGenerator _mandalaGenerator;
    [SerializeField] private GameObject _lighter;
    [SerializeField] private GameObject _inventoryPanel;
    [SerializeField] private GameObject _messagePanel;
    [SerializeField] private GameObject _shopPanel;
    [SerializeField] private GameObject _progressBar;
    [SerializeField] private TMP_Text _recordTimeText;
    [SerializeField] private Animator _recordButtonAnimator;
    [SerializeField] private Animator _recordMessageAnimator;
    [SerializeField] private GameObject _watermark;

    private RecordStatus _recordStatus;
    private enum RecordStatus
    {
        Idle,
        Recording,
    }
    [SerializeField] private ARSession _arSession;
    [SerializeField] private ARSessionOrigin _arSessionOrigin;
    [SerializeField] private ARPlaneManager _arPlaneManager;
    [SerializeField] private ARPointCloudManager _arPointCloudManager;
    /// <summary>
    /// Plane the play area is positioned on; its removed event is watched so that losing it resets
    /// the scene, and RecentrePlane can swap it for another plane.
    /// </summary>
    private ARPlane _firstDetectedPlane;
    /// <summary>
    /// Reused buffer filled by ARSessionOrigin.Raycast in RecentrePlane.
    /// </summary>
    List<ARRaycastHit> _arHitResults = new List<ARRaycastHit>();
    [SerializeField] private Camera _renderCamera;
    [SerializeField] private GameObject _playArea;
    [SerializeField] private GameObject _objectHolder;
    [SerializeField] private GameObject _groundplaneHelpAnimation;
    [SerializeField] private GameObject _groundPlaneDrawing;
    [SerializeField] private GameObject _tutorialPrefab;
    [SerializeField] private TutorialHandler _tutorialHandler;

    /// <summary>
    /// Added to the raycast hit point when placing a firework.
    /// </summary>
    [SerializeField] private Vector3 _spawnOffset = Vector3.zero;
    [SerializeField] private List<GameObject> _tutorialDisableObjects = new List<GameObject>();

    /// <summary>
    /// Remembers whether the user wants the lighter shown, so returning to PlayMode restores it
    /// only when it was on.
    /// </summary>
    private bool _lighterActive = true;

    /// <summary>
    /// Handle to the running timer coroutine, kept so the Idle branch can stop it.
    /// </summary>
    private Coroutine _incrementTimeRoutine;

    public delegate void FireworksCountEvent(string fireworkID, int count);
    public event FireworksCountEvent OnFireworkCountChanged;
    public delegate void FireworksLockEvent(string fireworkID, bool lockStatus);
    public event FireworksLockEvent OnFireworkLockStatusChanged;

    CameraRecorder videoRecorder;
    AudioRecorder audioRecorder;

    /// <summary>
    /// Seconds elapsed in the current recording, reset to 0 each time IncrementRecordTime starts.
    /// </summary>
    int _currentTime = 0;

    #endregion fields

    #region properties
    private GameMode CurrentGameMode
    {
        get { return _currentGameMode; }
        // Every assignment runs the mode handling, even when the value is unchanged, and any
        // assignment during a recording stops that recording after the new mode is applied.
        set {
            _currentGameMode = value;
            OnGameModeChanged(value);
            if(RecordingStatus == RecordStatus.Recording)
            {
                ToggleRecording();
            }
        }
    }
    private RecordStatus RecordingStatus
    {
        get { return _recordStatus; }
        // Every assignment runs OnRecordingStatusChanged, so Start's assignment of Idle also
        // resets the watermark, button animation and timer text.
        set {
            _recordStatus = value;
            OnRecordingStatusChanged(_recordStatus);
        }
    }
    #endregion properties
    
    #region lifecycle methods
    private void Awake()
    {
        // A second instance still runs the rest of Awake, but current keeps pointing at the first.
        if(current == null)
            current = this;
        _tutorialPrefab.SetActive(false);
        // Matching the main camera's field of view keeps whatever the render camera draws aligned
        // with the AR view.
        _renderCamera.fieldOfView = Camera.main.fieldOfView;
        _playArea.gameObject.SetActive(false);
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }
    private void Start()
    {
        _progressBar.gameObject.SetActive(false);
        _arPlaneManager.planeAdded += OnPlaneAdded;
        _groundplaneHelpAnimation.SetActive(true);
        _groundPlaneDrawing.SetActive(false);
        _messagePanel.SetActive(true);
        // Recording state is set before the mode because the CurrentGameMode setter reads
        // RecordingStatus.
        RecordingStatus = RecordStatus.Idle;
        // OnGameModeChanged reads _mandalaGenerator.enabled and _lighterDrawer.enabled without
        // null checks, so both must be assigned by the time this runs.
        CurrentGameMode = GameMode.PlayMode;
        if(_lighterDrawer != null)
        {
            _lighterDrawer.enabled = false;
        }
        
        if(_mandalaGenerator != null)
        {
            _mandalaGenerator.enabled = false;
        }
        
        StartCoroutine(WaitForCountEventSubscription());
        // The null-conditional chain means a missing config or features block counts as recording
        // disabled, hiding the record button.
        if(DynamicData.Config?.Features?.recording_enabled == true){
            _recordButtonAnimator.gameObject.transform.parent.gameObject.SetActive(true);
        }else{
            _recordButtonAnimator.gameObject.transform.parent.gameObject.SetActive(false);
        }
        // May switch straight into TutorialMode, replacing the PlayMode just set.
        if (CheckFirstLaunch()){
            StartFirstLaunchTutorial();
        }

        UserAccountManager.Instance.OnConfigSynced += OnConfigSynced;
        // Applied once right away so the button matches the config already loaded, and again on
        // each later sync.
        OnConfigSynced();
    }
    private void OnDestroy()
    {
        // Unsubscribes only if a UserAccountManager can still be found while this object is being
        // destroyed.
        UserAccountManager userAccountManager = FindObjectOfType<UserAccountManager>();
        if (userAccountManager != null)
            userAccountManager.OnConfigSynced -= OnConfigSynced;
    }
    IEnumerator RequestPermission()
    {
        yield return  Application.RequestUserAuthorization(UserAuthorization.Microphone);
        if(Application.HasUserAuthorization(UserAuthorization.Microphone)){
            Debug.Log("Mic Permission Available");
        }else{
            Debug.Log("Mic Permission Not Available");
        }
    }
    void OnConfigSynced()
    {
        if(DynamicData.Config?.Features?.recording_enabled == true){
            _recordButtonAnimator.gameObject.transform.parent.gameObject.SetActive(true);
        }else{
            _recordButtonAnimator.gameObject.transform.parent.gameObject.SetActive(false);
        }
    }
    private void UpdateRecordButtonStatus()
    {
    }
    bool CheckFirstLaunch()
    {
        // Returns true once: the flag is written as 0 on that first call, so later launches read
        // 0.
        if(PlayerPrefs.GetInt(FIRST_LAUNCH, 1)==1)
        {
            PlayerPrefs.SetInt(FIRST_LAUNCH, 0);
            return true;
        }
        return false;
    }
    #endregion lifecycle methods

    #region ar methods
    private void OnPlaneAdded(ARPlaneAddedEventArgs obj)
    {
        // Only the first plane added while the play area is inactive is used; later planes are
        // ignored until OnFirstPlaneRemoved deactivates it.
        if(!_playArea.activeInHierarchy)
        {
            _groundplaneHelpAnimation.SetActive(false);
            _groundPlaneDrawing.SetActive(true);
            _messagePanel.SetActive(false);
            _firstDetectedPlane = obj.plane;
            _firstDetectedPlane.removed += OnFirstPlaneRemoved;
            _playArea.SetActive(true);
            _playArea.transform.position = _firstDetectedPlane.transform.position;
            // Parenting under the trackables parent keeps the play area in the same space as the
            // detected planes as the session origin moves.
            _playArea.transform.parent = _arSessionOrigin.trackablesParent;
            // Turns the play area so its up axis matches the plane's normal.
            _playArea.transform.up = _firstDetectedPlane.normal;
        }
    }
    /// <summary>
    /// Undoes OnPlaneAdded and brings back the help animation and message, so the next added plane
    /// places the play area again.
    /// </summary>
    private void OnFirstPlaneRemoved(ARPlane obj)
    {
        _playArea.SetActive(false);
        _playArea.transform.position = Vector3.zero;
        _playArea.transform.parent = null;
        _groundplaneHelpAnimation.SetActive(true);
        _groundPlaneDrawing.SetActive(false);
        _messagePanel.SetActive(true);
    }
    #endregion ar methods

    #region recentre
    public void RecentrePlane()
    {
        // Ray through the centre of the viewport, where the user is aiming.
        var ray = Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0.5f));

        // When nothing is hit the plane and position stay as they were, but the mandala centre
        // below is still reset.
        if(_arSessionOrigin.Raycast(ray, _arHitResults, UnityEngine.Experimental.XR.TrackableType.PlaneWithinPolygon, 5.0f))
        {
            var hit = _arHitResults[0];
            var planeHit = _arPlaneManager.TryGetPlane(hit.trackableId) as ARPlane;
            // The removal handler moves from the old plane to the new one, so only the plane
            // currently in use can reset the scene.
            _firstDetectedPlane.removed -= OnFirstPlaneRemoved;
            _firstDetectedPlane = planeHit;
            _firstDetectedPlane.removed += OnFirstPlaneRemoved;
            // Only the position follows the new plane; the parent and orientation set in
            // OnPlaneAdded are left as they are.
            _playArea.transform.position = _firstDetectedPlane.transform.position;
        }
        if(_mandalaGenerator.enabled)
        {
            _mandalaGenerator.ResetCenter();
        }
    }
    #endregion recentre
    
    #region lighter
    public void ToggleLighter()
    {
        // The flag is flipped even outside PlayMode, where the lighter is hidden;
        // OnGameModeChanged then uses it when play resumes.
        _lighterActive = !_lighterActive;
        if(_lighterActive)
        {
            _lighter.SetActive(true);
        }else{
            _lighter.SetActive(false);
        }
    }
    #endregion lighter
    private void OnGameModeChanged(GameMode mode)
    {
        if(mode != GameMode.PlayMode)
        {
            // The lighter is hidden only if it was on; _lighterActive keeps the user's choice for
            // the return to PlayMode.
            if(_lighterActive)
            {
                _lighter.SetActive(false);
            }
            _inventoryPanel.SetActive(false);
            if(mode == GameMode.MandalaMode || mode == GameMode.DrawMode)
            {
                _backButton.SetActive(true);
            }
        }

        switch(mode){
            case GameMode.PlayMode:
                _modePanelText.text = "Play Mode";
                AnalyticsManager.Custom("in_play_mode");
                _backButton.SetActive(false);
                if(_lighterActive)
                {
                    _lighter.SetActive(true);
                }
                _inventoryPanel.SetActive(true);
                if(_mandalaGenerator.enabled == true)
                {
                    _mandalaGenerator.enabled = false;
                }
                if(_lighterDrawer.enabled == true)
                {
                    // The drawn line is cleared before the drawer is disabled, so leaving draw
                    // mode never leaves a line behind.
                    ResetDrawnLine();
                    _lighterDrawer.enabled = false;
                }
            break;
            case GameMode.DrawMode:
                _modePanelText.text = "Draw Mode";
                AnalyticsManager.Custom("in_draw_mode");
                if(_lighterDrawer.enabled == false)
                {
                    _lighterDrawer.enabled = true;
                }
            break;
            case GameMode.MandalaMode:
                _modePanelText.text = "Mandala Mode";
                AnalyticsManager.Custom("in_mandala_mode");
                if(_mandalaGenerator.enabled == false)
                {
                    _mandalaGenerator.enabled = true;
                    // Centre reset only when the generator is switched on here, not when it was
                    // already running.
                    _mandalaGenerator.ResetCenter();
                }
            break;
        }
    }
    #region event handling
    IEnumerator WaitForCountEventSubscription()
    {
        // Polls every 0.1 seconds and keeps polling for as long as no handler is attached, then
        // pushes the current active counts once so a late subscriber starts in sync.
        while(OnFireworkCountChanged == null)
        {
            yield return new WaitForSeconds(0.1f);
        }
        foreach (KeyValuePair<string, int> pair in ObjectPooler.current.GetCurrentActiveFireworksQuantity())
        {
           OnFireworkCountChanged.Invoke(pair.Key, pair.Value);
        }
        yield return null;
    }    
    #endregion event handling

    #region tutorial scene
    void StartFirstLaunchTutorial()
    {
        // Switching to TutorialMode hides the lighter and inventory and stops any recording before
        // the tutorial objects are shown.
        CurrentGameMode = GameMode.TutorialMode;
        Debug.Log("First launch tutorial");

        foreach(var obj in _tutorialDisableObjects)
        {
            obj.SetActive(false);
        }
        _tutorialPrefab.gameObject.SetActive(true);
        // The first-launch tutorial starts at step 0, while LaunchTutorialScene starts it at step
        // 2.
        _tutorialHandler.StartTutorial(0);
    }
    public void LaunchTutorialScene()
    {
        CurrentGameMode = GameMode.TutorialMode;

        foreach(var obj in _tutorialDisableObjects)
        {
            obj.SetActive(false);
        }
        _tutorialPrefab.gameObject.SetActive(true);
        _tutorialHandler.StartTutorial(2);
    }
    public void StopTutorialScene()
    {
        CurrentGameMode = GameMode.PlayMode;

        foreach(var obj in _tutorialDisableObjects)
        {
            obj.SetActive(true);
        }
        _tutorialPrefab.SetActive(false);
        // The AR components are re-enabled only if they are off, so whatever was turned off while
        // the tutorial ran is restored.
        if(!_arSession.enabled)
            _arSession.enabled = true;
        if(!_arSessionOrigin.enabled)
            _arSessionOrigin.enabled = true;
        if(!_arPlaneManager.enabled)
            _arPlaneManager.enabled = true;
        if(!_arPointCloudManager.enabled)
            _arPointCloudManager.enabled = true;
        // A parent on the play area means a plane was already found, so the scanning prompt stays
        // hidden.
        if(_playArea.transform.parent != null)
        {
            _groundplaneHelpAnimation.SetActive(false);
            _groundPlaneDrawing.SetActive(true);
            _messagePanel.SetActive(false);
        }
        // Pushes the firework counts again, since the UI may have been inactive during the
        // tutorial.
        StartCoroutine(WaitForCountEventSubscription());
    }
    #endregion tutorial scene

    #region loadscene
    IEnumerator LoadScene()
    {
        // Loads build index 1 in the background and shows the progress bar until loading finishes.
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(1);
        _progressBar.gameObject.SetActive(true);
        while(!asyncLoad.isDone)
        {
            yield return null;
        }
    }
    #endregion loadscene

    #region recording
    public void ToggleRecording()
    {
        switch (RecordingStatus)
        {
            case RecordStatus.Idle:
                RecordingStatus = RecordStatus.Recording;
                AnalyticsManager.Custom("recording_start");
                NotificationManager.Instance.ShowToast("Recording started");
                break;
            case RecordStatus.Recording:
                // The elapsed-time text is logged before RecordingStatus becomes Idle, because the
                // Idle handling resets it to "00:00".
                AnalyticsManager.Custom("recording_idle", new Dictionary<string, object>{
                    {"record_time:", _recordTimeText.text}
                    });
                NotificationManager.Instance.ShowToast("Recording Stopped. Saving..");
                RecordingStatus = RecordStatus.Idle;
                break;
        }
    }
    private void OnRecordingStatusChanged(RecordStatus status)
    {
        switch(status)
        {
            case RecordStatus.Idle:
                // Stops the timer, which otherwise loops forever.
                if(_incrementTimeRoutine != null)
                    StopCoroutine(_incrementTimeRoutine);
                
                _watermark.SetActive(false);
                _recordButtonAnimator.SetBool("play", false);
                // Teardown runs only when both recorders exist; StopRecording finishes the file
                // that is handed to the OnVideo callback given to StartRecording.
                if(videoRecorder != null && audioRecorder != null){
                videoRecorder.Dispose();
                audioRecorder.Dispose();
                NatCorder.StopRecording();
                }
                _recordTimeText.text = "00:00";
                _recordTimeText.gameObject.SetActive(false);
            break;
            case RecordStatus.Recording:
                _watermark.SetActive(true);
                _recordButtonAnimator.SetBool("play", true);
                // Audio and video share one clock so their timestamps line up in the output.
                var clock = new RealtimeClock();
                var listener = Camera.main.GetComponent<AudioListener>();
                // Create the recorders
                audioRecorder = AudioRecorder.Create(listener, clock);
                videoRecorder = CameraRecorder.Create(Camera.main, clock);
                // Start recording
                var settingsVideo = 1280 * Screen.height / Screen.width;
                NatCorder.StartRecording(Container.MP4, new VideoFormat(1280, settingsVideo, 30, 5909760, 3),AudioFormat.Unity, OnVideo);
                _recordTimeText.text = "00:00";
                _recordTimeText.gameObject.SetActive(true);
                _incrementTimeRoutine = StartCoroutine(IncrementRecordTime());
                break;
        }
    }
        /// <summary>
        /// Saves the finished video to the camera roll, then opens the share sheet for the same
        /// file.
        /// </summary>
        void OnVideo (string path) {NatShare.SaveToCameraRoll(path, "", true);NatShare.Share(path);}
    private void DisableRecordMessage()
    {
        _recordMessageAnimator.gameObject.SetActive(false);
    }
    /// <summary>
    /// Shows 0 seconds right away, then adds one each real-time second, so Time.timeScale has no
    /// effect on the count.
    /// </summary>
    IEnumerator IncrementRecordTime()
    {
        _currentTime = 0;
        while (true)
        {
            int[] convertedTime = ConvertSecondsToMinuteSecond(_currentTime);
            // The parts are joined without zero padding, so 65 seconds displays as "1:5".
            _recordTimeText.text = convertedTime[0] + ":" + convertedTime[1];
            yield return new WaitForSecondsRealtime(1);
            _currentTime += 1;
        }
    }

    /// <summary>
    /// Removes whole minutes by repeated subtraction: 125 becomes 65, then 5, returning {2, 5};
    /// negative input returns {0, sec}.
    /// </summary>
    int[] ConvertSecondsToMinuteSecond(int sec)
    {
        int secLeft = sec, min = 0;
        while (secLeft >= 60)
        {
            min++;
            secLeft -= 60;
        }
        return new[] { min, secLeft };
    }
    #endregion recording
    public void OnBackButtonPressed()
    {
        // The matching side panel is closed first, while CurrentGameMode still shows which one is
        // open.
        if(CurrentGameMode == GameMode.DrawMode)
        {
            _sideOptionsSlider.TriggerDrawPanel();
        }
        else if(CurrentGameMode == GameMode.MandalaMode)
        {
            _sideOptionsSlider.TriggerMandalaPanel();
        }
        if(CurrentGameMode != GameMode.PlayMode)
        {
            CurrentGameMode = GameMode.PlayMode;
        }
    }
    public bool AddFirecracker(FireworkConfig config, bool atCentre, Vector3 position)
    {
        Vector3 objectPosition = Vector3.zero;
        // Physics raycast from the render camera's viewport centre; with no hit the method returns
        // false before touching the pool.
        if(Physics.Raycast(_renderCamera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0.5f)), out RaycastHit hit))
        {
            objectPosition = hit.point;
        }else{
            return false;
        }
        // A null result means the pool has no object available for this ID, so nothing is spawned
        // and the call returns false.
        GameObject firework = ObjectPooler.current.getPooledObject(config.fireworkID);

        if(firework != null)
        {
            if(atCentre)
            {
                firework.transform.position = objectPosition + _spawnOffset;
            }
            else
            {
                firework.transform.position = objectPosition + _spawnOffset;
            }
            
            // Parented under the object holder, which sits in the play area hierarchy.
            firework.transform.parent = _objectHolder.transform;
            firework.gameObject.SetActive(true);

            // Once the firework is active, the updated counts for every firework ID go to
            // subscribers.
            if(OnFireworkCountChanged != null)
            {
                foreach (KeyValuePair<string, int> pair in ObjectPooler.current.GetCurrentActiveFireworksQuantity())
                {
                OnFireworkCountChanged.Invoke(pair.Key, pair.Value);
                }
            }
            
            return true;
        }
        return false;
    }
    public void RecheckFireworksQuantity()
    {
        if(OnFireworkCountChanged != null)
        {
            foreach (KeyValuePair<string, int> pair in ObjectPooler.current.GetCurrentActiveFireworksQuantity())
            {
               OnFireworkCountChanged.Invoke(pair.Key, pair.Value);
            }
        }
    }
    /// <summary>
    /// Capacity is changed in the pool first so that the counts sent afterwards reflect it.
    /// </summary>
    public void UpdateCurrentFireworkQuantity(string fireworkID, int count)
    {
        ObjectPooler.current.UpdatePoolCapacity(fireworkID, count);
        if(OnFireworkCountChanged != null)
        {
            foreach (KeyValuePair<string, int> pair in ObjectPooler.current.GetCurrentActiveFireworksQuantity())
            {
               OnFireworkCountChanged.Invoke(pair.Key, pair.Value);
            }
        }
    }
    /// <summary>
    /// Reads pool capacity, not the active counts that the count event sends.
    /// </summary>
    public int GetCurrentFireworkQunatity(string fireworkID)
    {
        return ObjectPooler.current.GetCurrentPoolCapacity()[fireworkID];
    }
    /// <summary>
    /// Only forwards to subscribers; no lock state is stored here.
    /// </summary>
    public void SetFireworkLockStatus(string fireworkID, bool lockStatus)
    {
        if(OnFireworkLockStatusChanged != null)
        {
            OnFireworkLockStatusChanged.Invoke(fireworkID, lockStatus);
        }
    }
    public void ToggleLineDrawMode()
    {
        if(_lighterDrawer != null)
        {
            // The drawer's enabled flag doubles as the draw-mode flag: enabled means leave for
            // play, otherwise enter draw mode.
            if(_lighterDrawer.enabled)
            {
                CurrentGameMode = GameMode.PlayMode;
            }else{
                CurrentGameMode = GameMode.DrawMode;
            }
        }
    }
    public void ResetDrawnLine()
    {
        if(_lighterDrawer != null)
        {
            _lighterDrawer.ResetLine();
        }
    }
    public void ToggleMandalaDrawMode()
    {
        if(_mandalaGenerator != null)
        {
            // Same pattern as ToggleLineDrawMode, using the mandala generator's enabled flag.
            if(_mandalaGenerator.enabled)
            {
                CurrentGameMode = GameMode.PlayMode;
            }else{
                CurrentGameMode = GameMode.MandalaMode;
            }
        }
    }
    public void ResetDrawnMandala()
    {
        if(_mandalaGenerator != null)
        {
            _mandalaGenerator.ResetMandala();
        }
    }
    public void ToggleShopMode()
    {
        // The shop panel's active state decides whether the shop is being closed or opened.
        if(_shopPanel.activeInHierarchy)
        {
            // On closing, the record button comes back only if the config allows recording.
            if(DynamicData.Config?.Features?.recording_enabled == true){
            _recordButtonAnimator.gameObject.transform.parent.gameObject.SetActive(true);
            }
            CurrentGameMode = GameMode.PlayMode;
            _shopPanel.SetActive(false);
            // Counts are pushed again once the shop closes and play mode is restored.
            RecheckFireworksQuantity();
        }else{
            // On opening, the record button is hidden, and the switch to ShopMode stops any
            // recording in progress.
            _recordButtonAnimator.gameObject.transform.parent.gameObject.SetActive(false);
            AnalyticsManager.Custom("in_shop_mode");
            CurrentGameMode = GameMode.ShopMode;
            _shopPanel.SetActive(true);
            // Each ProceduralImage under this object gets an Update call right after the panel has
            // been activated.
            foreach(ProceduralImage image in GetComponentsInChildren<ProceduralImage>())
            {
                image.Update();
            }
        }
    }
}
