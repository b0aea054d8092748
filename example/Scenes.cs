// The game's two scenes, built in code as the engine would load them: the launch scene (index 0)
// and the main scene (index 2). Each object is wired as the game's editor scene wires it.
using System;
using System.Collections.Generic;
using EVRALIX;
using NatCorderU.Examples;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;
using UnityEngine.XR.ARFoundation;
using static Build;

public static class Scenes
{
    public static void Register()
    {
        SceneManager.Register(0, BuildLaunch);
        SceneManager.Register(2, BuildMain);
    }

    /// <summary>Scene 0: the AR check with the logo, and the account manager that stays for the game.</summary>
    public static void BuildLaunch()
    {
        var session = Make("AR Session", null, typeof(ARSession)).GetComponent<ARSession>();
        var account = Make("UserAccountManager", null, typeof(UserAccountManager)).GetComponent<UserAccountManager>();
        account.PlayerConfig = Assets.Player;
        account.Fireworks = Assets.Fireworks;

        var canvas = Make("Launch Canvas", null, typeof(RectTransform)).transform;
        var check = Make("FirstLaunchCheck", null, typeof(FirstLaunchCheck)).GetComponent<FirstLaunchCheck>();
        var logo = Inactive(Make("Logo Effect", canvas));
        Particles("Logo Sparks", logo.transform, false, 1f);
        Particles("Logo Glow", logo.transform, false, 1.5f);
        var unsupported = Make("Unsupported Panel", canvas, typeof(RectTransform));
        Text("Unsupported Text", unsupported.transform, "This device does not support AR");
        Button("Play Store Button", unsupported.transform, check.OpenPlayStore);
        Button("Quit Button", unsupported.transform, check.Quit);
        Set(check,
            ("_arSession", session),
            ("_logoEffectObject", logo),
            ("_progressBar", Inactive(Make("Progress Bar", canvas, typeof(RectTransform)))),
            ("_unsupportedPanel", unsupported),
            ("_userAccountManager", account),
            ("_accountSyncMessage", Inactive(Make("Account Sync Message", canvas, typeof(RectTransform)))));
    }

    /// <summary>Scene 2: the AR play area, the game's UI and its managers.</summary>
    public static void BuildMain()
    {
        var game = Make("Game Manager", null, typeof(GameManager));
        var gm = game.GetComponent<GameManager>();
        var ui = Make("Canvas", game.transform, typeof(RectTransform)).transform;

        // AR: the session, the origin with its camera and managers.
        var session = Make("AR Session", null, typeof(ARSession)).GetComponent<ARSession>();
        var origin = Make("AR Session Origin", null, typeof(ARSessionOrigin), typeof(ARPlaneManager), typeof(ARPointCloudManager));
        var cameraObject = Make("Main Camera", origin.transform, typeof(Camera), typeof(AudioListener));
        cameraObject.tag = "MainCamera";
        cameraObject.transform.localPosition = new Vector3(0, 1.5f, 0);
        cameraObject.transform.localRotation = Quaternion.Euler(45, 0, 0);
        var mainCamera = cameraObject.GetComponent<Camera>();
        var renderCamera = Make("Render Camera", cameraObject.transform, typeof(Camera)).GetComponent<Camera>();
        renderCamera.fieldOfView = 50f;

        // The play area, placed on the first floor plane.
        var playArea = Make("Play Area", null);
        var floor = Make("Floor", playArea.transform, typeof(BoxCollider));
        floor.tag = "Plane";
        floor.GetComponent<BoxCollider>().size = new Vector3(20, 0, 20);
        var holder = Make("Object Holder", playArea.transform);
        var drawingPlane = Make("Drawing Plane", playArea.transform, typeof(MeshRenderer), typeof(BoxCollider));
        drawingPlane.GetComponent<MeshRenderer>().meshSize = new Vector3(4, 0, 4);
        drawingPlane.GetComponent<BoxCollider>().size = new Vector3(4, 0, 4);
        var mandala = Make("Mandala", playArea.transform);
        var mandalaLine = Make("Mandala Line", mandala.transform);
        Make("Line", mandalaLine.transform, typeof(LineRenderer));
        var mandalaGenerator = Make("Mandala Generator", playArea.transform, typeof(MandalaGenerator)).GetComponent<MandalaGenerator>();
        Set(mandalaGenerator, ("_drawingPlane", drawingPlane), ("_mandala", mandala), ("_initialLineObject", mandalaLine), ("_gradients", Gradients(3)));
        var autoMandala = Make("Automated Mandala", playArea.transform);
        var autoLine = Make("Automated Line", autoMandala.transform);
        Make("Line", autoLine.transform, typeof(LineRenderer));
        Set(autoMandala.AddComponent<AutomatedMandalaGenerator>(), ("_drawingPlane", drawingPlane), ("_mandala", autoMandala), ("_initialLineObject", autoLine));
        var groundDrawing = Make("Ground Plane Drawing", null, typeof(MeshRenderer));

        // Light drawing, the lighter and its flame.
        var drawer = Make("Lighter Drawer", null, typeof(LighterDrawer)).GetComponent<LighterDrawer>();
        Make("Line", drawer.transform, typeof(LineRenderer));
        Set(drawer, ("_camera", mainCamera), ("_gradients", Gradients(3)));
        var lighter = Make("Lighter", cameraObject.transform);
        Particles("Flame", lighter.transform, true).gameObject.AddComponent<ParticlesLighter>();

        // Screens and panels.
        var modePanel = Make("Mode Panel", ui, typeof(RectTransform));
        var modeText = Text("Mode Text", modePanel.transform);
        var messagePanel = Make("Message Panel", ui, typeof(RectTransform));
        Text("Message Text", messagePanel.transform, "Move your phone slowly to find the floor");
        var surfaceHint = Make("Surface Hint", ui, typeof(RectTransform), typeof(Animator));
        var progressBar = Make("Progress Bar", ui, typeof(RectTransform));
        var back = Button("Back Button", ui, gm.OnBackButtonPressed).gameObject;

        var side = Make("Side Panel", ui, typeof(RectTransform), typeof(Animator), typeof(SideOptionsSlider));
        var slider = side.GetComponent<SideOptionsSlider>();
        Button("Main Panel Button", side.transform, slider.TriggerMainPanelAnimation);
        Button("Draw Button", side.transform, slider.TriggerDrawPanel);
        Button("Mandala Button", side.transform, slider.TriggerMandalaPanel);
        Button("Lighter Button", side.transform, gm.ToggleLighter);
        Button("Recentre Button", side.transform, gm.RecentrePlane);
        Button("Tutorial Button", side.transform, gm.LaunchTutorialScene);
        Button("Shop Button", side.transform, gm.ToggleShopMode);
        var music = Button("Music Button", side.transform, null).gameObject.AddComponent<MusicMuter>();
        Set(music, ("_uiImage", music.GetComponent<Image>()), ("_muteImage", Sprite("Mute")), ("_soundImage", Sprite("Sound")));
        var drawPanel = Inactive(Make("Draw Panel", ui, typeof(RectTransform)));
        Button("Reset Line Button", drawPanel.transform, gm.ResetDrawnLine);
        var mandalaPanel = Inactive(Make("Mandala Panel", ui, typeof(RectTransform)));
        Button("Reset Mandala Button", mandalaPanel.transform, gm.ResetDrawnMandala);
        Set(slider, ("_drawPanelObjects", new List<GameObject> { drawPanel }), ("_mandalaPanelObjects", new List<GameObject> { mandalaPanel }));

        var inventory = Make("Inventory Panel", ui, typeof(RectTransform));
        foreach (var config in Assets.Fireworks.fireworksList)
        {
            var slot = Make(config.fireworkName + " Slot", inventory.transform, typeof(RectTransform), typeof(Image), typeof(UIInventory));
            Set(slot.GetComponent<UIInventory>(), ("_fireworkConfig", config), ("_countText", Label("Count", slot.transform)));
            if (config.isLocked) Make("Lock", slot.transform, typeof(RectTransform)).tag = "LockUI";
        }

        // Recording.
        var recordHolder = Make("Record Holder", ui, typeof(RectTransform));
        var recordButton = Button("Record Button", recordHolder.transform, gm.ToggleRecording).gameObject.AddComponent<Animator>();
        var recordTime = Label("Record Time Text", recordHolder.transform, "00:00");
        var recordMessage = Make("Record Message", ui, typeof(RectTransform), typeof(Animator)).GetComponent<Animator>();
        var watermark = Inactive(Make("Watermark", ui, typeof(RectTransform)));
        var replay = Make("Replay Cam", ui, typeof(RectTransform), typeof(AudioSource), typeof(ReplayCam)).GetComponent<ReplayCam>();
        replay.recordMicrophone = true;
        replay.microphoneSource = replay.GetComponent<AudioSource>();
        Button("Replay Record Button", replay.transform, replay.StartRecording);
        Button("Replay Stop Button", replay.transform, replay.StopRecording);

        // The tutorial: four steps, each with a button to the next; the last one ends it.
        var tutorial = Make("Tutorial", ui, typeof(RectTransform), typeof(TutorialHandler));
        var handler = tutorial.GetComponent<TutorialHandler>();
        var steps = new List<GameObject>();
        for (int i = 0; i < 4; i++)
        {
            int next = i + 1;
            var step = Make("Step " + next, tutorial.transform, typeof(RectTransform));
            Text("Step Text", step.transform, "Tutorial step " + next);
            if (next < 4) Button("Next Button", step.transform, () => handler.StartTutorial(next));
            else Button("Done Button", step.transform, gm.StopTutorialScene);
            steps.Add(step);
        }
        Set(handler, ("_steps", steps));

        // Toasts.
        var toast = Inactive(Make("Notification Panel", ui, typeof(RectTransform), typeof(Fader)));
        ((RectTransform)toast.transform).sizeDelta = new Vector2(400, 80);
        var notifications = Make("Notification Manager", null, typeof(NotificationManager)).GetComponent<NotificationManager>();
        notifications.notificationPanel = toast;
        notifications.notificationMessage = Text("Notification Text", toast.transform);

        // The shop, with its procedural images and the coin offer.
        var shopPanel = Inactive(Make("Shop Panel", ui, typeof(RectTransform), typeof(Shopping)));
        var shopping = shopPanel.GetComponent<Shopping>();
        var rewardBanner = Inactive(Make("Reward Banner", shopPanel.transform, typeof(RectTransform)));
        Rounded("Shop Background", shopPanel.transform, new Vector2(900, 1500)).AddComponent<RoundModifier>();
        ((UniformModifier)Rounded("Shop Header", shopPanel.transform, new Vector2(900, 200)).AddComponent<UniformModifier>()).Radius = 24f;
        var footer = Rounded("Shop Footer", shopPanel.transform, new Vector2(900, 160)).AddComponent<OnlyOneEdgeModifier>();
        footer.Radius = 30f;
        footer.Side = OnlyOneEdgeModifier.ProceduralImageEdge.Bottom;
        ((FreeModifier)Rounded("Coins Badge", shopPanel.transform, new Vector2(200, 80)).AddComponent<FreeModifier>()).Radius = new Vector4(4, 8, 12, 16);
        var content = Make("Shop Content", shopPanel.transform, typeof(RectTransform));
        Button("Close Shop Button", shopPanel.transform, gm.ToggleShopMode);
        Set(shopping,
            ("_objectsToDisable", new List<GameObject> { modePanel, side }),
            ("_contentParent", content),
            ("_fireworksList", Assets.Fireworks),
            ("_playerConfig", Assets.Player),
            ("_playerCoinsText", Label("Coins Text", shopPanel.transform)),
            ("_rewardVideoGameobject", rewardBanner),
            ("_rewardMessageText", Label("Reward Text", rewardBanner.transform)));
        var offer = Make("IAP Coins", shopPanel.transform, typeof(RectTransform));
        var offerMessage = Label("IAP Offer Message", offer.transform);
        var offerText = Label("IAP Message", offer.transform);

        // Christmas decorations and the music.
        var tree = Make("Christmas Tree", null, typeof(CameraFacer));
        tree.transform.position = new Vector3(2, 0, 3);
        var presents = Make("Presents", null, typeof(PresentRandomizer));
        for (int i = 1; i <= 3; i++) Make("Present " + i, presents.transform);
        var blend = Make("Dancer", null, typeof(BlendAnimationTest));
        Make("Dancer Model", blend.transform, typeof(Animator));
        Set(blend.GetComponent<BlendAnimationTest>(), ("_blendVariableName", "Blend"));
        var musicPlayer = Make("Music", null, typeof(AudioSource), typeof(MusicPlayer));
        musicPlayer.tag = "Music";

        // Managers: the pool, rewards before ads (its Start subscribes to OnInitialized), ads, purchases.
        var pooler = Make("Object Pooler", null, typeof(ObjectPooler)).GetComponent<ObjectPooler>();
        Set(pooler, ("_poolObjects", Pools()));
        var rewards = Make("Rewards Manager", null, typeof(RewardsManager)).GetComponent<RewardsManager>();
        rewards.PlayerConfig = Assets.Player;
        rewards._shopping = shopping;
        Button("Free Coins Button", rewardBanner.transform, rewards.GetRewarded);
        var ads = Make("Ad Manager", null, typeof(AdManager)).GetComponent<AdManager>();
        ads.adSDK_Banner = ads.adSDK_Interstitial = ads.adSDK_Reward = AdManager.AdSDK.Heyzap;
        var iap = Make("IAP Manager", null, typeof(IAPManager)).GetComponent<IAPManager>();
        Set(iap, ("IAP_Coins", offer), ("IAP_offerMessage", offerMessage), ("IAP_message", offerText), ("_shopping", shopping));
        Button("Buy Coins Button", offer.transform, iap.BuyCoinBundle);
        Button("Restore Button", offer.transform, iap.RestorePurchases);
        Make("Event System", null, typeof(EventSystem));

        Set(gm,
            ("_christmasObjects", new List<GameObject> { tree, presents }),
            ("_modePanelText", modeText),
            ("_backButton", back),
            ("_sideOptionsSlider", slider),
            ("_lighterDrawer", drawer),
            ("_mandalaGenerator", mandalaGenerator),
            ("_lighter", lighter),
            ("_inventoryPanel", inventory),
            ("_messagePanel", messagePanel),
            ("_shopPanel", shopPanel),
            ("_progressBar", progressBar),
            ("_recordTimeText", recordTime),
            ("_recordButtonAnimator", recordButton),
            ("_recordMessageAnimator", recordMessage),
            ("_watermark", watermark),
            ("_arSession", session),
            ("_arSessionOrigin", origin.GetComponent<ARSessionOrigin>()),
            ("_arPlaneManager", origin.GetComponent<ARPlaneManager>()),
            ("_arPointCloudManager", origin.GetComponent<ARPointCloudManager>()),
            ("_renderCamera", renderCamera),
            ("_playArea", playArea),
            ("_objectHolder", holder),
            ("_groundplaneHelpAnimation", surfaceHint),
            ("_groundPlaneDrawing", groundDrawing),
            ("_tutorialPrefab", tutorial),
            ("_tutorialHandler", handler),
            ("_spawnOffset", new Vector3(0, 0.05f, 0)),
            ("_tutorialDisableObjects", new List<GameObject> { modePanel, side, inventory }));
    }

    static GameObject Rounded(string name, Transform parent, Vector2 size)
    {
        var image = Make(name, parent, typeof(RectTransform), typeof(ProceduralImage));
        ((RectTransform)image.transform).sizeDelta = size;
        return image;
    }

    /// <summary>The pooler's list: one pool for each firework.</summary>
    static object Pools()
    {
        var poolType = typeof(ObjectPooler).GetNestedType("PoolObject", System.Reflection.BindingFlags.NonPublic);
        var pools = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(poolType));
        foreach (var config in Assets.Fireworks.fireworksList)
            pools.Add(Set(Activator.CreateInstance(poolType, true), ("fireworkConfig", config)));
        return pools;
    }
}
