/*
 * Starts a connection, using the typed name when one was entered and otherwise keeping the
 * manager's current name.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartPanelController : MonoBehaviour
{

	public MainUIController mainUI;
	public NetworkManager networkManager;
	public InputField nameInput;

	public void connect(){

		if (nameInput.text != string.Empty) {
			networkManager.userName = nameInput.text;
		}

		networkManager.Connect();
	}
}
