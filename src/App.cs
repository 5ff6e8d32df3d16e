using System.Collections.Generic;

/// <summary>
/// The one instance for the whole run; a plain class, so it outlives scene loads.
/// </summary>
public class App
{
  private static App instance;

  public static App Instance
  {
    get
    {
      if (instance == null) instance = new App();
      return instance;
    }
  }

  public List<Player> players = new List<Player>();

  /// <summary>
  /// The player using that pad, or null when the pad hasn't joined.
  /// </summary>
  public Player GetPlayerByController(int controllerNum)
  {
    foreach (var player in players)
    {
      if (player.controllerNum == controllerNum) return player;
    }
    return null;
  }

  public void AddPlayer(Player player)
  {
    players.Add(player);
  }

  /// <summary>
  /// Null does nothing, so a pad that hasn't joined can press leave.
  /// </summary>
  public void RemovePlayer(Player player)
  {
    if (player == null) return;
    players.Remove(player);
  }
}
