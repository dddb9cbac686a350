using UnityEngine;

public class CameraEffects : MonoBehaviour, IMessageObserver
{
	private Fisheye _fisheye;
	private float time;

	public float effectTime = 0.2f;
	public float maxStrength = 0.3f;

	void IMessageObserver.OnMessage(IMessage p_msg)
	{
		System.Type type = p_msg.GetType();
		if (type == typeof(MessageMahjongGameIsBeingShuffled))
        {
        _fisheye.enabled = true;
		time = 0;
        }
	}

    //setting _fisheye variable in Awake instead of Start 
    //in order to be able to disable this script before the Start of any other script 
    public void Awake()
    {
    _fisheye = GetComponent<Fisheye>();
    _fisheye.enabled = false;
    }
	
    // Eventhandling
	void Start ()
	{
		MessageDispatcher.Instance.attachObserver( this, typeof(MessageMahjongGameIsBeingShuffled) );
	}
	
    // Response to Event
	void Update ()
	{
	    if (_fisheye.enabled)
        {
        time += Time.deltaTime;
        time = Mathf.Min(effectTime, time);
        if (time >= effectTime)
        {
        _fisheye.enabled = false;
        }

          _fisheye.strengthX = EasingCurves.easeInOutSine(time, 0, maxStrength, effectTime / 2);
          _fisheye.strengthY = EasingCurves.easeInOutSine(time, 0, maxStrength, effectTime / 2);
        }
	}
}
