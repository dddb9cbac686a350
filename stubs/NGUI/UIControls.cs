// Stand-in for the NGUI UI kit's controls and helpers (UISlider, UIPopupList, UIEventListener, UICamera,
// NGUITools). A slider or popup change is sent, as in NGUI, to eventReceiver's function named functionName
// (SendMessage); with no receiver set, to the control's own game object. Clicks arrive as the OnClick message.
using System.Collections.Generic;
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";

	private float mValue = 1f;

	public float sliderValue
	{
		get { return mValue; }
		set
		{
			float l_value = Mathf.Clamp01(value);
			if (l_value != mValue)
			{
				mValue = l_value;
				Notify();
			}
		}
	}

	private void Start()
	{
		Notify();
	}

	private void Notify()
	{
		GameObject l_receiver = eventReceiver != null ? eventReceiver : gameObject;
		if (!string.IsNullOrEmpty(functionName)) l_receiver.SendMessage(functionName, mValue, SendMessageOptions.DontRequireReceiver);
	}
}

public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	public GameObject eventReceiver;
	public string functionName = "OnSelectionChange";

	private string mSelection;

	public string selection
	{
		get { return mSelection; }
		set
		{
			if (mSelection != value)
			{
				mSelection = value;
				GameObject l_receiver = eventReceiver != null ? eventReceiver : gameObject;
				if (!string.IsNullOrEmpty(functionName)) l_receiver.SendMessage(functionName, mSelection, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);

	public VoidDelegate onClick;

	private void OnClick()
	{
		if (onClick != null) onClick(gameObject);
	}

	static public UIEventListener Get(GameObject go)
	{
		UIEventListener l_listener = go.GetComponent<UIEventListener>();
		if (l_listener == null) l_listener = go.AddComponent<UIEventListener>();
		return l_listener;
	}
}

public class UICamera : MonoBehaviour
{
	static public GameObject selectedObject;

	static public bool IsHighlighted(GameObject go)
	{
		return go != null && go == selectedObject;
	}
}

static public class NGUITools
{
	static public void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}
}
