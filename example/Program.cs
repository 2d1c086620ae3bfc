// The host's part: starts the globe as Unity's first scene would, plays the Android app's side,
// feeds touches, keys and button presses, runs frames and prints what the globe shows.
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace com.example.globe
{
    /// <summary>The app's Java class com.example.globe.Earth, as the globe calls it.</summary>
    public static class Earth
    {
        /// <summary>What the user set in the app (the example's "host NAME").</summary>
        public static string country = "";
        public static string GoWhichCountry() { return country; }
        public static void GoCountryComplete(string countryName) { Console.WriteLine("app: GoCountryComplete(" + countryName + ")"); }
    }
}

public static class GlobeHost
{
    public const float FrameTime = 1f / 60f;
    private const int MoveFrames = 10;

    /// <summary>A fresh world with the Global object of the first scene, after its first frame.</summary>
    public static void Start()
    {
        EngineLoop.Reset();
        new GameObject("Global").AddComponent<Global>();
        EngineLoop.Frame(FrameTime);
    }

    public static void Wait(float seconds)
    {
        for (int i = Mathf.RoundToInt(seconds / FrameTime); i > 0; i--) EngineLoop.Frame(FrameTime);
    }

    private static void TouchFrame(params Touch[] touches)
    {
        EngineLoop.SetTouches(touches);
        EngineLoop.Frame(FrameTime);
    }

    private static Touch Finger(int id, Vector2 pos, Vector2 delta, TouchPhase phase)
    {
        return new Touch { fingerId = id, position = pos, deltaPosition = delta, deltaTime = FrameTime, phase = phase };
    }

    /// <summary>One frame down and one frame up at (x, y), pixels from the bottom left.</summary>
    public static void Tap(float x, float y)
    {
        TouchFrame(Finger(0, new Vector2(x, y), Vector2.zero, TouchPhase.Began));
        TouchFrame(Finger(0, new Vector2(x, y), Vector2.zero, TouchPhase.Ended));
    }

    public static void Drag(float x1, float y1, float x2, float y2)
    {
        Vector2 from = new Vector2(x1, y1), step = (new Vector2(x2, y2) - from) / MoveFrames;
        TouchFrame(Finger(0, from, Vector2.zero, TouchPhase.Began));
        for (int i = 1; i <= MoveFrames; i++) TouchFrame(Finger(0, from + step * i, step, TouchPhase.Moved));
        TouchFrame(Finger(0, from + step * MoveFrames, Vector2.zero, TouchPhase.Ended));
    }

    /// <summary>Two fingers about the screen's centre, moving from d1 to d2 pixels apart.</summary>
    public static void Pinch(float d1, float d2)
    {
        Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
        for (int i = 0; i <= MoveFrames + 1; i++)
        {
            TouchPhase phase = i == 0 ? TouchPhase.Began : (i > MoveFrames ? TouchPhase.Ended : TouchPhase.Moved);
            Vector2 half = new Vector2((d1 + (d2 - d1) * Math.Min(i, MoveFrames) / MoveFrames) / 2, 0);
            Vector2 delta = i == 0 || i > MoveFrames ? Vector2.zero : new Vector2((d2 - d1) / MoveFrames / 2, 0);
            TouchFrame(Finger(0, centre - half, Vector2.zero - delta, phase), Finger(1, centre + half, delta, phase));
        }
    }

    public static void Key(KeyCode key)
    {
        EngineLoop.PressKey(key);
        EngineLoop.Frame(FrameTime);
    }

    /// <summary>Presses a button that is shown, as a finger would, then runs a frame.</summary>
    public static bool Press(Button button)
    {
        if (!button.gameObject.activeInHierarchy) return false;
        button.onClick.Invoke();
        EngineLoop.Frame(FrameTime);
        return true;
    }

    public static Button ListButton { get { return UIControl.gInstance.transform.Find("countryList").GetComponent<Button>(); } }

    /// <summary>Moves the list content as its scroll view would, then runs a frame.</summary>
    public static void Scroll(float y)
    {
        RectTransform content = UIControl.gInstance.countryContext;
        content.anchoredPosition = new Vector2(content.anchoredPosition.x, y);
        EngineLoop.Frame(FrameTime);
    }

    /// <summary>The button of the shown list row whose text names the country.</summary>
    public static Button Row(string name)
    {
        Transform content = UIControl.gInstance.countryContext;
        for (int i = 0; i < content.childCount; i++)
            if (content.GetChild(i) is Transform row && row.gameObject.activeInHierarchy && row.Find("Text").GetComponent<Text>().text.Contains(">" + name + "<"))
                return row.Find("btn").GetComponent<Button>();
        return null;
    }

    /// <summary>Runs one command; false once the globe has asked to quit.</summary>
    public static bool Run(string line)
    {
        string[] w = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string cmd = w.Length > 0 ? w[0] : "", arg = w.Length > 1 ? w[1].Trim() : "";
        Func<int, float> num = i => float.Parse(arg.Split(' ', StringSplitOptions.RemoveEmptyEntries)[i], CultureInfo.InvariantCulture);
        switch (cmd)
        {
            case "fly": Global.gInstance.ToUnity_FlyToCountry(arg); EngineLoop.Frame(FrameTime); break;
            case "load": Global.gInstance.ToUnity_LoadScene(""); EngineLoop.Frame(FrameTime); break;
            case "unload": Global.gInstance.ToUnity_UnloadResources(""); EngineLoop.Frame(FrameTime); break;
            case "focus": EngineLoop.ApplicationFocus(true); EngineLoop.Frame(FrameTime); break;
            case "quit": Global.gInstance.ToUnity_ApplicationQuit(""); break;
            case "host": com.example.globe.Earth.country = arg; break;
            case "tap": Tap(num(0), num(1)); break;
            case "drag": Drag(num(0), num(1), num(2), num(3)); break;
            case "pinch": Pinch(num(0), num(1)); break;
            case "key": Key((KeyCode)Enum.Parse(typeof(KeyCode), arg)); break;
            case "list": Pressed(ListButton, cmd); break;
            case "mask": Pressed(UIControl.gInstance.hideMask, cmd); break;
            case "plane": Pressed(UIControl.gInstance.airPlaneButton, cmd); break;
            case "scroll": Scroll(num(0)); break;
            case "row": Pressed(Row(arg), cmd + " " + arg); break;
            case "wait": Wait(num(0)); break;
            default: Console.WriteLine("commands: fly NAME, load, unload, focus, quit, host NAME, tap X Y, drag X1 Y1 X2 Y2, pinch D1 D2, key G|F|D, list, mask, plane, scroll Y, row NAME, wait S"); break;
        }
        return !EngineLoop.quitRequested;
    }

    private static void Pressed(Button button, string what)
    {
        if (button == null || !Press(button)) Console.WriteLine(what + ": not shown");
    }

    /// <summary>One line: selection, list header, header flag, angles, camera, list open or closed.</summary>
    public static string State()
    {
        if (Global.gInstance.scene == null) return "globe: none";
        Transform ui = UIControl.gInstance.transform;
        string header = Regex.Replace(ui.Find("countryList/Text").GetComponent<Text>().text, "<[^>]+>", "").Replace("\n", " / ");
        Sprite flag = ui.Find("countryList/selectCountry/Mask/flag").GetComponent<Image>().sprite;
        return "country=" + EarthControl.gInstance.CurrentCountry + " | header=" + header + " | flag=" + (flag == null ? "" : flag.name)
            + " | angles=" + EarthControl.gInstance.Debuger() + " | camera=" + Camera.main.transform.position
            + " | list=" + (UIControl.gInstance.IsTop() ? "open" : "closed");
    }

    public static void Main()
    {
        Start();
        Console.WriteLine(State());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            bool goOn = Run(line);
            Console.WriteLine(goOn ? State() : "quit");
            if (!goOn) break;
        }
    }
}
