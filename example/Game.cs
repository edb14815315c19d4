// The host's command loop, shared by the program and the tests: set up the engine stand-in with
// the project's assets and scenes, start a scene, and drive it with touches and frames.
//   tap NAME   a finger presses the active UI element named NAME, one frame, releases, one frame
//   down NAME  a finger presses and holds NAME (one frame runs); several may be held at once
//   up NAME    the finger holding NAME is lifted (one frame runs)
//   wait N     N frames (0.02 s each)
//   show       the active scene, active buttons, active texts and, in the game, the player
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Game
{
    // Fingers held down by name; a new press takes the lowest free finger id, as a phone does.
    static readonly Dictionary<string, int> held = new Dictionary<string, int>();

    // Resets the engine and registers the assets and scenes; dataPath defaults to ./save (created).
    public static void Setup(string dataPath = null)
    {
        Host.Reset();
        held.Clear();
        string dir = Path.GetFullPath(dataPath ?? Path.Combine(Directory.GetCurrentDirectory(), "save"));
        Directory.CreateDirectory(dir);
        Application.persistentDataPath = dir;
        Scenes.Debugging = false;
        Scenes.DebugLevel = 0;
        Assets.Register();
        Scenes.Register();
    }

    // level 0: the main menu, as the app starts; level N: the game scene at level N in debug mode.
    public static void Start(int level = 0)
    {
        Scenes.Debugging = level > 0;
        Scenes.DebugLevel = Math.Max(level - 1, 0);
        Host.StartScene(level > 0 ? "game" : "mainmenu");
    }

    // Runs one command line; returns what `show` prints (empty for the other commands).
    public static string Run(string command)
    {
        string[] parts = command.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0 || parts[0].StartsWith("#"))
            return "";
        string arg = parts.Length > 1 ? parts[1] : null;
        switch (parts[0].ToLowerInvariant())
        {
            case "tap": Tap(Need(arg)); break;
            case "down": Down(Need(arg)); break;
            case "up": Up(Need(arg)); break;
            case "wait": Wait(int.Parse(Need(arg), CultureInfo.InvariantCulture)); break;
            case "show": return Show();
            default: throw new ArgumentException("unknown command: " + parts[0]);
        }
        return "";
    }

    static string Need(string arg) => arg ?? throw new ArgumentException("missing argument");

    public static void Wait(int frames) => Host.RunFrames(frames);

    public static void Tap(string name)
    {
        Vector2 p = PointOf(name);
        int finger = FreeFinger();
        Host.Press(finger, p);
        Host.RunFrames(1);
        Host.Release(finger);
        Host.RunFrames(1);
    }

    public static void Down(string name)
    {
        if (held.ContainsKey(name))
            throw new ArgumentException(name + " is already held");
        Vector2 p = PointOf(name);
        int finger = FreeFinger();
        held[name] = finger;
        Host.Press(finger, p);
        Host.RunFrames(1);
    }

    public static void Up(string name)
    {
        if (!held.TryGetValue(name, out int finger))
            throw new ArgumentException(name + " is not held");
        held.Remove(name);
        Host.Release(finger);
        Host.RunFrames(1);
    }

    // As a phone does when the app is sent away: OnApplicationPause, then one more frame.
    public static void End()
    {
        foreach (int finger in held.Values)
            Host.Release(finger);
        held.Clear();
        Host.SendApplicationPause(true);
        Host.RunFrames(1);
    }

    static int FreeFinger()
    {
        int f = 0;
        while (held.ContainsValue(f))
            f++;
        return f;
    }

    // ---------------------------------------------------------------- finding UI elements

    // The front-most active UI element (Image or Text object) named name, buttons first.
    public static RectTransform Find(string name)
    {
        RectTransform found = null;
        bool foundButton = false;
        foreach (RectTransform rt in UnityEngine.Object.FindObjectsOfType<RectTransform>())
        {
            if (rt.name != name || (rt.GetComponent<Graphic>() == null))
                continue;
            bool button = rt.GetComponent<ButtonUI>() != null;
            if (button || !foundButton)
            {
                found = rt;
                foundButton = button;
            }
        }
        return found;
    }

    // The element's centre, or, if something else covers the centre, the first point of it a
    // finger can see (a popup's overlay is mostly hidden behind the popup).
    public static Vector2 PointOf(string name)
    {
        RectTransform rt = Find(name);
        if (rt == null)
            throw new ArgumentException("no active UI element named " + name);
        Vector3 s = rt.lossyScale;
        float w = rt.sizeDelta.x * Mathf.Abs(s.x), h = rt.sizeDelta.y * Mathf.Abs(s.y);
        Vector2 centre = rt.position;
        if (Visible(rt, centre))
            return centre;
        for (int i = 1; i < 10; i++)
            for (int j = 1; j < 10; j++)
            {
                Vector2 p = new Vector2(centre.x - w / 2 + w * i / 10f, centre.y - h / 2 + h * j / 10f);
                if (Visible(rt, p))
                    return p;
            }
        return centre;
    }

    static bool Visible(RectTransform rt, Vector2 p)
    {
        EventSystem es = EventSystem.current;
        if (es == null)
            return true;
        List<RaycastResult> hits = new List<RaycastResult>();
        es.RaycastAll(new PointerEventData(es) { position = p }, hits);
        if (hits.Count == 0)
            return false;
        Transform top = hits[0].gameObject.transform;
        return top == rt || top.parent == rt;
    }

    // ---------------------------------------------------------------- show

    public static string Show()
    {
        StringBuilder sb = new StringBuilder();
        string scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        sb.Append("scene: ").Append(scene).Append('\n');

        List<string> buttons = new List<string>();
        foreach (ButtonUI b in UnityEngine.Object.FindObjectsOfType<ButtonUI>())
        {
            string label = b.name;
            if (b is LevelButtonUI lb)
            {
                int stars = 0;
                foreach (Image star in lb.stars)
                    if (star.gameObject.activeInHierarchy)
                        stars++;
                label += lb.locked ? "(locked)" : "(" + stars + " stars)";
            }
            buttons.Add(label);
        }
        sb.Append("buttons: ").Append(string.Join(" ", buttons)).Append('\n');

        foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
            sb.Append(t.name).Append(": ").Append(t.text).Append('\n');

        if (scene == "game" && Player.instance != null)
        {
            Vector3 p = Player.instance.transform.position;
            sb.Append(string.Format(CultureInfo.InvariantCulture, "player: x={0:F2} y={1:F2} lives={2} score={3}\n",
                p.x, p.y, Player.instance.GetCurrentLives(), ScoreManager.instance != null ? ScoreManager.instance.currentScore : 0));
        }
        return sb.ToString();
    }
}
