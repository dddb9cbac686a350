/*
 * Shows two planes while scene 1 loads additively. When a MessageHideSplashScreen message arrives,
 * it waits 0.3 s, fades both planes' alpha from 1 to 0 over 0.3 s, then disables this camera,
 * hides the planes and detaches from the dispatcher.
 */
using UnityEngine;
using System.Collections;
using System;

public class SplashScreen : MonoBehaviour, IMessageObserver
{
	public GameObject plane1 = null;
	public GameObject plane2 = null;
	
	void IMessageObserver.OnMessage(IMessage p_msg) {
		Type l_type = p_msg.GetType();
		
		if(l_type == typeof(MessageHideSplashScreen))
		{
			StartCoroutine(FadeOut());
		}
	}
	
    void Start()
	{
		Application.LoadLevelAdditive(1);

		MessageDispatcher.Instance.attachObserver(this, typeof(MessageHideSplashScreen));
	}
 
    // Update is called once per frame
    void Update()
	{
	
	}
	
	private IEnumerator FadeOut()
	{
		yield return new WaitForSeconds(0.3f);
		
		Renderer l_r1 = plane1.GetComponent<Renderer>();
		Renderer l_r2 = plane2.GetComponent<Renderer>();
		
		// Time is added before the check, so the loop stops once 0.3 s have passed without ever
		// drawing alpha 0; hiding the planes afterwards finishes the fade.
		for(float l_time = 0f, TIME_FOR_FADE_OUT = 0.3f ; (l_time += Time.deltaTime) < TIME_FOR_FADE_OUT; )
		{
			l_r1.material.color = new Color(1f, 1f, 1f, Mathf.Max(0f, Mathf.Min(1f, EasingCurves.easeInOutQuart(l_time, 1f, -1f, TIME_FOR_FADE_OUT))));
			l_r2.material.color = new Color(1f, 1f, 1f, Mathf.Max(0f, Mathf.Min(1f, EasingCurves.easeInOutQuart(l_time, 1f, -1f, TIME_FOR_FADE_OUT))));
			yield return 0;
		}
		
		gameObject.camera.enabled = false;
		
		plane1.SetActive(false);
		plane2.SetActive(false);
		
		MessageDispatcher.Instance.detachObserver(this);
	}
}
