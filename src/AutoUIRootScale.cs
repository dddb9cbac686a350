/*
 * Sets the UIRoot's manual height from the screen size, so that a baseUIWidth by baseUIHeight
 * layout stays fully visible. It recalculates only when the resolution changes.
 */
using UnityEngine;

public class AutoUIRootScale : MonoBehaviour
{
	public int baseUIWidth = 1024;
	public int baseUIHeight = 640;
	private UIRoot _uiRoot;
	private float _lastW;
	private float _lastH;
	
	void Awake () 
	{
		_uiRoot = GetComponent<UIRoot>();
		AdjustManualHeight();
	}
	
	private void Update ()
	{
		AdjustManualHeight();
	}
	
	private void AdjustManualHeight()
	{
		if( _lastW != Screen.width || _lastH != Screen.height )
		{
			_lastW = Screen.width;
			_lastH = Screen.height;
			
			float currentRatio = (float)Screen.width / (float)Screen.height;
			float desiredRatio = (float)baseUIWidth / (float)baseUIHeight;
			
			if( currentRatio < desiredRatio)
			{
				// On an 800x600 screen the aspect 1.33 is below 1.6, so the height becomes 600 /
				// (800/1024) = 768, which keeps the full base width visible.
				_uiRoot.manualHeight = (int)(Screen.height / Mathf.Max( 0.1f, (float)Screen.width / (float)baseUIWidth ));
			}
			else
			{
				_uiRoot.manualHeight = baseUIHeight;
			}
		}
	}
}
