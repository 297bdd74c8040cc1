/*
 * Spins this object about its local z axis by speed degrees per second, scaled by frame time;
 * right reverses the direction.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Rotate : MonoBehaviour {

	public bool right;
	public float speed;

	private void Update()
	{
		if (right == false) 
		{
			transform.Rotate(Vector3.forward * (Time.deltaTime * speed));
		} 
		else 
		{
			transform.Rotate(-Vector3.forward * (Time.deltaTime * speed));
		}
		
		
	}
}
