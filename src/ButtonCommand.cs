/*
 * On a click, posts the theme's high-selection sound effect unless isPlaySoundOnClick is off. It
 * then sends the callWhenFinished message, with this component as the argument, to eventReceiver.
 */
using System;
using UnityEngine;

public class ButtonCommand : MonoBehaviour
{
	public GameObject eventReceiver;
	public string callWhenFinished;
	
	public bool isPlaySoundOnClick = true;
	
	public void OnClick()
	{
		if(isPlaySoundOnClick)
		{
			MessageDispatcher.Instance.postMessage( MessagePlayAudioFx.Create(ThemeManager.Instance.GetThemeFx(ThemeStructure.GAMEEVENT_FX_HIGH_SELECTION), 
			                                                                  MessagePlayAudioFx.TYPE.STANDARD_FX));
		}
		
		if(eventReceiver != null && String.IsNullOrEmpty(callWhenFinished) == false)
		{
			eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
		}
	}
}
