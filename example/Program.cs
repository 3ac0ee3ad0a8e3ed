// The start: builds the scene (Scene.cs), runs the player loop of the engine stand-in and plays the game from
// commands typed on standard input, one a line (see README.md). Host part only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>Frames run after each input.</summary>
    public const int FramesPerInput = 5;
    /// <summary>Frames the finger stays on each point of a drag step.</summary>
    public const int FramesPerStep = 2;
    /// <summary>Longest move of the finger between two frames of a drag, in world units.</summary>
    public const float DragStep = 0.2f;

    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    public static int Main(string[] args)
    {
        string prefs = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--prefs" && i + 1 < args.Length)
                prefs = args[++i];
            else
            {
                Console.Error.WriteLine("usage: example [--prefs FILE] < commands");
                return 2;
            }
        }

        Host.Reset();
        if (prefs != null)
            PlayerPrefs.FilePath = prefs;
        Scene.Build();
        Frames(10);

        string line;
        while ((line = Console.In.ReadLine()) != null)
            Execute(line);
        return 0;
    }

    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
            Host.Frame();
    }

    /// <summary>Runs one input line: echoes it, runs the command and its frames; a failure is printed with its
    /// stack trace and the next line is read.</summary>
    public static void Execute(string line)
    {
        int hash = line.IndexOf('#');
        if (hash >= 0)
            line = line.Substring(0, hash);
        line = line.Trim();
        if (line.Length == 0)
            return;
        Console.WriteLine("> " + line);
        try
        {
            string message = Run(line);
            if (!string.IsNullOrEmpty(message))
                Console.WriteLine(message);
        }
        catch (Exception e)
        {
            Console.WriteLine("error: " + e);
        }
    }

    /// <summary>Runs one command (no comment, trimmed) and returns what to print.</summary>
    public static string Run(string line)
    {
        string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        string command = parts[0].ToLowerInvariant();
        switch (command)
        {
            case "tap":
                Need(parts, 2, "tap NAME");
                return Tap(parts[1]);
            case "stage":
                Need(parts, 2, "stage N");
                return Stage(int.Parse(parts[1], Inv));
            case "drag":
                Need(parts, 2, "drag x,y x,y ...");
                Drag(parts.Skip(1).Select(Point).ToList());
                return null;
            case "touch":
                Need(parts, 2, "touch x,y");
                TouchAt(Point(parts[1]));
                return null;
            case "doubletap":
                Need(parts, 2, "doubletap x,y");
                DoubleTap(Point(parts[1]));
                return null;
            case "key":
                Need(parts, 2, "key K");
                Host.PressKey(Enum.Parse<KeyCode>(parts[1], true));
                Frames(FramesPerInput);
                return null;
            case "type":
            {
                Need(parts, 2, "type NAME TEXT");
                string rest = line.Substring(line.IndexOf(parts[1], parts[0].Length, StringComparison.Ordinal) +
                                             parts[1].Length).Trim();
                if (!Scene.InputFields.TryGetValue(parts[1], out var field))
                    return "no input field named " + parts[1];
                field.text = rest;
                Frames(FramesPerInput);
                return null;
            }
            case "wait":
                Need(parts, 2, "wait SECONDS");
                Host.Run(float.Parse(parts[1], Inv));
                return null;
            case "pause":
                Host.ApplicationPause(true);
                Frames(FramesPerInput);
                return null;
            case "resume":
                Host.ApplicationPause(false);
                Frames(FramesPerInput);
                return null;
            case "show":
                return Show();
            default:
                return "unknown command: " + parts[0] +
                       " (tap, stage, drag, touch, doubletap, key, type, wait, pause, resume, show)";
        }
    }

    static void Need(string[] parts, int count, string usage)
    {
        if (parts.Length < count)
            throw new ArgumentException("usage: " + usage);
    }

    // ------------------------------------------------------------------------------------------------------------
    // Buttons

    /// <summary>Presses a named button when a finger can reach it; says why not otherwise.</summary>
    public static string Tap(string name)
    {
        if (!Scene.Buttons.TryGetValue(name, out var button))
            return "no button named " + name;
        string why = Scene.WhyNotPressable(button);
        if (why != null)
        {
            Frames(FramesPerInput);
            return name + " is " + why;
        }
        if (name == "LevelNo")
        {
            // Its event trigger moves the number down while pressed and up again.
            Scene.LevelNoTxt.MoveDown();
            button.onClick.Invoke();
            Scene.LevelNoTxt.MoveUp();
        }
        else
        {
            button.onClick.Invoke();
        }
        Frames(FramesPerInput);
        return null;
    }

    /// <summary>Presses stage button N of the stage list; a locked one does nothing.</summary>
    public static string Stage(int n)
    {
        var button = Scene.StageButton(n);
        if (button == null)
            return "no stage " + n;
        string why = Scene.WhyNotPressable(button);
        if (why != null)
        {
            Frames(FramesPerInput);
            return why == "not interactable" ? "stage " + n + " is locked" : "stage " + n + " is " + why;
        }
        button.onClick.Invoke();
        Frames(FramesPerInput);
        return null;
    }

    // ------------------------------------------------------------------------------------------------------------
    // The finger (points in world units of the board)

    public static Vector3 Point(string text)
    {
        string[] xy = text.Split(',');
        if (xy.Length != 2)
            throw new ArgumentException("a point is x,y: " + text);
        return new Vector3(float.Parse(xy[0], Inv), float.Parse(xy[1], Inv), 0f);
    }

    static Vector3 ToScreen(Vector3 world)
    {
        Vector3 s = Camera.main.WorldToScreenPoint(world);
        return new Vector3(s.x, s.y, 0f);
    }

    /// <summary>Finger down on the first point, through the others in small steps (so every tile between them is
    /// crossed), up on the last.</summary>
    public static void Drag(IList<Vector3> points)
    {
        Host.SetMouse(ToScreen(points[0]), true);
        Frames(FramesPerInput);
        for (int i = 1; i < points.Count; i++)
        {
            MoveFinger(points[i - 1], points[i]);
            Frames(FramesPerStep);
        }
        Host.SetMouse(ToScreen(points[points.Count - 1]), false);
        Frames(FramesPerInput);
    }

    /// <summary>The finger, held down, goes from one point to the next in steps of at most DragStep.</summary>
    public static void MoveFinger(Vector3 from, Vector3 to)
    {
        int steps = Math.Max(1, (int)Math.Ceiling(Vector3.Distance(from, to) / DragStep));
        for (int s = 1; s <= steps; s++)
        {
            Host.SetMouse(ToScreen(Vector3.Lerp(from, to, (float)s / steps)), true);
            Frames(FramesPerStep);
        }
    }

    public static void TouchAt(Vector3 point)
    {
        Host.SetMouse(ToScreen(point), true);
        Frames(3);
        Host.SetMouse(ToScreen(point), false);
        Frames(FramesPerInput);
    }

    /// <summary>Two quick taps, 4 frames apart (well under 0.3 s).</summary>
    public static void DoubleTap(Vector3 point)
    {
        Vector3 s = ToScreen(point);
        Host.SetMouse(s, true);
        Frames(2);
        Host.SetMouse(s, false);
        Frames(2);
        Host.SetMouse(s, true);
        Frames(2);
        Host.SetMouse(s, false);
        Frames(FramesPerInput);
    }

    // ------------------------------------------------------------------------------------------------------------
    // What the screen shows

    /// <summary>What the screen shows, a fact a line.</summary>
    public static string Show()
    {
        var o = new StringBuilder();
        void Line(string s) => o.Append(s).Append('\n');

        Line("page: " + Scene.Pages.currentPage);
        var open = Scene.PopUps.Where(p => p.Value.activeInHierarchy && p.Value.transform.localScale.x > 0f)
            .Select(p => p.Key).ToList();
        Line("pop-up: " + (open.Count == 0 ? "none" : string.Join(", ", open)));
        Line("level: " + Scene.LevelNoText.text);
        Line("gems: in level " + Scene.InLevelGemText.text + ", stage list " + Scene.StageGemText.text +
             ", store " + Scene.StoreGemText.text + ", trade " + Scene.TradeGemText.text);
        Line("collected: " + Quote(Scene.CollectedGemText.text));
        Line("buffs: tunnel " + Scene.TunnelAmountText.text + ", speed " + Scene.SpeedAmountText.text +
             ", tile " + Scene.TileAmountText.text);
        Line("stars: level " + Scene.LevelStars.Count(s => s.activeSelf) + ", pop-up " +
             Scene.PassedStars.Count(s => s.activeSelf));
        Line("motivation: " + Quote(Scene.MotivationText.text));
        Line("header: " + Quote(Scene.HeaderText.text));
        Line("total stars: " + Scene.TotalStarText.text);
        var camera = Camera.main;
        if (camera != null)
            Line("camera: " + (camera.orthographicSize < 1000f
                ? "zoomed in on " + Pos(camera.transform.position)
                : "zoomed out"));
        Line("tutorial: " + Quote(Scene.Description.text) +
             (Scene.DescriptionText.transform.localScale.x > 0f ? "" : " (hidden)"));
        var hand = Scene.HandMove;
        if (hand != null && hand.moveList != null && hand.moveList.Count > 0)
            Line("hand: draws " + string.Join(" ", hand.moveList.Select(Pos)));
        else if (hand != null && hand.transform.GetChild(0).gameObject.activeSelf)
            Line("hand: clicks at " + Pos(hand.transform.position));

        var touch = TouchManager.touch;
        if (touch != null)
        {
            var buffs = new List<string>();
            if (touch.tunnel) buffs.Add("tunnel");
            if (touch.speed) buffs.Add("speed");
            if (touch.tile) buffs.Add("tile");
            Line("buff in use: " + (buffs.Count == 0 ? "none" : string.Join(", ", buffs)));
        }

        // The board.
        var tiles = Alive(Scene.Groups[0]).ToList();
        Line("board: " + tiles.Count + " tiles" + (tiles.Count == 0
            ? ""
            : " " + string.Join(" ", tiles.Select(t =>
                Pos(t.transform.position) + (t.GetComponent<Item>() != null && t.GetComponent<Item>().negativeColor
                    ? "d"
                    : "")))));
        foreach (var source in GameManager.buttonList.Where(b => b != null))
            Line("source " + string.Join("+", source.myButtonInfo.index ?? new List<int>()) + " " +
                 source.myButtonInfo.color + " at " + Pos(source.transform.position) +
                 (source.isCompleted ? ", complete" : "") + (source.hasSpeeder ? ", speeder" : ""));
        foreach (var timer in GameManager.timerList.Where(t => t != null))
            Line("target " + timer.index + " " + timer.color + " at " + Pos(timer.transform.position) + ": " +
                 F(timer.counter) + " s" + (timer.targetIsTouched ? ", counting" : "") +
                 (timer.isFinish ? ", arrived" : "") +
                 (timer.timeLabel != null && timer.timeLabel.activeSelf ? ", label shown" : ", label hidden"));
        Line("stars on board: " + Positions(Alive(Scene.Groups[3]).Where(s => s.activeSelf)));
        Line("gems on board: " + Positions(Alive(Scene.Groups[4]).Where(s => s.activeSelf)));
        if (Scene.TileGeneration.availableTileList.Count > 0)
            Line("offered tiles: " + Positions(Scene.TileGeneration.availableTileList.Where(t => t != null)));

        if (ListManager.lines.Count == 0)
            Line("roads: none");
        foreach (var road in ListManager.lines)
            Line("road " + road.index + " " + road.color + ": " +
                 (road.line == null ? "" : string.Join(" ", road.line.Select(Pos))));
        if (touch != null)
        {
            Line("crossroads: " + (touch.crossroads == null || touch.crossroads.Count(c => c != null) == 0
                ? "none"
                : string.Join(" ", touch.crossroads.Where(c => c != null)
                    .Select(c => Pos(c.transform.position) + (c.occupant != null ? " occupied" : "")))));
            Line("tunnels: " + Positions(touch.tunnelList));
        }
        var cars = new List<string>();
        foreach (var car in Alive(Scene.Groups[8]).Select(g => g.GetComponent<Car>()).Where(c => c != null))
        {
            var renderer = car.GetComponent<SpriteRenderer>();
            cars.Add((car.myLine.line != null ? car.myLine.index + "@" : "") + Pos(car.transform.position) +
                     (car.carStop ? " stopped" : "") + (renderer != null && !renderer.enabled ? " hidden" : ""));
        }
        Line("cars: " + (cars.Count == 0 ? "none" : string.Join(", ", cars)));

        // The stage list.
        var stages = new List<string>();
        for (int n = 1; n < Scene.StageContent.transform.childCount; n++)
        {
            var stage = Scene.StageContent.transform.GetChild(n);
            var button = stage.GetComponent<Button>();
            int lit = 0;
            for (int c = 1; c <= 3 && c < stage.childCount; c++)
                if (stage.GetChild(c).gameObject.activeSelf)
                    lit++;
            stages.Add(n + (button != null && button.interactable ? " open " + lit + "*" : " locked"));
        }
        Line("stages: " + (stages.Count == 0 ? "none" : string.Join(", ", stages)));
        Line("prices: 20 gems " + Quote(Scene.Gem20Price.text) + ", 100 gems " + Quote(Scene.Gem100Price.text) +
             ", 400 gems " + Quote(Scene.Gem400Price.text));

        // The buttons a finger can reach, and those shown but not interactable.
        var pressable = new List<string>();
        var disabled = new List<string>();
        foreach (var pair in Scene.Buttons)
        {
            string why = Scene.WhyNotPressable(pair.Value);
            if (why == null)
                pressable.Add(pair.Key);
            else if (why == "not interactable")
                disabled.Add(pair.Key);
        }
        Line("buttons: " + (pressable.Count == 0 ? "none" : string.Join(" ", pressable)));
        if (disabled.Count > 0)
            Line("not interactable: " + string.Join(" ", disabled));
        return o.ToString().TrimEnd('\n');
    }

    static IEnumerable<GameObject> Alive(GameObject group)
    {
        var list = new List<GameObject>();
        if (group == null)
            return list;
        foreach (Transform child in group.transform)
            if (child != null && child.gameObject != null)
                list.Add(child.gameObject);
        return list;
    }

    static string Positions(IEnumerable<GameObject> objects) => Positions(objects.Select(g => g.transform.position));

    static string Positions(IEnumerable<Vector3> points)
    {
        var list = points == null ? new List<string>() : points.Select(Pos).ToList();
        return list.Count == 0 ? "none" : string.Join(" ", list);
    }

    static string Quote(string s) => "\"" + (s ?? "") + "\"";

    public static string F(float v)
    {
        double r = Math.Round(v, 2);
        if (r == 0)
            r = 0;
        return r.ToString("0.##", Inv);
    }

    public static string Pos(Vector3 p) => "(" + F(p.x) + "," + F(p.y) + ")";
}
