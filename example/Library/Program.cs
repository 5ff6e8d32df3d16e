using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using com.draritec.lib;

/// <summary>
/// Uses the library as a game script would, with the host's controls running frames of 0.1 s.
/// Arguments: a base URL, then image ids.
/// </summary>
public static class Program {

    private const string EVENT_PING = "example_ping";
    private static bool pingArrived;

    public static void Main(string[] args) {
        // Levels: progress is kept in PlayerPrefs, so a second run starts from the first's.
        Levels.Init(1);
        Levels.Register("intro");
        Levels.Register("forest");
        Levels.Register("castle");
        Console.WriteLine("Levels completed before this run: " + Levels.TotalCompleted());
        var first = Levels.Find("intro");
        first.completed = true;
        first.score = 1200;
        Levels.SaveToPlayerPrefs();
        Levels.Report();

        // Events and Delays: Delays sends the event after 1 s of frames.
        Events.Listen(EVENT_PING, OnPing, true);
        Delays.SendEvent(EVENT_PING, 1f);

        // Images: each id replaces a 200x100 placeholder once it is loaded.
        Images.Init();
        if (args.Length > 0) { Images.SetBaseURL(args[0]); }
        var placeholders = new Dictionary<string, Image>();
        for (int i = 1; i < args.Length; i++) {
            Images.Register(args[i]);
            var placeholder = new GameObject("Placeholder" + i).AddComponent<Image>();
            placeholder.rectTransform.sizeDelta = new Vector2(200f, 100f);
            Images.Replace(placeholder, args[i]);
            placeholders[args[i]] = placeholder;
        }

        for (int frame = 0; frame < 100 && !(pingArrived && Settled(placeholders)); frame++) {
            Host.RunFrame(0.1f);
            Thread.Sleep(100);
        }

        foreach (var pair in placeholders) {
            if (pair.Value.transform.childCount > 0) {
                var size = ((RectTransform)pair.Value.transform.GetChild(0)).sizeDelta;
                Console.WriteLine(pair.Key + ": downloaded, shown at " + size.x + "x" + size.y);
            }
            else {
                Console.WriteLine(pair.Key + (Images.GetInfo(pair.Key).isMissing ? ": missing" : ": not loaded in time"));
            }
        }
    }

    private static bool Settled(Dictionary<string, Image> placeholders) {
        foreach (var pair in placeholders) {
            if (pair.Value.transform.childCount == 0 && !Images.GetInfo(pair.Key).isMissing) { return false; }
        }
        return true;
    }

    private static void OnPing() {
        pingArrived = true;
        Console.WriteLine("Event " + EVENT_PING + " arrived after " + Time.time.ToString("0.0") + " s");
    }

}       // class
