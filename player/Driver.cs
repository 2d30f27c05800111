// The start's part of the host: finds objects by name and turns the player's commands into input,
// as the device and Unity would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

public class Driver
{
    /// <summary>Starts the game from scene 0 with its data in the given folder.</summary>
    public static Driver Start(string dataFolder)
    {
        // SceneList.Register fills Host.Scenes with each scene and its root prefabs, so it has to
        // run before Host.Boot, which starts the game from scene 0 of that list.
        SceneList.Register();
        Host.Boot(dataFolder);
        return new Driver();
    }

    /// <summary>The active object with that name, or whose path ends with it (A/B); NAME#N is the Nth of that name.</summary>
    public static GameObject Find(string name, bool activeOnly = true)
    {
        // A numeric suffix after the last '#' picks the Nth match: "Button#2" gives hash 6 and nth
        // 2. Without '#', or with a suffix like "Item#x" that is not a number, the whole text is
        // the name and nth is 1.
        int hash = name.LastIndexOf('#'), nth;
        if (hash < 0 || !int.TryParse(name.Substring(hash + 1), out nth)) { hash = name.Length; nth = 1; }
        string[] parts = name.Substring(0, hash).Split('/');
        foreach (GameObject go in Host.AllObjects())
        {
            if (activeOnly && !go.activeInHierarchy) continue;
            Transform t = go.transform;
            bool match = true;
            // Matching starts at the last path part and climbs one parent per part, so "A/B"
            // matches an object named B whose parent is A, whatever lies above A. A path longer
            // than the hierarchy fails when t becomes null.
            for (int i = parts.Length - 1; i >= 0 && match; i--, t = t == null ? null : t.parent)
                match = t != null && t.name == parts[i];
            // nth counts down only on matches, so "#N" follows the order in which Host.AllObjects
            // yields objects.
            if (match && --nth == 0) return go;
        }
        return null;
    }

    static GameObject Need(string name, bool activeOnly = true)
    {
        GameObject go = Find(name, activeOnly);
        // Program catches ArgumentException and prints its message, so a missing object is
        // reported instead of stopping the run.
        if (go == null) throw new ArgumentException("no " + (activeOnly ? "active " : "") + "object " + name);
        return go;
    }

    public void Wait(float seconds) { Host.Wait(seconds); }

    /// <summary>NGUI press, release and click on the object, then one frame; a disabled collider takes no touch.</summary>
    public string Click(string name)
    {
        GameObject go = Need(name);
        // Only a collider on the object itself is checked; an object with no collider still gets
        // the press.
        if (go.collider != null && !go.collider.enabled) return name + " cannot be pressed\n";
        // Handlers that read UICamera.currentTouch during the notifications see this position and
        // object.
        UICamera.currentTouch = new UICamera.MouseOrTouch { pos = ScreenPoint(go), current = go, pressed = go };
        UICamera.Notify(go, "OnPress", true);
        UICamera.Notify(go, "OnPress", false);
        UICamera.Notify(go, "OnClick", null);
        Host.Frame();
        return "";
    }

    /// <summary>The screen point of an object, seen by the camera that draws its layer.</summary>
    public static Vector2 ScreenPoint(GameObject go)
    {
        // The camera used is the one with the highest depth whose culling mask has the object's
        // layer bit, for example bit 256 for layer 8. Camera.main is the fallback, and
        // Vector2.zero is returned when no camera exists.
        Camera cam = Camera.allCameras.Where(c => (c.cullingMask & (1 << go.layer)) != 0).OrderByDescending(c => c.depth).FirstOrDefault() ?? Camera.main;
        return cam == null ? Vector2.zero : (Vector2)cam.WorldToScreenPoint(go.transform.position);
    }

    public void Tap(string name)
    {
        Vector2 p = ScreenPoint(Need(name));
        Input.QueueTouch(0, TouchPhase.Began, p);
        Input.QueueTouch(0, TouchPhase.Ended, p);
        Host.Frame();
        Host.Frame();
    }

    /// <summary>A touch at the first object, moved onto the second and released; a unit (it walks by itself) is followed.</summary>
    public void Drag(string from, string to)
    {
        GameObject target = Need(to);
        Vector2 a = ScreenPoint(Need(from)), b = ScreenPoint(target);
        // Only a target with a MovingObject is tracked while the drag moves; any other target's
        // point is taken once.
        bool follow = target.GetComponent<MovingObject>() != null;
        Input.QueueTouch(0, TouchPhase.Began, a);
        Host.Frame();
        // Moves 1 to 5 go to Lerp(a, b, 0.2 … 1.0), so the fifth move already reaches b. Step 6
        // releases at b, and every step is followed by one frame.
        for (int i = 1; i <= 6; i++)
        {
            if (follow) b = ScreenPoint(target);
            Input.QueueTouch(0, i < 6 ? TouchPhase.Moved : TouchPhase.Ended, i < 6 ? Vector2.Lerp(a, b, i / 5f) : b);
            Host.Frame();
        }
    }

    /// <summary>Two touches on the object, moved apart or together.</summary>
    public void Pinch(string name, bool apart)
    {
        Vector2 c = ScreenPoint(Need(name));
        for (int i = 0; i <= 6; i++)
        {
            TouchPhase phase = i == 0 ? TouchPhase.Began : i < 6 ? TouchPhase.Moved : TouchPhase.Ended;
            // The half-gap between the two touches is 60 + 20·k. Apart goes from 60 to 180 (a 120
            // to 360 pixel spread); together runs the same values in reverse.
            Vector2 d = Vector2.right * (60 + 20 * (apart ? i : 6 - i));
            Input.QueueTouch(0, phase, c - d, false);
            Input.QueueTouch(1, phase, c + d);
            Host.Frame();
        }
        // One extra frame follows the Ended phase of both touches.
        Host.Frame();
    }

    public void Back()
    {
        // Escape is the key Unity reports for the Android back button.
        Input.QueueKey(KeyCode.Escape);
        Host.Frame();
    }

    public void Activate(string name)
    {
        // Inactive objects are searched here as well, because the object to switch on is usually
        // inactive.
        Need(name, false).SetActive(true);
        Host.Frame();
    }

    public void Type(string name, string text)
    {
        Need(name).GetComponent<UIInput>().Type(text);
        Host.Frame();
    }

    public void Quit() { Host.Quit(); }

    /// <summary>
    /// An object counts as a button when it has a BaseButton, or when it has an enabled collider on
    /// the GUI layer and a script class that declares OnClick. The walk over base types stops
    /// before MonoBehaviour, so only the game's own classes are checked.
    /// </summary>
    static bool Clickable(GameObject go)
    {
        if (go.GetComponent<BaseButton>() != null) return true;
        Collider c = go.GetComponent<Collider>();
        if (c == null || !c.enabled || go.layer != LayerMask.NameToLayer("GUI")) return false;
        foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                if (t.GetMethod("OnClick", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) != null) return true;
        return false;
    }

    /// <summary>What the player sees: the scene, the open windows, the labels' text and the buttons.</summary>
    public string Show()
    {
        var sb = new StringBuilder();
        sb.AppendLine("scene: " + Application.loadedLevelName);
        var active = Host.AllObjects().Where(g => g.activeInHierarchy).ToList();
        // A window is an active object with a BaseWindow, or with a script whose type name
        // contains "Window". Names are listed once each.
        var windows = active.Where(g => g.GetComponents<MonoBehaviour>().Any(m => m is BaseWindow || m.GetType().Name.Contains("Window"))).Select(g => g.name).Distinct();
        sb.AppendLine("windows: " + string.Join(", ", windows));
        foreach (GameObject g in active)
        {
            UILabel l = g.GetComponent<UILabel>();
            // Only enabled, visible labels with non-blank text are listed, with line breaks shown
            // as " / ".
            if (l != null && l.enabled && l.text.Trim().Length > 0 && l.alpha > 0) sb.AppendLine("  " + g.name + ": " + l.text.Replace("\n", " / "));
        }
        sb.AppendLine("buttons: " + string.Join(", ", active.Where(Clickable).Select(g => g.name)));
        return sb.ToString();
    }

    /// <summary>One object and its active children: sprites, labels, a unit's cell, a marked cell, health and reload bars, sliders, checkboxes, tweens, particles and the sounds playing.</summary>
    public string Show(string name)
    {
        var sb = new StringBuilder();
        // GetComponentsInChildren includes the named object itself and, by default, only its
        // active descendants.
        foreach (Transform t in Need(name).GetComponentsInChildren<Transform>())
        {
            var parts = new List<string>();
            UISprite s = t.GetComponent<UISprite>();
            if (s != null && s.spriteName.Length > 0 && s.alpha > 0) parts.Add("sprite " + s.spriteName);
            UILabel l = t.GetComponent<UILabel>();
            if (l != null && l.text.Length > 0) parts.Add("label \"" + l.text.Replace("\n", " / ") + "\"");
            TextMesh tm = t.GetComponent<TextMesh>();
            if (tm != null && tm.text.Length > 0) parts.Add("text \"" + tm.text + "\"");
            UISlider sl = t.GetComponent<UISlider>();
            // Invariant culture with "0.##" prints 0.5 as "0.5", 1 as "1" and 0.333 as "0.33".
            if (sl != null) parts.Add("slider " + sl.sliderValue.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
            UICheckbox c = t.GetComponent<UICheckbox>();
            if (c != null) parts.Add(c.isChecked ? "checked" : "unchecked");
            MovingObject mo = t.GetComponent<MovingObject>();
            if (mo != null && mo.CurrentCell != null) parts.Add("on " + mo.CurrentCell.name);
            Cell cell = t.GetComponent<Cell>();
            if (cell != null && cell.renderer.enabled) parts.Add("marked " + cell.renderer.sharedMaterial.name);
            HealthBar hb = t.GetComponent<HealthBar>();
            // The reported bar value is targetOffset.x + 0.5, so an offset of -0.2 prints 0.3.
            if (hb != null && hb.renderer.enabled) parts.Add("bar " + (hb.targetOffset.x + 0.5f).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
            UITweener tw = t.GetComponent<UITweener>();
            if (tw != null) parts.Add("tween " + (tw.enabled ? "on" : "off") + " at " + t.localPosition);
            ParticleSystem ps = t.GetComponent<ParticleSystem>();
            if (ps != null && ps.isPlaying) parts.Add("particles");
            AudioSource a = t.GetComponent<AudioSource>();
            if (a != null && a.isPlaying) parts.Add("playing" + (a.loop ? " loop" : "") + " volume " + a.volume.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
            // Objects with nothing to report are left out.
            if (parts.Count > 0) sb.AppendLine("  " + t.name + ": " + string.Join(", ", parts));
        }
        return sb.ToString();
    }

    /// <summary>Runs one typed command and returns what it prints.</summary>
    public string Run(string line)
    {
        line = line.Trim();
        // Blank lines and lines starting with # are comments and print nothing.
        if (line.Length == 0 || line.StartsWith("#")) return "";
        int sp = line.IndexOf(' ');
        // The command is the first word and the rest is the argument. two splits the argument
        // once: "type Field hello world" gives ["Field", "hello world"], so only the last argument
        // may hold spaces.
        string cmd = sp < 0 ? line : line.Substring(0, sp), rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
        string[] two = rest.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        // Only back, show, quit, pause and resume may have no argument.
        if (rest.Length == 0 && cmd != "back" && cmd != "show" && cmd != "quit" && cmd != "pause" && cmd != "resume") return cmd + " needs an argument\n";
        switch (cmd)
        {
            // Click returns its own message when the object's collider is disabled.
            case "click": return Click(rest);
            case "tap": Tap(rest); break;
            // With a single name, the drag starts and ends on the same object.
            case "drag": Drag(two[0], two.Length > 1 ? two[1] : two[0]); break;
            // The pinch moves apart only when the second word is exactly "apart"; any other word
            // moves it together.
            case "pinch": Pinch(two[0], two.Length > 1 && two[1] == "apart"); break;
            case "back": Back(); break;
            // Pause only sends the message, while resume also runs a frame so the game can react.
            case "pause": Host.SendToAll("OnApplicationPause", true); break;
            case "resume": Host.SendToAll("OnApplicationPause", false); Host.Frame(); break;
            case "activate": Activate(rest); break;
            case "type": Type(two[0], two.Length > 1 ? two[1] : ""); break;
            // Invariant culture makes "0.5" parse with a dot on any system locale.
            case "wait": Wait(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)); break;
            case "show": return rest.Length == 0 ? Show() : Show(rest);
            case "quit": Quit(); break;
            default: return "unknown command " + cmd + "\n";
        }
        return "";
    }
}
