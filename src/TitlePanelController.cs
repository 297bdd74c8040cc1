/*
 * Runs the title screen: a player with no saved name must type one before the start button
 * appears. Starting saves that name and loads a random level from the levels list.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitlePanelController : MonoBehaviour {

	public InputField nameInput;
	public int[] levels;
	public GameObject startButton;
	public GameObject nameInputObj;
	private bool firstTimePlaying = false;

	// Use this for initialization
	void Start () {
		TrollFaceData.Load ();
		if (TrollFaceData.playerName == string.Empty) {
			firstTimePlaying = true;
		}
	}

	void Update(){

		if (firstTimePlaying) {
			
			if (nameInput.text == string.Empty) {
				startButton.SetActive (false);
			} else {
				startButton.SetActive (true);
			}

		} else {
			nameInputObj.SetActive (false);
			startButton.SetActive (true);
		}
	}

	public void StartGame(){
		if (firstTimePlaying) {
			TrollFaceData.playerName = nameInput.text;
			TrollFaceData.Save ();
		}
		// Random.Range with ints excludes the upper bound, so any valid index in levels can be
		// picked.
		Application.LoadLevel (levels [Random.Range (0, levels.Length)]);
	}

	public void QuitGame(){
		Application.Quit ();
	}
}
