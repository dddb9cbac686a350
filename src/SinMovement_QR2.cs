/*
 * Sets x to 5·sin(0.5·time), swaying once every 12.6 seconds.
 */
using UnityEngine;

public class SinMovement_QR2 : MonoBehaviour {
	
	// Update is called once per frame
	void Update () {

		transform.position = new Vector3(Mathf.Sin(Time.time*0.5f)*5, 0, 0);

	}

}
