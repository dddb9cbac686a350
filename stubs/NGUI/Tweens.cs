// Stand-in for the NGUI UI kit's tweens (UITweener, TweenAlpha, TweenPosition, TweenScale, TweenColor).
// Each frame Update moves the factor by Time.deltaTime / duration, forward or back, and samples it; at the end
// the tween disables itself, calls onFinished, then sends callWhenFinished to eventReceiver with the tween.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public delegate void OnFinished(UITweener tween);

	public OnFinished onFinished;
	public GameObject eventReceiver;
	public string callWhenFinished;
	public float duration = 1f;

	private float mFactor = 0f;
	private bool mForward = true;

	public void Update()
	{
		float l_step = duration > 0f ? Time.deltaTime / duration : 1f;
		mFactor = Mathf.Clamp01(mFactor + (mForward ? l_step : -l_step));
		bool l_isFinished = mForward ? mFactor >= 1f : mFactor <= 0f;
		Sample(mFactor, l_isFinished);
		if (l_isFinished)
		{
			enabled = false;
			if (onFinished != null) onFinished(this);
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			{
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public void Sample(float factor, bool isFinished)
	{
		OnUpdate(Mathf.Clamp01(factor), isFinished);
	}

	public void Play(bool forward)
	{
		mForward = forward;
		enabled = true;
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	static public T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T l_comp = go.GetComponent<T>();
		if (l_comp == null) l_comp = go.AddComponent<T>();
		l_comp.duration = duration;
		l_comp.mFactor = 0f;
		l_comp.mForward = true;
		l_comp.onFinished = null;
		l_comp.eventReceiver = null;
		l_comp.callWhenFinished = null;
		l_comp.enabled = true;
		return l_comp;
	}

	// A tween begun with no duration takes its end value at once.
	static protected T EndIfInstant<T>(T p_comp) where T : UITweener
	{
		if (p_comp.duration <= 0f)
		{
			p_comp.Sample(1f, true);
			p_comp.enabled = false;
		}
		return p_comp;
	}
}

// Tweens the alpha of the object's UIPanel, else of the first UIWidget on it or under it.
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	private float mAlpha = 1f;

	public float alpha
	{
		get
		{
			UIPanel l_panel = GetComponent<UIPanel>();
			if (l_panel != null) return l_panel.alpha;
			UIWidget l_widget = GetComponentInChildren<UIWidget>();
			return l_widget != null ? l_widget.alpha : mAlpha;
		}
		set
		{
			mAlpha = value;
			UIPanel l_panel = GetComponent<UIPanel>();
			UIWidget l_widget = GetComponentInChildren<UIWidget>();
			if (l_panel != null) l_panel.alpha = value;
			else if (l_widget != null) l_widget.alpha = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		alpha = Mathf.Lerp(from, to, factor);
	}

	static public TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha l_comp = UITweener.Begin<TweenAlpha>(go, duration);
		l_comp.from = l_comp.alpha;
		l_comp.to = alpha;
		return EndIfInstant(l_comp);
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localPosition = Vector3.Lerp(from, to, factor);
	}

	static public TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition l_comp = UITweener.Begin<TweenPosition>(go, duration);
		l_comp.from = go.transform.localPosition;
		l_comp.to = pos;
		return EndIfInstant(l_comp);
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localScale = Vector3.Lerp(from, to, factor);
	}

	static public TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale l_comp = UITweener.Begin<TweenScale>(go, duration);
		l_comp.from = go.transform.localScale;
		l_comp.to = scale;
		return EndIfInstant(l_comp);
	}
}

// Tweens the color of the object's UIWidget; from and to are set with the object.
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		UIWidget l_widget = GetComponent<UIWidget>();
		if (l_widget != null) l_widget.color = Color.Lerp(from, to, factor);
	}
}
