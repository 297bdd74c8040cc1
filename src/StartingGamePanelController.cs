/*
 * Counts the pre-race timer down each frame, and the label stops updating once one second or less
 * remains.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartingGamePanelController : MonoBehaviour
{

	public Text countdownText;
	public float countdownTime;

	void Update(){
		countdownTime -= Time.deltaTime;

		if (countdownTime > 1) {
		countdownText.text = "GAME\nSTARTING\nGET READY\n" + countdownTime.ToString("F0");
		}
	}
}
