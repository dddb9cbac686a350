/*
 * Highlights up to six label targets while the pointer is over the button. Each non-null target's
 * UILabel switches to an outline effect on hover and back to a shadow effect otherwise. Disabling
 * the component puts every target back to shadow. Re-enabling it after a highlight applies the
 * hover state reported by UICamera again.
 */
using UnityEngine;

public class ButtonLayoutCommand : MonoBehaviour
{
	public GameObject tweenTarget1;
	public GameObject tweenTarget2;
	public GameObject tweenTarget3;
	public GameObject tweenTarget4;
	public GameObject tweenTarget5;
	public GameObject tweenTarget6;
	public Color colorHover = new Color(0.2f, 0.6f, 0.2f, 1);
	public Vector3 scaleHover = new Vector3(1.0f, 1.0f, 1.0f);
	public float colorTweenDuration  = 0.2f;
	public float scaleTweenDuration  = 0.2f;
	
	protected Color mInitialColor;
	protected Vector3 mInitialScale;
	
	private bool mStarted = false;
	/// <summary>
	/// Last hover state applied; OnEnable uses it to decide whether to query UICamera again.
	/// </summary>
	private bool mHighlighted = false;
	
	public Color defaultColor { get { if (!mStarted) Init(); return mInitialColor; } set { mInitialColor = value; } }
	
	private void Start ()
	{
		if(mStarted == false)
		{
			Init();
			mStarted = true;
		}
	}
	protected virtual void OnEnable ()
	{
		// If the tween is currently active, highlight it
		if(mStarted && mHighlighted)
		{
			// A component re-enabled under the pointer stays highlighted, and one enabled
			// elsewhere is reset to shadow.
			OnHover( UICamera.IsHighlighted(gameObject) );
		}
	}
	
	private void OnDisable ()
	{
		AdjustItemColor(false, tweenTarget1);
		AdjustItemColor(false, tweenTarget2);
		AdjustItemColor(false, tweenTarget3);
		AdjustItemColor(false, tweenTarget4);
		AdjustItemColor(false, tweenTarget5);
		AdjustItemColor(false, tweenTarget6);
	}
	
	protected void Init ()
	{
		OnEnable();
	}
	
	/// <summary>
	/// Hover can arrive before Unity calls Start, so Start is forced here to run Init once and set
	/// mStarted.
	/// </summary>
	public virtual void OnHover (bool isOver)
	{
		if(enabled)
		{
			if(mStarted == false)
			{
				Start();
			}
			
			AdjustItemColor(isOver, tweenTarget1);
			AdjustItemColor(isOver, tweenTarget2);
			AdjustItemColor(isOver, tweenTarget3);
			AdjustItemColor(isOver, tweenTarget4);
			AdjustItemColor(isOver, tweenTarget5);
			AdjustItemColor(isOver, tweenTarget6);
			
			mHighlighted = isOver;
		}
	}
	
	/// <summary>
	/// Null targets are skipped, but each non-null target must carry a UILabel for the effect to be
	/// set.
	/// </summary>
	private void AdjustItemColor(bool isOver, GameObject p_tweenTarget)
	{
		if(p_tweenTarget != null)
		{
			UILabel label = p_tweenTarget.GetComponent<UILabel>();
			label.effectStyle = isOver ? UILabel.Effect.Outline : UILabel.Effect.Shadow;
			
		}
	}
}
