/*
 * Maps the current game state onto which UI panels are shown: callers set gameState and then call
 * UpdateUIState, which activates the panel for that state and hides the others. It also sets the
 * static in-game flag on the player controller and destroys objects tagged Player when the race
 * finishes. UpdateUIState leaves the pause panel as it is.
 */
using UnityEngine;

public class MainUIController : MonoBehaviour
{

  public enum GameState
  {
    Start,
    ClientConnect,
    WaitingForPlayers,
    StartingGame,
    InGame,
    FinishedGame,
    ConnectionError
  }

  public GameObject startPanel;
  public GameObject connectingPanel;
  public GameObject waitingForPlayersPanel;
  public GameObject startingGamePanel;
  public GameObject playingPanel;
  public GameObject endOfGamePanel;
  public GameObject connectionLostPanel;
  public GameObject pausePanel;

  public InGamePanelController inGamePanel;
  public StartingGamePanelController startingGamePanelController;
  public WaitingForNewPlayersPanel waitingForNewPlayersPanel;

  public GameState gameState;

  // Use this for initialization
  void Start()
  {
    // Overwrites any inGamePanel assigned in the inspector with the component on the playing
    // panel.
    inGamePanel = playingPanel.GetComponent<InGamePanelController> ();
  }
    
  public void UpdateUIState()
  {
    if (this.gameState == GameState.Start)
    {
      startPanel.SetActive(true);
    }
    else
    {
      startPanel.SetActive(false);
    }

    if (this.gameState == GameState.ClientConnect)
    {
      connectingPanel.SetActive(true);
    }
    else
    {
      connectingPanel.SetActive(false);
    }

    if (this.gameState == GameState.StartingGame)
    {
      startingGamePanel.SetActive(true);
    }
    else
    {
      startingGamePanel.SetActive(false);
    }

    if (this.gameState == GameState.WaitingForPlayers)
    {
      waitingForPlayersPanel.SetActive(true);
    }
    else
    {
      waitingForPlayersPanel.SetActive(false);
    }

    if (this.gameState == GameState.InGame)
    {
      playingPanel.SetActive(true);
      // The flag is set to false for every state other than InGame, whatever else set it before.
      PlayerController.inGame = true;
    }
    else
    {
      playingPanel.SetActive(false);
      PlayerController.inGame = false;
    }
      
    if (this.gameState == GameState.FinishedGame)
    {
      // Players are destroyed before the results panel appears, and again on each call made while
      // the state is FinishedGame.
      CleanUpPlayers();
      endOfGamePanel.SetActive(true);
    }
    else
    {
      endOfGamePanel.SetActive(false);
    }
      
    if (this.gameState == GameState.ConnectionError)
    {
      connectionLostPanel.SetActive(true);
    }
    else
    {
      connectionLostPanel.SetActive(false);
    }
  }

  //clean up the player objects 
  public void CleanUpPlayers()
  {
    // FindGameObjectsWithTag returns only active objects, so inactive tagged players are not
    // destroyed.
    GameObject[] gos = GameObject.FindGameObjectsWithTag ("Player");
    for (int i = 0; i < gos.Length; i++)
    {
      Destroy (gos [i]);
    }
  }
    
  public void Pause()
  {
    pausePanel.SetActive(true);
  }

}
