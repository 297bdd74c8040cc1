/*
 * Rounds the transform's position on each axis to the nearest multiple of 0.5, so 1.3 becomes 1.5.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FitToGrid : MonoBehaviour {

	void Start () {
		enabled=false;
	}
	
	void Update () {
		Vector3 position=transform.position;
		position.x=Mathf.Round(position.x * 2 ) /2;
		position.y=Mathf.Round(position.y * 2 ) /2;
		position.z=Mathf.Round(position.z * 2 ) /2;
		transform.position=position;
	}
}
