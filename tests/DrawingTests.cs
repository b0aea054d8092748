using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Drawing, mandala and automated mandala modes, driven by scripted touches on a 1080-wide screen.
/// </summary>
public class DrawingTests : Fresh
{
    static void Near(Vector3 a, Vector3 b) { Assert.True(Vector3.Distance(a, b) < 1e-3f, a + " != " + b); }
    static LineRenderer[] Lines(Component c) { return c.GetComponentsInChildren<LineRenderer>(); }
    /// <summary>
    /// A vertical stroke at x 540 through the given y values.
    /// </summary>
    static string[] Column(params int[] ys) { return ys.Select(y => "touch moved 540 " + y).ToArray(); }

    LighterDrawer DrawMode()
    {
        ToMainScene();
        Run("click Draw Button");
        return Object.FindObjectOfType<LighterDrawer>();
    }

    MandalaGenerator MandalaMode()
    {
        ToMainScene();
        Run("plane 0 0 1", "click Mandala Button");
        return Object.FindObjectOfType<MandalaGenerator>();
    }

    [Fact]
    public void DrawModeDrawsLinesAndResetClearsThem()
    {
        var d = DrawMode();
        int drawn = 0;
        d.OnLineDrawn += () => drawn++;
        Run("touch began 540 960", "touch moved 560 1000", "touch moved 540 1400", "touch ended 540 1400");
        var cam = Camera.main.transform;
        var lines = Lines(d);
        Assert.Equal(2, lines.Length);
        // The finished stroke keeps 2 points, and an empty line renderer is added for the next
        // stroke.
        Assert.Equal(2, lines[0].positionCount);
        // The first point lies 0.5 in front of the camera.
        Near(cam.position + cam.forward * 0.5f, lines[0].GetPosition(0));
        Assert.Equal(1, drawn);
        // A tap with no movement still counts as a drawn line. Reset leaves one empty line.
        Run("touch began 300 300", "touch ended 300 300", "click Reset Line Button", "wait 0.1");
        Assert.Equal(2, drawn);
        lines = Lines(d);
        Assert.Single(lines);
        Assert.Equal(0, lines[0].positionCount);
        Run("touch began 540 960");
        Assert.Equal(1, lines[0].positionCount);
    }

    [Fact]
    public void UiTouchesAndEmptyLiftsDrawNoLine()
    {
        var d = DrawMode();
        int drawn = 0;
        d.OnLineDrawn += () => drawn++;
        // Touches on UI are ignored, and a lift with no stroke draws nothing.
        Run("touch began 540 960 ui", "touch moved 540 1400 ui", "touch ended 540 1400 ui", "touch ended 540 960");
        Assert.Equal(0, drawn);
        Assert.Equal(0, Lines(d).Single().positionCount);
        d.drawOverUI = true;
        Run("touch began 540 960 ui", "touch ended 540 960 ui");
        Assert.Equal(1, drawn);
        Assert.Equal(1, Lines(d)[0].positionCount);
    }

    [Fact]
    public void LongLinesAreSimplifiedOnLiftAndWhileNoFingerIsDown()
    {
        var d = DrawMode();
        // A cap of 3 points. The 4-point column below exceeds it.
        Put(d, "_maxNumberOfPoints", 3);
        var line = Lines(d)[0];
        Run(Column(100, 500, 900, 1300));
        // Repeated moves to the same point add no points, so the count stays at 4.
        Run(Enumerable.Repeat("touch moved 540 1300", 30).ToArray());
        Assert.Equal(4, line.positionCount);
        // Waiting with no touch event reduces the over-cap line to 2 points.
        Run("wait 0.6");
        Assert.Equal(2, line.positionCount);
        Run("touch ended 540 1300");
        // The lift moved drawing on to a new line renderer.
        line = Lines(d)[1];
        Run(Column(1700, 1300, 900, 500));
        Run("touch ended 540 500");
        Assert.Equal(2, line.positionCount);
    }

    [Fact]
    public void GradientsCycleOnEveryLine()
    {
        ToMainScene();
        Run("plane 0 0 1", "click Draw Button");
        var d = Find("Lighter Drawer").GetComponent<LighterDrawer>();
        var gs = Get<List<Gradient>>(d, "_gradients");
        Run("touch began 540 960", "touch ended 540 960");
        int j = gs.IndexOf(Lines(d)[0].colorGradient);
        Run("wait 1");
        // One second moves every line to the next of 3 gradients. After three steps, (j + 3) % 3
        // == j, so it is back at the start.
        Assert.All(Lines(d), l => Assert.Same(gs[(j + 1) % 3], l.colorGradient));
        Run("wait 1", "wait 1");
        Assert.Same(gs[j], Lines(d)[0].colorGradient);

        Run("click Mandala Button");
        var m = Find("Mandala Generator").GetComponent<MandalaGenerator>();
        var lines = Get<List<LineRenderer>>(m, "_lines");
        gs = Get<List<Gradient>>(m, "_gradients");
        j = gs.IndexOf(lines[0].colorGradient);
        Run("wait 1");
        Assert.All(lines, l => Assert.Same(gs[(j + 1) % 3], l.colorGradient));
    }

    /// <summary>
    /// Object k sits turned (k + 1) * 360 / count degrees about y around c. With 8 objects that is
    /// 45° for the first and 360° (back on start) for the last.
    /// </summary>
    static void Turned(IList<GameObject> objs, Vector3 start, Vector3 c)
    {
        for (int k = 0; k < objs.Count; k++)
        {
            var q = Quaternion.Euler(0, (k + 1) * 360f / objs.Count, 0);
            Near(c + q * (start - c), objs[k].transform.position);
            Assert.True(Quaternion.Angle(q, objs[k].transform.rotation) < 0.01f);
        }
    }

    [Fact]
    public void MandalaModeMirrorsStrokesAndResets()
    {
        var m = MandalaMode();
        var objs = Get<List<GameObject>>(m, "_lineObjects");
        var c = Find("Drawing Plane").transform.position;
        var start = new Vector3(0, 0.2f, 0);
        Assert.Equal(8, objs.Count);
        Turned(objs, start, c);
        int drawn = 0;
        m.OnMandalaDrawn += () => drawn++;
        var lines = Get<List<LineRenderer>>(m, "_lines");
        Run("touch began 540 960");
        // Every mirrored line stores the same first point. Their objects' rotations do the
        // mirroring.
        Assert.All(lines, l => Near(new Vector3(0, 0, 1.5f), l.GetPosition(0)));
        Run("touch moved 540 700", "touch ended 540 500");
        Assert.Equal(1, drawn);
        Assert.All(lines, l => Assert.Equal(2, l.positionCount));
        Run("click Reset Mandala Button");
        Assert.All(lines, l => Assert.Equal(0, l.positionCount));
        Turned(objs, start, c);
        m.transform.position = new Vector3(3, 0, 3);
        Run("click Recentre Button");
        Near(c, m.transform.position);
    }

    [Fact]
    public void MandalaSkipsUiTouchesAndMisses()
    {
        var m = MandalaMode();
        var lines = Get<List<LineRenderer>>(m, "_lines");
        // With the floor off, the touch at y 1900 hits nothing.
        Find("Floor").SetActive(false);
        Run("touch began 540 960 ui", "touch began 540 1900");
        Assert.All(lines, l => Assert.Equal(0, l.positionCount));
        m.drawOverUI = true;
        Run("touch began 540 960 ui");
        Assert.All(lines, l => Assert.Equal(1, l.positionCount));
    }

    [Fact]
    public void AutomatedMandalaWalksUntilTheDrawTime()
    {
        ToMainScene();
        var a = Find("Automated Mandala").GetComponent<AutomatedMandalaGenerator>();
        // A fixed seed makes the random walk repeatable.
        Random.InitState(1);
        Run("plane 0 0 1");
        var objs = Get<List<GameObject>>(a, "_lineObjects");
        Assert.Equal(8, objs.Count);
        var c = objs[0].transform.position;
        Turned(objs, c, c);
        var lines = Get<List<LineRenderer>>(a, "_lines");
        Run("wait 0.3");
        int n = lines[0].positionCount;
        Assert.InRange(Get<float>(a, "_currentSpeed"), 0.39f, 0.41f);
        Run("wait 0.1");
        // 0.1 s adds 5 points, one per 0.02 s step, at the same position on every line.
        Assert.Equal(n + 5, lines[0].positionCount);
        Assert.All(lines, l => Assert.Equal(n + 5, l.positionCount));
        Assert.All(lines, l => Near(lines[0].GetPosition(n + 4), l.GetPosition(n + 4)));
        Run("wait 0.6");
        // The line has been simplified down to between 2 and 10 points.
        Assert.InRange(lines[0].positionCount, 2, 10);
        Run("wait 4");
        n = lines[0].positionCount;
        Run("wait 1");
        // Past the draw time no points are added, and the speed has settled near 5.
        Assert.Equal(n, lines[0].positionCount);
        Assert.InRange(Get<float>(a, "_currentSpeed"), 5f, 5.2f);
    }

    [Fact]
    public void AutomatedMandalaStopsAtTheCap()
    {
        ToMainScene();
        var a = Find("Automated Mandala").GetComponent<AutomatedMandalaGenerator>();
        // A 10-point cap is reached within 2 s, and no line grows past it.
        Put(a, "_maxNumberOfPoints", 10);
        Run("plane 0 0 1", "wait 2");
        Assert.All(Get<List<LineRenderer>>(a, "_lines"), l => Assert.Equal(10, l.positionCount));
    }
}
