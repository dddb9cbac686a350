/*
 * Forwards only the pointer-enter half of a hover by sending callWhenMouseHover, with this
 * component, to eventReceiver; leaving the button sends nothing.
 */
using System;
using UnityEngine;

public class ButtonOnHoverCommand : MonoBehaviour
{
	/// <summary>
	/// Members
	/// </summary>
	public GameObject eventReceiver;
	public string callWhenMouseHover;

	/// <summary>
	/// Methods
	/// </summary>
	public void OnHover(bool isOver)
	{
		if(eventReceiver != null && String.IsNullOrEmpty(callWhenMouseHover) == false && isOver == true)
		{
			// Call
			eventReceiver.SendMessage(callWhenMouseHover, this, SendMessageOptions.DontRequireReceiver);
		}
	}
}
