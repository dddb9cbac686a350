/*
 * A UITweener that eases a UISlider's value from `from` to `to` on an in-out quadratic curve;
 * Begin starts the tween from the slider's current value.
 */
using UnityEngine;

public class TweenSliderValue : UITweener
{
	public float from = 1f;
	public float to = 0f;

	UISlider mSlider;

	public UISlider cachedSlider
	{
		get
		{
			if (mSlider == null) mSlider = gameObject.GetComponent<UISlider>();
			return mSlider;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		cachedSlider.sliderValue = EasingCurves.easeInOutQuad(factor, from, to - from, 1.0f);
	}

	static public TweenSliderValue Begin (GameObject go, float duration, float p_value)
	{
		TweenSliderValue comp = UITweener.Begin<TweenSliderValue>(go, duration);
		comp.from = comp.cachedSlider.sliderValue;
		comp.to = p_value;

		// A zero or negative duration jumps straight to the end value and disables the tween.
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
