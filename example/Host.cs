// The host's part: loads the launch scene, then takes the engine's input events, one a line, and
// runs the frames (README: the host's commands).
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR.ARFoundation;

public static class Host
{
    /// <summary>True once the app has quit.</summary>
    public static bool Quit { get; private set; }

    public static void Start()
    {
        Quit = false;
        Application.quitting += () => Quit = true;
        Scenes.Register();
        SceneManager.LoadScene(0);
    }

    /// <summary>Runs one command line and then one frame; returns what the command prints.</summary>
    public static string Execute(string line)
    {
        var words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        string rest = string.Join(" ", words.Skip(1));
        string output = "";
        switch (words[0])
        {
            case "ar":
                ARSubsystemManager.SetSystemState(words[1] == "ready" ? ARSystemState.Ready : ARSystemState.Unsupported);
                break;
            case "plane":
                Planes().AddPlane(new Vector3(Number(words[1]), Number(words[2]), Number(words[3])), Vector3.up);
                break;
            case "unplane":
                var planes = Planes();
                if (planes.planes.Count > 0) planes.RemovePlane(planes.planes[0]);
                break;
            case "touch":
                var phase = words[1] == "began" ? TouchPhase.Began : words[1] == "moved" ? TouchPhase.Moved : TouchPhase.Ended;
                var position = new Vector2(Number(words[2]), Number(words[3]));
                Input.SetTouch(new Touch { fingerId = 0, position = position, phase = phase }, words.Length > 4 && words[4] == "ui");
                break;
            case "click":
                Find(rest).GetComponent<Button>().onClick.Invoke();
                break;
            case "tap":
                foreach (var handler in Find(rest).GetComponents<IPointerUpHandler>())
                    handler.OnPointerUp(new PointerEventData(EventSystem.current) { dragging = false });
                break;
            case "hit":
                int count = 1;
                bool counted = words.Length > 2 && int.TryParse(words[words.Length - 1], out count);
                if (!counted) count = 1;
                string target = counted ? string.Join(" ", words.Skip(1).Take(words.Length - 2)) : rest;
                var lighter = UnityEngine.Object.FindObjectOfType<ParticlesLighter>();
                if (lighter == null) return "the lighter is off\n";
                lighter.GetComponent<ParticleSystem>().Collide(Find(target), count);
                break;
            case "wait":
                Engine.Run(Number(words[1]));
                return "";
            case "show":
                var shown = new StringBuilder();
                Show(Find(rest).transform, "", shown);
                output = shown.ToString();
                break;
            case "pause":
                Engine.Broadcast("OnApplicationPause", true);
                break;
            case "quit":
                Application.Quit();
                return "";
            default:
                return "unknown command: " + words[0] + "\n";
        }
        Engine.Run(Engine.Step);
        return output;
    }

    static float Number(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

    static ARPlaneManager Planes() { return UnityEngine.Object.FindObjectOfType<ARPlaneManager>(); }

    /// <summary>The object with that name, an active one first, inactive ones too.</summary>
    public static GameObject Find(string name)
    {
        GameObject found = null;
        foreach (var root in Engine.Roots)
            foreach (var t in root.GetComponentsInChildren<Transform>(true))
                if (t.name == name && (found == null || !found.activeInHierarchy && t.gameObject.activeInHierarchy)) found = t.gameObject;
        if (found == null) throw new ArgumentException("no object named " + name);
        return found;
    }

    static void Show(Transform t, string indent, StringBuilder output)
    {
        var go = t.gameObject;
        output.Append(indent).Append(go.name).Append(go.activeSelf ? (go.activeInHierarchy ? " [active]" : " [active, parent hidden]") : " [hidden]");
        output.Append(" at ").Append(t.position);
        var text = go.GetComponent<Text>();
        if (text != null) output.Append(" text \"").Append(text.text).Append('"');
        var tmp = go.GetComponent<TMP_Text>();
        if (tmp != null) output.Append(" text \"").Append(tmp.text).Append('"');
        var line = go.GetComponent<LineRenderer>();
        if (line != null) output.Append(" points ").Append(line.positionCount);
        var ps = go.GetComponent<ParticleSystem>();
        if (ps != null) output.Append(ps.isPlaying ? " playing" : " stopped");
        output.Append('\n');
        foreach (Transform child in t) Show(child, indent + "  ", output);
    }
}
