/*
 * Loads the lobby scene, builds the main menu's four slots of markers and models in code, then
 * drives the lobby from standard input until it ends. For each line, its words press pad buttons
 * or set sticks, one 0.1 s frame runs, the buttons are released, and the frame's state is printed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using com.draritec.lib;

/// <summary>
/// Unity's part for the lobby: builds the lobby scene's objects in code, then runs one frame of
/// 0.1 s per line of standard input and prints the lobby after each.
/// </summary>
public static class Program
{
  public static void Main()
  {
    SceneManager.LoadSceneAsync("lobby");
    // Running a frame finishes the pending load, so the objects below are made after it.
    Host.RunFrame(0.1f);

    var menu = new GameObject("MainMenu").AddComponent<MainMenu>();
    menu.playerJoined = new GameObject[4];
    menu.playerWaitingToJoin = new GameObject[4];
    menu.playerModels = new GameObject[4];
    menu.playerColors = new[] { new Color(1f, 0f, 0f), new Color(0f, 0f, 1f), new Color(0f, 1f, 0f), new Color(1f, 1f, 0f) };
    var material = new Material(Shader.Find("Standard"));
    for (int i = 0; i < 4; i++)
    {
      menu.playerJoined[i] = new GameObject("Joined" + i);
      menu.playerWaitingToJoin[i] = new GameObject("Waiting" + i);
      menu.playerModels[i] = new GameObject("Model" + i);
      var body = new GameObject("Body");
      body.transform.SetParent(menu.playerModels[i].transform);
      body.AddComponent<MeshRenderer>().sharedMaterial = material;
    }

    string line;
    for (int frame = 1; (line = Console.ReadLine()) != null; frame++)
    {
      var pressed = new List<KeyCode>();
      foreach (var word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
      {
        if (!Apply(word, pressed)) Console.WriteLine("unknown word: " + word);
      }
      Host.RunFrame(0.1f);
      // Releasing after the frame makes each button word a one-frame tap, so a later line can
      // press the same key again.
      foreach (var key in pressed) Host.Release(key);
      Print(frame, menu);
    }
  }

  /// <summary>
  /// "0A" presses pad 0's A for this frame; "1x=1" sets pad 1's left stick until changed.
  /// </summary>
  private static bool Apply(string word, List<KeyCode> pressed)
  {
    // Empty words were split away, so word[0] exists; a first character that is no digit falls
    // outside 0-3 and is rejected.
    int pad = word[0] - '0';
    if (word.Length < 2 || pad < 0 || pad > 3) return false;
    var rest = word.Substring(1);

    Pads.Buttons button;
    // TryParse is case-sensitive and also takes numbers, so "0Start" and "07" both give button 7,
    // while IsDefined rejects "05".
    if (Enum.TryParse(rest, out button) && Enum.IsDefined(button))
    {
      // For "1Start": 350 + 1 * 20 + 7 = 377, the key Pads.ButtonDown reads for pad 1's Start.
      var key = KeyCode.Joystick1Button0 + pad * 20 + (int)button;
      Host.Press(key);
      pressed.Add(key);
      return true;
    }

    float value;
    if ((rest.StartsWith("x=") || rest.StartsWith("y=")) && float.TryParse(rest.Substring(2), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
    {
      // "2y=-0.5" sets axis Joy3Y to -0.5, which stays until another word changes it.
      Host.SetAxis("Joy" + (pad + 1) + rest.Substring(0, 1).ToUpperInvariant(), value);
      return true;
    }
    return false;
  }

  private static void Print(int frame, MainMenu menu)
  {
    var text = frame + " scene=" + SceneManager.GetActiveScene().name;
    text += " players=" + string.Join(",", App.Instance.players.Select(p => "pad" + p.controllerNum + "@slot" + p.slot));
    // The lobby's objects are gone once another scene has loaded.
    if (menu)
    {
      text += " joined=" + Slots(menu.playerJoined) + " waiting=" + Slots(menu.playerWaitingToJoin);
      text += " turn=" + string.Join(",", menu.playerModels.Select(m => m.transform.localEulerAngles.y.ToString("0", CultureInfo.InvariantCulture)));
      // Reading material gives each Body renderer its own copy of the shared material.
      text += " colour=" + string.Join(",", menu.playerModels.Select(m => Hex(m.GetComponentsInChildren<Renderer>()[0].material.color)));
    }
    Console.WriteLine(text);
  }

  private static string Slots(GameObject[] markers)
  {
    // Indices of active markers, such as "0,2" when only slots 0 and 2 show theirs.
    return string.Join(",", Enumerable.Range(0, markers.Length).Where(i => markers[i].activeSelf));
  }

  private static string Hex(Color color)
  {
    // Channels are truncated: yellow prints ffff00, and 0.5 prints 7f.
    return ((int)(color.r * 255)).ToString("x2") + ((int)(color.g * 255)).ToString("x2") + ((int)(color.b * 255)).ToString("x2");
  }
}
