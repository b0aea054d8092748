/*
 * Runs the launch scene through scripted commands and checks the AR availability outcome. An
 * unsupported device gets a panel with store and quit buttons, and the game never loads. A ready
 * device shows the logo, then loads the game scene with tutorial step 1 visible.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LaunchTests : Fresh
{
    [Fact]
    public void UnsupportedDeviceShowsThePanelAndLoadsNothing()
    {
        Assert.False(Find("Unsupported Panel").activeSelf);
        Run("ar unsupported", "wait 3");
        Assert.True(Find("Unsupported Panel").activeSelf);
        Assert.False(Find("Logo Effect").activeSelf);
        Assert.Null(Object.FindObjectOfType<GameManager>());
    }

    [Fact]
    public void ReadyDeviceShowsTheLogoThenLoadsTheGameWithTheFirstTutorial()
    {
        Run("ar ready");
        var logo = Find("Logo Effect");
        Assert.True(logo.activeSelf);
        // The game manager is still absent at 1 second and the logo is hidden by 1.6, yet the
        // manager exists at 1.7, so the scene loads only after the logo ends.
        Run("wait 1");
        Assert.Null(Object.FindObjectOfType<GameManager>());
        Run("wait 0.6");
        Assert.False(logo.activeSelf);
        Run("wait 0.1");
        Assert.NotNull(Object.FindObjectOfType<GameManager>());
        Assert.Equal("Play Mode", Find("Mode Text").GetComponent<Text>().text);
        Assert.True(Find("Surface Hint").activeSelf);
        Assert.True(Find("Message Panel").activeSelf);
        Assert.True(Find("Tutorial").activeSelf);
        Assert.True(Find("Step 1").activeSelf);
        Assert.NotNull(Object.FindObjectOfType<UserAccountManager>());
        Assert.DoesNotContain("Exception", Log);
    }

    [Fact]
    public void UnsupportedPanelOpensTheStoreAndQuits()
    {
        Run("ar unsupported", "click Play Store Button");
        Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=com.google.ar.core", Log);
        Run("click Quit Button");
        Assert.True(Host.Quit);
    }
}
