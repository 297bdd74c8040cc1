/*
 * Pause menu buttons that toggle all audio, quit the application, or hide this panel to resume.
 */
using UnityEngine;

public class PausePanelController : MonoBehaviour
{

	public void MuteAudio(){
		AudioListener.pause = !AudioListener.pause;
	}

	public void QuitGame(){
		Application.Quit ();
	}

	public void Continue(){
		this.gameObject.SetActive (false);
	}

}
