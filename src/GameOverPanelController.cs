/*
 * Builds the end-of-race results text from the server's player list and, on restart, either shows
 * a one-time rating popup or reconnects for a new race.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOverPanelController : MonoBehaviour
{

  public Text resultsText;
  public NetworkManager network;
  public MainUIController mainUI;
  public GameObject ratingPopup;

  public void ShowResults(JSONObject obj)
  {
    resultsText.text = "Race Over!\nResults\n";
    int place = 1;
    
    // Places are numbered in list order, so the server's ordering decides the ranking; mx is
    // printed rounded to whole metres.
    for (int i = 0; i < obj.GetField ("players").list.Count; i++)
    {
      resultsText.text += place  + ": " + obj.GetField ("players").list [i].GetField ("name").str + " " + obj.GetField ("players").list [i].GetField("mx").n.ToString("F0") + "m\n";
      place++;
    }
  }

  public void Restart()
  {
    mainUI.inGamePanel.furthestTravled = 0;

    // The first restart only shows the popup and sets the flag, so a second call is needed to
    // reconnect.
    if (PlayerPrefs.GetInt("RatingShown", 0) == 0)
    {
      PlayerPrefs.SetInt("RatingShown", 1);
      ratingPopup.SetActive(true);
    }
    else
    {
      ratingPopup.SetActive(false);
      mainUI.gameState = MainUIController.GameState.ClientConnect;
      mainUI.UpdateUIState();
      network.Connect();
    }
  }
}
