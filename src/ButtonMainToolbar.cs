/*
 * Gives a toolbar label its click and hover feedback. A click plays the high-selection sound, runs
 * the label's scale tween forward and sends callWhenFinished to eventReceiver. Hovering plays the
 * color tween forward on enter and in reverse on exit. Awake disables both tweens so they start
 * idle, and makes the scale tween's finish call OnFinishedScaling, which plays it backward, so a
 * click produces a pulse that returns to the starting scale.
 */
using System;
using UnityEngine;

public class ButtonMainToolbar : MonoBehaviour
{
	public UILabel label;
	public GameObject eventReceiver;
	public string callWhenFinished;
	
    public UILabel Label
    {
        get { return label; }
        set { label = value; }
    }
	
	TweenColor tweenColorOnClicked;
	TweenScale tweenScaleOnClicked;
	public void Awake()
	{
		if(label != null)
		{
			tweenColorOnClicked = label.GetComponent<TweenColor>();
			if(tweenColorOnClicked != null)
			{
				tweenColorOnClicked.enabled = false;
			}
			tweenScaleOnClicked = label.GetComponent<TweenScale>();
			if(tweenScaleOnClicked != null)
			{
				tweenScaleOnClicked.enabled = false;
				tweenScaleOnClicked.onFinished = OnFinishedScaling;
			}
		}
	}
	
	public void OnClick()
	{
		MessageDispatcher.Instance.postMessage( MessagePlayAudioFx.Create(ThemeManager.Instance.GetThemeFx(ThemeStructure.GAMEEVENT_FX_HIGH_SELECTION), 
		                                                                  MessagePlayAudioFx.TYPE.STANDARD_FX));
		
		if(tweenScaleOnClicked != null)
		{
			tweenScaleOnClicked.enabled = true;
			tweenScaleOnClicked.Play(true);
		}
		
		if(eventReceiver != null && String.IsNullOrEmpty(callWhenFinished) == false)
		{
			eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void OnHover(bool isOver)
	{
		if(tweenColorOnClicked != null)
		{
			tweenColorOnClicked.enabled = true;
			tweenColorOnClicked.Play(isOver);
		}
	}
	public void OnFinishedScaling(UITweener tween)
	{
		tween.Play(false);
	}
}
