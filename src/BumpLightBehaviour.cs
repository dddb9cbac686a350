/*
 * Makes a light wander around a base rotation. Every timeToReach seconds, Update picks a random
 * target within delta degrees of (centerRX, centerRY) and slerps towards it from the previous
 * target. Theme-loaded and lighting-offset messages both call UpdateValues, which rereads center,
 * delta and intensity from the theme and adds the user's lighting offset for that theme to the
 * Light's intensity.
 */
using UnityEngine;

public class BumpLightBehaviour : MonoBehaviour, IMessageObserver
{
	public float centerRX = 20;
	public float centerRY = 320;
	public int delta = 10;
	public int timeToReach = 3;
	
	private float _dt;
	private Quaternion _origin, _current, _target;
	
	void IMessageObserver.OnMessage(IMessage p_msg)
	{
		System.Type _msgType = p_msg.GetType();

		if (_msgType == typeof(MessageThemeLoaded))
		{
			UpdateValues();
		}
		else if (_msgType == typeof(MessageLightingOffsetForBumpChanged))
		{
			// A new "bump light behaviour" is wanted
			UpdateValues();
		}
	}

	void Awake()
	{
		// Starting at timeToReach makes the first Update exceed the threshold, so a target is
		// chosen on the first frame.
		_dt = timeToReach;


		MessageDispatcher.Instance.attachObserver(this,typeof(MessageThemeLoaded));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageLightingOffsetForBumpChanged));
	}
	void Start()
	{
	}

	private void UpdateValues()
	{
		float intensity = 0.0f;
		float bumpDelta = 0.0f;
		ThemeManager tm = ThemeManager.Instance;
		tm.GetFloatValue(ThemeStructure.SYMBOLS_LIGHT_INTENSITY, out intensity);
		// These out parameters overwrite the public fields, so inspector values hold only until
		// the first theme message arrives.
		tm.GetFloatValue(ThemeStructure.SYMBOLS_LIGHT_BUMP_RX, out centerRX);
		tm.GetFloatValue(ThemeStructure.SYMBOLS_LIGHT_BUMP_RY, out centerRY);
		tm.GetFloatValue(ThemeStructure.SYMBOLS_LIGHT_BUMP_DELTA, out bumpDelta);
		
		// Mix extra lighting with theme lighting
		float lightingOffsetValue = UserPreferences.GetLightingForTheme(ThemeManager.Instance.GetThemeName());
		// Requires a Light component on the same GameObject; e.g. a theme intensity of 1.2 plus an
		// offset of 0.3 gives 1.5.
		gameObject.GetComponent<Light>().intensity = intensity + lightingOffsetValue;
		
		// The cast truncates, e.g. a theme delta of 7.9 becomes 7.
		delta = (int) bumpDelta;

	}
	
	void Update()
	{
		_dt += Time.deltaTime;
		if (_dt > timeToReach)
		{
			_dt = 0;
			// Shifting the draw by delta centers the offset on zero: with delta 10, a draw of 0
			// gives -10 and a draw of 20 gives +10, at whichever ends GetRandom actually includes.
			int rx = GlobalUtils.GetRandom(0, 2 * delta) - delta;
			int ry = GlobalUtils.GetRandom(0, 2 * delta) - delta;
			
			_origin = Quaternion.Euler(new Vector3(centerRX, centerRY, 0));
			// The new segment starts where the previous one was headed, so the rotation changes
			// direction without jumping.
			_current = _target;
			_target = _origin * Quaternion.Euler(rx, ry, 0);
		}
		
		// _dt / timeToReach runs from 0 to 1 over each segment, so timeToReach must be positive.
		gameObject.transform.localRotation = Quaternion.Slerp(_current, _target, _dt / (float)timeToReach);
	}	
}
