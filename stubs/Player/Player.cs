// Stand-in for the engine's player: opens the boot scene (a GameObject with the game's Driver
// component), runs the frame loop paced at Application.targetFrameRate against the real clock,
// shows the screen (the UI tree, then the immediate-mode GUI's controls under GUI/) as text and takes the user's input as commands, one a line, from a script file
// or stdin: wait S, frames N, screen, click PATH, press PATH / release, type PATH TEXT, drag PATH DX DY, key NAME,
// keyup NAME, touch X Y (a tap), touch F X Y / touch F up (finger F held, moved, lifted),
// sdk switch / sdk logout (the SDK's own account window), quit. Of the active children that share
// a name, the second and later are NAME#2, NAME#3... in a path, as screen prints them.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Internal;
using UnityEngine.UI;

static class Player
{
    static readonly Stopwatch sClock = Stopwatch.StartNew();
    static double sGameTime;

    static int Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        Launcher.Run();
        new GameObject("Driver").AddComponent<Driver>();
        Frame();

        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        string line;
        while (!Application.quitRequested && (line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                continue;
            Console.WriteLine("> " + line);
            try
            {
                if (!Run(line))
                    break;
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }
        PlayerLoop.Quit();
        return 0;
    }

    static float FrameTime => 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);

    // One frame of game time, paced so that game time does not run ahead of the real clock.
    static void Frame()
    {
        float dt = FrameTime;
        sGameTime += dt;
        int ahead = (int)((sGameTime - sClock.Elapsed.TotalSeconds) * 1000);
        if (ahead > 0)
            Thread.Sleep(ahead);
        PlayerLoop.RunFrame(dt);
    }

    static bool Run(string line)
    {
        string[] a = line.Split(new[] { ' ' }, 2);
        string arg = a.Length > 1 ? a[1].Trim() : "";
        switch (a[0])
        {
            case "wait":
                for (int n = (int)Math.Ceiling(float.Parse(arg) / FrameTime); n > 0 && !Application.quitRequested; n--)
                    Frame();
                Console.WriteLine("waited " + arg + " s");
                break;
            case "frames":
                for (int n = int.Parse(arg); n > 0 && !Application.quitRequested; n--)
                    Frame();
                Console.WriteLine("ran " + arg + " frames");
                break;
            case "screen":
                Screen();
                break;
            case "click":
                if (arg.StartsWith("GUI/"))
                    IMGUI.Click(arg);
                else
                    EventSystem.SimulateClick(Find(arg));
                Frame();
                Console.WriteLine("clicked " + arg);
                break;
            case "type":
            {
                string[] p = arg.Split(new[] { ' ' }, 2);
                if (arg.StartsWith("GUI/"))
                    IMGUI.Type(arg);
                else
                    Find(p[0]).GetComponent<InputField>().SimulateTyping(p.Length > 1 ? p[1] : "");
                Frame();
                Console.WriteLine("typed into " + (arg.StartsWith("GUI/") ? arg : p[0]));
                break;
            }
            case "press":
                // Holds the pointer down on PATH (a tip that shows while pressed) until release.
                s_pressed = EventSystem.SimulatePointerDown(Find(arg), Vector2.zero);
                Frame();
                Console.WriteLine("pressing " + arg);
                break;
            case "release":
                EventSystem.SimulatePointerUp(s_pressed, false);
                Frame();
                Console.WriteLine("released");
                break;
            case "drag":
            {
                string[] p = arg.Split(' ');
                EventSystem.SimulateDrag(Find(p[0]), new Vector2(float.Parse(p[1]), float.Parse(p[2])));
                Frame();
                Console.WriteLine("dragged " + p[0]);
                break;
            }
            case "key":
            case "keyup":
                Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true), a[0] == "key");
                Frame();
                Console.WriteLine((a[0] == "key" ? "holding " : "released ") + arg);
                break;
            case "touch":
            {
                // touch X Y taps (finger 0, and the mouse); touch F X Y holds finger F there (down or
                // moved), touch F up lifts it.
                string[] p = arg.Split(' ');
                if (p.Length == 2 && p[1] == "up")
                    Input.SetTouch(int.Parse(p[0]), Vector2.zero, false);
                else if (p.Length == 3)
                    Input.SetTouch(int.Parse(p[0]), new Vector2(float.Parse(p[1]), float.Parse(p[2])), true);
                else
                {
                    Vector2 at = new Vector2(float.Parse(p[0]), float.Parse(p[1]));
                    Input.SetMousePosition(at);
                    Input.SetMouseButton(0, true);
                    Input.SetTouch(0, at, true);
                    Frame();
                    Input.SetMouseButton(0, false);
                    Input.SetTouch(0, at, false);
                }
                Frame();
                Console.WriteLine((p.Length == 2 && p[1] == "up" ? "lifted finger " : p.Length == 3 ? "holding finger " : "touched ") + arg);
                break;
            }
            case "sdk":
                // The SDK's account window: its switch or logout goes to the SDK client, whose
                // login-state callback the game set.
                FNSDK.FNSDKApi<FNSDK.FNSDKClient>.invoke(arg == "switch" ? "switchUser" : arg == "logout" ? "logout" : throw new Exception("sdk switch or sdk logout"));
                Frame();
                Console.WriteLine("sdk " + arg);
                break;
            case "quit":
                Application.Quit();
                return false;
            default:
                Console.WriteLine("unknown command: " + a[0]);
                break;
        }
        return true;
    }

    static PointerEventData s_pressed = new PointerEventData(null);

    static GameObject Find(string path)
    {
        string[] names = path.TrimStart('/').Split('/');
        GameObject go = GameObject.Find("/" + names[0]);
        for (int i = 1; go != null && i < names.Length; i++)
            go = ActiveChildren(go.transform).FirstOrDefault(c => c.Value == names[i]).Key?.gameObject;
        if (go == null)
            throw new Exception("no active object at " + path);
        return go;
    }

    // The active children with the names that screen prints: NAME, then NAME#2, NAME#3...
    static IEnumerable<KeyValuePair<Transform, string>> ActiveChildren(Transform t)
    {
        var seen = new Dictionary<string, int>();
        for (int i = 0; i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);
            if (!child.gameObject.activeSelf)
                continue;
            seen[child.name] = seen.TryGetValue(child.name, out int n) ? n + 1 : 1;
            yield return new KeyValuePair<Transform, string>(child, seen[child.name] == 1 ? child.name : child.name + "#" + seen[child.name]);
        }
    }

    // The active UI tree: every active object under a canvas, by path, with what it shows.
    static void Screen()
    {
        var roots = UnityEngine.Object.FindObjectsOfType<Canvas>()
            .Select(c => c.transform.root).Distinct().Where(t => t.gameObject.activeInHierarchy);
        foreach (Transform root in roots)
            Print(root, root.name);
        foreach (string line in IMGUI.Lines)
            Console.WriteLine(line);
    }

    static void Print(Transform t, string path)
    {
        var sb = new StringBuilder(path);
        var text = t.GetComponents<Text>().FirstOrDefault();
        var field = t.GetComponents<InputField>().FirstOrDefault();
        var toggle = t.GetComponents<Toggle>().FirstOrDefault();
        var slider = t.GetComponents<Slider>().FirstOrDefault();
        if (field != null) sb.Append(" [input: \"" + field.text + "\"]");
        else if (text != null && !string.IsNullOrEmpty(text.text)) sb.Append(" \"" + text.text.Replace("\n", "\\n") + "\"");
        if (toggle != null) sb.Append(toggle.isOn ? " [on]" : " [off]");
        if (slider != null) sb.Append(" [" + slider.value.ToString("0.##") + "]");
        if (t.GetComponents<Button>().Any()) sb.Append(" [button]");
        Console.WriteLine(sb.ToString());
        foreach (var child in ActiveChildren(t))
            Print(child.Key, path + "/" + child.Value);
    }
}
