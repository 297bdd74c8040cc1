/*
 * Spawns the local player at a random spawn point and passes its transform or controller to the
 * network manager, the camera and the in-game panel, which read it afterwards.
 */
using UnityEngine;

public class PlayerSpawnerController : MonoBehaviour {

	public Transform[] spawnPoints;
	public GameObject playerPrefab;
	public NetworkManager netManager;

	public void SpawnPlayer(){
		Transform spawnpoint = spawnPoints [Random.Range (0, spawnPoints.Length)];
		GameObject player = (GameObject)Instantiate (playerPrefab, spawnpoint.position, transform.rotation);
		netManager.player = player.transform;
        MultiBotCameraController.player = player.transform;
        InGamePanelController.player = player.GetComponent<PlayerController>();
	}
}
