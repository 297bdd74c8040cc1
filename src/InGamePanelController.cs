/*
 * Drives the in-race display: tracks the furthest x the local player has reached for the distance
 * label, places progress bar markers from server player positions, and turns button presses into
 * input on the static player. The static player must be set before Update runs, because Update
 * reads its position each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGamePanelController : MonoBehaviour
{
  public static PlayerController player;

  public Text distanceText;
  public float furthestTravled;
  public UnityEngine.GameObject[] playerMarkers;

  private float furthestSoFar;
  private int leader;

  public GameObject endOfLevel;
  private float lengthOfLevel = 0;

  public GameObject progressBar;
  private float lengthOfProgressBar = 0;
  private float leftXOfProgresBar = 0;

  public Transform playerMarker;

  public Text leaderBoard;

  // Use this for initialization
  void Start()
  {
    lengthOfLevel = endOfLevel.transform.position.x;
    lengthOfProgressBar = progressBar.GetComponent<RectTransform>().rect.width;
    // The bar is centred, so its left edge is minus half its width in local coordinates.
    leftXOfProgresBar = -(lengthOfProgressBar / 2);
  }

  // Update is called once per frame
  void Update()
  {
    float playerX = player.transform.position.x;
    if (furthestTravled < playerX)
    {
      furthestTravled = playerX;
    }
    distanceText.text = furthestTravled.ToString("F0")+"m";
  }

  //display the progress bar in game
  public void CreateLevelProgressBar(JSONObject players)
  {
    for (int i = 0; i < players.Count; i++)
    {
      float x = players [i].GetField ("x").n;

      float percentage = 0; //float from 0 to 100
      float markerX = 0; //right co-ord of the marker
      // A player at exactly x zero keeps its marker where it was.
      if (x != 0)
      {
        // Example: x 50 on a level ending at 200 gives 25 percent, and on a 400-wide bar the
        // marker goes to -200 + 100 + 5 = -95.
        percentage = x / lengthOfLevel * 100;
        markerX = lengthOfProgressBar * percentage / 100;
        if (players [i].GetField ("uid").str == TrollFaceData.uid)
        {
          playerMarker.localPosition = new Vector3 (leftXOfProgresBar + (markerX + 5), 0, 0);
        } else
        {
          // Remote markers are picked by the player's index in the server list.
          playerMarkers [i].transform.localPosition = new Vector3 (leftXOfProgresBar + (markerX + 5), 0, 0);
        }
      }
    }
  }

  public void LeftDown()
  {
    player.touchMovement = -1;
  }

  public void LeftUp()
  {
    player.touchMovement = 0;
  }

  public void RightDown()
  {
    player.touchMovement = 1;
  }

  public void RightUp()
  {
    player.touchMovement = 0;
  }

  public void Jump()
  {
    player.Jump ();
  }
}
