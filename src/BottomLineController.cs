/*
 * Spins the assigned sprite at 160 degrees per second in the negative Z direction.
 */
using UnityEngine;

public class BottomLineController : MonoBehaviour
{
	public UISprite progressCircleToRotate;
	
	public void FixedUpdate()
	{
		if(progressCircleToRotate != null)
		{
			progressCircleToRotate.transform.Rotate(0.0f, 0.0f, -160.0f * Time.deltaTime);
		}
	}
}
