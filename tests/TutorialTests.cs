/*
 * Checks the tutorial overlay. On first launch it shows step 1 and clears first_launch, so a
 * reload stays in play mode. Opened from the menu it starts at step 3, and Done returns to play
 * mode. Shows checks the private game mode, the overlay, the three panels it hides and that only
 * the given step of four is active.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.XR.ARFoundation;
using Xunit;

public class TutorialTests : Fresh
{
    static readonly string[] Hidden = { "Mode Panel", "Side Panel", "Inventory Panel" };
    static bool On(string name) { return Find(name).activeSelf; }
    static string Mode() { return Get<object>(GameManager.current, "_currentGameMode").ToString(); }

    static void Shows(int step, bool tutorial)
    {
        Assert.Equal(tutorial ? "TutorialMode" : "PlayMode", Mode());
        Assert.Equal(tutorial, On("Tutorial"));
        foreach (var name in Hidden) Assert.Equal(!tutorial, On(name));
        for (int i = 1; i <= 4; i++) Assert.Equal(i == step, On("Step " + i));
    }

    [Fact]
    public void FirstLaunchShowsStepZeroOnce()
    {
        ToMainScene(false);
        Shows(1, true);
        Assert.Equal(0, PlayerPrefs.GetInt("first_launch", 1));
        SceneManager.LoadScene(2);
        Run("wait 0.5");
        Assert.Equal("PlayMode", Mode());
        Assert.False(On("Tutorial"));
    }

    [Fact]
    public void MenuTutorialStopsBackToPlay()
    {
        ToMainScene();
        Run("plane 0 0 1", "click Tutorial Button");
        Shows(3, true);
        var origin = Find("AR Session Origin");
        // The AR components are disabled and the hints forced on so Done can be seen re-enabling
        // AR, hiding the hints and showing the ground plane drawing.
        Behaviour[] ar = { Find("AR Session").GetComponent<ARSession>(), origin.GetComponent<ARSessionOrigin>(),
            origin.GetComponent<ARPlaneManager>(), origin.GetComponent<ARPointCloudManager>() };
        foreach (var c in ar) c.enabled = false;
        Find("Surface Hint").SetActive(true);
        Find("Message Panel").SetActive(true);
        var count = Find("Candle Slot").GetComponentInChildren<TMP_Text>(true);
        // The candle count is set to 0; after Done and a short wait it reads 5, so leaving the
        // tutorial rewrites the slot text.
        count.text = "0";

        Run("click Done Button");
        Shows(3, false);
        foreach (var c in ar) Assert.True(c.enabled);
        Assert.False(On("Surface Hint"));
        Assert.False(On("Message Panel"));
        Assert.True(On("Ground Plane Drawing"));
        Run("wait 0.2");
        Assert.Equal("5", count.text);
    }
}
