/*
 * Lists the names of players who join while waiting, and clears the list each time the panel is
 * shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class WaitingForNewPlayersPanel : MonoBehaviour {

	public Text waitingText;

	void OnEnable(){
		waitingText.text = string.Empty;
	}

	public void PlayerJoined(JSONObject player){
		waitingText.text += player.GetField ("name").str +"\n";
	}
}
