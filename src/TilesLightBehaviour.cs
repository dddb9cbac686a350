/*
 * Sets this object's Light intensity from the current theme's tiles-light float whenever a
 * MessageThemeLoaded message arrives, registering for that message in Awake.
 */
using UnityEngine;
using System;

public class TilesLightBehaviour : MonoBehaviour, IMessageObserver
{
	void IMessageObserver.OnMessage(IMessage p_msg) {
		Type l_type = p_msg.GetType();
		
		if(l_type == typeof(MessageThemeLoaded))
		{
			float l_value = 0f;
			
			ThemeManager l_themeManager = ThemeManager.Instance;
			
			l_themeManager.GetFloatValue(ThemeStructure.TILES_LIGHT_INTENSITY, out l_value);
			
			GetComponent<Light>().intensity = l_value;
		}
	}
	
	void Awake()
	{
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageThemeLoaded));
	}
}
