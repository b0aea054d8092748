/*
 * Exercises how the play area anchors to detected AR planes, plus the recentre button, the
 * switches between play, draw and mandala modes, the side panel animator triggers and the lighter
 * toggle. Each test drives the main scene with text commands. Hints checks that the surface hint
 * and message panel are shown exactly when the ground plane drawing is not. PlayMode and ToolMode
 * check the UI each mode leaves visible. Within a test, every assertion depends on the commands
 * run before it.
 */
using System.Linq;
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR.ARFoundation;
using Xunit;

public class PlayAreaTests : Fresh
{
    /// <summary>
    /// Vectors are compared within a distance of 0.001 so float rounding in transform positions
    /// cannot fail a check.
    /// </summary>
    static void Near(Vector3 a, Vector3 b) { Assert.True((a - b).magnitude < 1e-3f, a + " != " + b); }
    static bool On(string name) { return Find(name).activeSelf; }
    static string Mode() { return Find("Mode Text").GetComponent<Text>().text; }
    static Transform Area() { return Find("Play Area").transform; }

    static void Hints(bool shown)
    {
        Assert.Equal(shown, On("Surface Hint"));
        Assert.Equal(shown, On("Message Panel"));
        Assert.Equal(!shown, On("Ground Plane Drawing"));
    }

    [Fact]
    public void PlaneAnchorsThePlayAreaUntilItIsLost()
    {
        ToMainScene();
        Assert.False(On("Play Area"));
        Hints(true);
        // The first plane parents the area under the trackables and places it on the plane. A
        // second plane at (1,0,2) leaves it at (0,0,1), so only the first one anchors it.
        Run("plane 0 0 1");
        var trackables = Find("AR Session Origin").GetComponent<ARSessionOrigin>().trackablesParent;
        Assert.True(On("Play Area"));
        Assert.Same(trackables, Area().parent);
        Near(new Vector3(0, 0, 1), Area().position);
        Hints(false);
        Run("plane 1 0 2");
        Near(new Vector3(0, 0, 1), Area().position);

        // Losing the plane unparents the area, resets it to the origin and brings the hints back.
        Run("unplane");
        Assert.False(On("Play Area"));
        Assert.Null(Area().parent);
        Near(Vector3.zero, Area().position);
        Hints(true);

        // A tilted normal checks that the area's up axis follows the plane's orientation, not only
        // its position.
        var normal = new Vector3(0.3f, 1, 0).normalized;
        Object.FindObjectOfType<ARPlaneManager>().AddPlane(new Vector3(0, 0.5f, 2), normal);
        Assert.True(On("Play Area"));
        Assert.Same(trackables, Area().parent);
        Near(new Vector3(0, 0.5f, 2), Area().position);
        Near(normal, Area().up);
        Hints(false);
    }

    [Fact]
    public void RecentreMovesToTheCentrePlaneWithinFiveUnits()
    {
        ToMainScene();
        Run("click Recentre Button");
        // Recentre lands on (0,-5,1) with two planes and on (2,-1,1) once a third is added, so the
        // choice depends on the whole set of planes.
        Run("plane 0 -5 1", "plane 1 -2.5 1", "click Recentre Button");
        Near(new Vector3(0, -5, 1), Area().position);
        Run("plane 2 -1 1", "click Recentre Button");
        Near(new Vector3(2, -1, 1), Area().position);
        // Two removals leave one plane and keep the area in place; the third removes the last
        // plane and hides the area.
        Run("unplane", "unplane");
        Assert.True(On("Play Area"));
        Near(new Vector3(2, -1, 1), Area().position);
        Run("unplane");
        Assert.False(On("Play Area"));
        Hints(true);
        Assert.DoesNotContain("Exception", Log);
    }

    [Fact]
    public void RecentreResetsTheMandalaCentreInMandalaModeOnly()
    {
        ToMainScene();
        Run("plane 0 0 1");
        var generator = Find("Mandala Generator").transform;
        // The generator is moved off centre so any reset is visible. In play mode recentre leaves
        // it; in mandala mode it snaps to the drawing plane.
        generator.position = new Vector3(3, 0, 3);
        Run("click Recentre Button");
        Near(new Vector3(3, 0, 3), generator.position);
        Run("click Mandala Button");
        generator.position = new Vector3(3, 0, 3);
        Run("click Recentre Button");
        Near(Find("Drawing Plane").transform.position, generator.position);
    }

    static void PlayMode()
    {
        Assert.Equal("Play Mode", Mode());
        Assert.False(On("Back Button"));
        Assert.True(On("Lighter"));
        Assert.True(On("Inventory Panel"));
        Assert.False(Object.FindObjectOfType<LighterDrawer>().enabled);
        Assert.False(Object.FindObjectOfType<MandalaGenerator>().enabled);
    }

    static void ToolMode(string text)
    {
        Assert.Equal(text, Mode());
        Assert.True(On("Back Button"));
        Assert.False(On("Lighter"));
        Assert.False(On("Inventory Panel"));
    }

    [Fact]
    public void ModesSwitchTheirUiDrawersAndEvents()
    {
        ToMainScene();
        Run("plane 0 0 1");
        PlayMode();
        // Events are cleared so the final sequence holds only mode changes; Back in play mode logs
        // nothing.
        FirebaseAnalytics.Events.Clear();
        Run("click Back Button");
        Assert.Empty(FirebaseAnalytics.Events);

        Run("click Draw Button");
        ToolMode("Draw Mode");
        Assert.True(Object.FindObjectOfType<LighterDrawer>().enabled);
        // The touch stroke fills the lighter drawer's line, and leaving draw mode must empty it.
        Run("touch began 400 800", "touch moved 600 1000", "touch moved 700 1200");
        var line = Find("Lighter Drawer").GetComponentInChildren<LineRenderer>();
        Assert.True(line.positionCount > 0);
        Run("click Draw Button");
        PlayMode();
        Assert.Equal(0, line.positionCount);
        Assert.False(On("Draw Panel"));

        Run("click Mandala Button");
        ToolMode("Mandala Mode");
        Assert.True(Object.FindObjectOfType<MandalaGenerator>().enabled);
        Run("click Back Button");
        PlayMode();
        Assert.False(On("Mandala Panel"));

        Run("click Draw Button", "click Back Button");
        PlayMode();
        Assert.False(On("Draw Panel"));
        Assert.Equal(new[] { "in_draw_mode", "in_play_mode", "in_mandala_mode", "in_play_mode", "in_draw_mode", "in_play_mode" },
            FirebaseAnalytics.Events.Select(e => e.Name));
    }

    [Fact]
    public void SidePanelAnimatesAndSwitchesToolPanels()
    {
        ToMainScene();
        Run("plane 0 0 1");
        var animator = Find("Side Panel").GetComponent<Animator>();
        Run("click Main Panel Button");
        Assert.True(animator.GetBool("expand"));
        Assert.False(animator.GetBool("collapse"));
        // A trigger stays set until it is reset, so the earlier one is reset by hand before
        // checking that only the other is set.
        animator.ResetTrigger("expand");
        Run("click Main Panel Button");
        Assert.True(animator.GetBool("collapse"));
        Assert.False(animator.GetBool("expand"));

        Run("click Draw Button");
        Assert.True(On("Draw Panel"));
        Assert.Equal("Draw Mode", Mode());
        Run("click Mandala Button");
        Assert.False(On("Draw Panel"));
        Assert.True(On("Mandala Panel"));
        Assert.Equal("Mandala Mode", Mode());
        Assert.False(Object.FindObjectOfType<LighterDrawer>().enabled);
        Run("click Draw Button");
        Assert.True(On("Draw Panel"));
        Assert.False(On("Mandala Panel"));
        Assert.Equal("Draw Mode", Mode());
        Assert.False(Object.FindObjectOfType<MandalaGenerator>().enabled);
        Run("click Draw Button");
        Assert.Equal("Play Mode", Mode());

        // With the panel deactivated and reactivated, the tutorial button must collapse an
        // expanded panel, and Done followed by the menu button expands it again.
        animator.ResetTrigger("collapse");
        Find("Side Panel").SetActive(false);
        Assert.False(animator.GetBool("collapse"));
        Find("Side Panel").SetActive(true);
        Run("click Main Panel Button");
        animator.ResetTrigger("expand");
        Run("click Tutorial Button");
        Assert.True(animator.GetBool("collapse"));
        Run("click Done Button", "click Main Panel Button");
        Assert.True(animator.GetBool("expand"));
    }

    [Fact]
    public void LighterToggleIsKeptAcrossModes()
    {
        ToMainScene();
        // Once hidden by its toggle, the lighter stays hidden after a draw mode round trip. When
        // shown, tool modes hide it and returning to play mode restores it.
        Run("plane 0 0 1", "click Lighter Button");
        Assert.False(On("Lighter"));
        Run("click Draw Button", "click Back Button");
        Assert.Equal("Play Mode", Mode());
        Assert.False(On("Lighter"));
        Run("click Lighter Button");
        Assert.True(On("Lighter"));
        Run("click Mandala Button");
        Assert.False(On("Lighter"));
        Run("click Back Button");
        Assert.True(On("Lighter"));
    }
}
