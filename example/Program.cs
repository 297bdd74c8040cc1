/*
 * Runs the game's scripts from a console with no Unity engine. Main registers the scenes, loads
 * scene 0, then steps PlayerLoop one frame at a time, keeping each frame to 20 ms, until
 * PlayerLoop.quit is set. A background thread reads stdin into a concurrent queue. The frame loop
 * takes at most one line per frame and passes it to Scenes.Do. Show prints only what changed since
 * the last frame, and adds a world line every 50th frame.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Does Unity's part for the game's scripts: loads the title scene, runs a frame every 20 ms,
/// prints what the screen would show and turns typed lines into presses.
/// Usage: dotnet run --project example -- [server address]
/// </summary>
public static class Program
{
    /// <summary>
    /// The reader thread fills this queue and the frame loop drains it, so a concurrent queue lets
    /// both use it without locks.
    /// </summary>
    static readonly ConcurrentQueue<string> typed = new ConcurrentQueue<string>();
    /// <summary>
    /// Volatile so the frame loop sees the flag as soon as the reader thread sets it.
    /// </summary>
    static volatile bool endOfInput;
    static string shownPanels = "";
    /// <summary>
    /// Keyed by component so Text and InputField values share one map of last printed values.
    /// </summary>
    static readonly Dictionary<Component, string> shownTexts = new Dictionary<Component, string>();

    public static void Main(string[] args)
    {
        // Makes unformatted ToString calls such as "F1" print 1.5 rather than 1,5 on this thread.
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        if (args.Length > 0)
            Scenes.serverAddress = args[0];
        new Thread(ReadInput) { IsBackground = true }.Start();
        Scenes.Register();
        Application.LoadLevel(0);
        var clock = System.Diagnostics.Stopwatch.StartNew();
        for (int frame = 1; !PlayerLoop.quit; frame++)
        {
            PlayerLoop.Frame();
            // True once every 50 frames, which is once a second at 20 ms a frame.
            Show(frame % 50 == 0);
            // frames keep to real time, 20 ms each
            Thread.Sleep((int)Math.Max(0, frame * 20 - clock.ElapsedMilliseconds));
            // one command a frame, as a player presses one thing at a time
            if (typed.TryDequeue(out string line))
                Scenes.Do(line);
            // Quits only after input has ended and every queued line has run, so trailing commands
            // are not dropped.
            if (endOfInput && typed.IsEmpty)
                Application.Quit();
        }
        Environment.Exit(0);
    }

    // one command a line; wait SECONDS holds back the next line that long
    static void ReadInput()
    {
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // For example "wait 1.5" sleeps the reader for 1500 ms, which delays later lines while
            // frames keep running.
            if (line.StartsWith("wait "))
                Thread.Sleep((int)(float.Parse(line.Substring(5), CultureInfo.InvariantCulture) * 1000));
            else if (line.Trim() != "")
                typed.Enqueue(line);
        }
        // Set once ReadLine returns null.
        endOfInput = true;
    }

    static void Show(bool world)
    {
        // Gives, for example, "menu | on screen: play name" from the active panels' names and the
        // visible button and field keys.
        string panels = string.Join(" ", Scenes.panels.Where(p => p != null && p.activeInHierarchy).Select(p => p.name))
            + " | on screen: " + string.Join(" ", Scenes.buttons.Keys.Concat(Scenes.fields.Keys).Where(Scenes.OnScreen));
        if (panels != shownPanels)
            Console.WriteLine("screen: " + (shownPanels = panels));
        var texts = Object.FindObjectsOfType<Text>().Select(t => new KeyValuePair<Component, string>(t, t.text))
            .Concat(Object.FindObjectsOfType<InputField>().Select(f => new KeyValuePair<Component, string>(f, f.text)));
        foreach (var text in texts)
            if (shownTexts.TryGetValue(text.Key, out string shown) ? shown != text.Value : text.Value != "")
            {
                shownTexts[text.Key] = text.Value;
                // Newlines become " / " so each text stays on one output line.
                Console.WriteLine(text.Key.gameObject.name + ": " + text.Value.Replace("\n", " / "));
            }
        var runners = GameObject.FindGameObjectsWithTag("Player");
        // The world line needs both the once-a-second frame and at least one object tagged Player.
        if (!world || runners.Length == 0)
            return;
        var camera = Camera.main;
        // Marker x values are rounded to whole numbers. Background alphas get two decimals and
        // cover only enabled sprites that carry a background component.
        Console.WriteLine("world: " + string.Join(" ", runners.Select(r => r.name + " " + At(r.transform.position)))
            + " | camera " + At(camera.transform.position) + " size " + camera.orthographicSize.ToString("F1")
            + " | markers " + string.Join(" ", Scenes.markers.Select(m => m.localPosition.x.ToString("F0")))
            + " | backgrounds " + string.Join(" ", Object.FindObjectsOfType<SpriteRenderer>()
                .Where(s => s.enabled && s.GetComponent<background>() != null).Select(s => s.gameObject.name + " " + s.color.a.ToString("F2"))));
    }

    /// <summary>
    /// Prints x and y to one decimal, so (2.46, -1) gives "2.5,-1.0".
    /// </summary>
    static string At(Vector3 p) => p.x.ToString("F1") + "," + p.y.ToString("F1");
}
