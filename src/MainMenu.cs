/*
 * Runs a join lobby for four pads: A on a pad with no player adds one, B removes that pad's
 * player, and Start from the first player loads the "main" scene. Each joined slot's model turns
 * with its player's left stick, and UpdateUI redraws the slot indicators after every change.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using com.draritec.lib;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
  /// <summary>
  /// Set once by StartGame so that a later Start press, while the scene is still loading, asks for
  /// no second load.
  /// </summary>
  private bool startingGame;

  public GameObject[] playerJoined;
  public GameObject[] playerWaitingToJoin;

  public GameObject[] playerModels;

  public Color[] playerColors;

	// Use this for initialization
	void Start ()
  {
    
    App.Instance.players = new System.Collections.Generic.List<Player>();
    Pads.Init();
    UpdateUI();

    for (int i = 0; i < playerJoined.Length; i++)
    {
      if (playerJoined[i] != null) playerJoined[i].SetActive(false);
      if (playerWaitingToJoin[i] != null) playerWaitingToJoin[i].SetActive(true);
    }

    // Expects at least four models and colours; every renderer under model i takes colour i.
    for (int i = 0; i < 4; i++)
    {
      var renderers = playerModels[i].GetComponentsInChildren<Renderer>();
      for (int j = 0; j < renderers.Length; j++)
      {
        renderers[j].material.color = playerColors[i];
      }
    }
  }

  // Update is called once per frame
  void Update ()
  {
    for (int i = 0; i < 4; i++)
    {
      var player = App.Instance.GetPlayerByController(i);

      if (i < App.Instance.players.Count)
      {
        // Model i turns with the stick of the player in slot i, not pad i; full deflection gives
        // 200 degrees a second, negated.
        playerModels[i].transform.Rotate(Vector3.up * Pads.LeftStick(App.Instance.players[i].controllerNum).x * Time.deltaTime * -200f);
      }

      if (Pads.ButtonDown(i, Pads.Buttons.A))
      {
        if (player == null)
        {
          // The second argument is the current count, so the first joiner gets 0 and the next gets
          // 1.
          App.Instance.AddPlayer(new Player(i, App.Instance.players.Count));
          UpdateUI();
        }
      }
      else if (Pads.ButtonDown (i, Pads.Buttons.B))
      {
        App.Instance.RemovePlayer(player);
        UpdateUI();
      }
    }

    if (App.Instance.players.Count > 0 && Pads.ButtonDown(App.Instance.players[0].controllerNum, Pads.Buttons.Start))
    {
      StartGame();
    }
	}

  private void UpdateUI()
  {
    for (int i = 0; i < playerJoined.Length; i++)
    {
      if (playerJoined[i] != null)
      {
        playerJoined[i].SetActive(i < App.Instance.players.Count);
        playerWaitingToJoin[i].SetActive(i >= App.Instance.players.Count);
      }
    }
  }

  private void StartGame()
  {
    if (startingGame) return;
    startingGame = true;

    SceneManager.LoadSceneAsync("main");
  }
}
