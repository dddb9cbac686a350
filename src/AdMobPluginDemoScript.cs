/*
 * Registers in Awake for the particles-preparation message and, on each one received, checks
 * whether the user is registered through UserPreferences.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;

public class AdMobPluginDemoScript : MonoBehaviour, IMessageObserver 
{
    private InterstitialAd interstitial;
	
	public bool IsAddWaitingForShowing = false;
	
	void IMessageObserver.OnMessage(IMessage p_msg) {
		Type type = p_msg.GetType();
		if(type == typeof(MessageMahjongGamePrepareShowParticles)) {
			if(!UserPreferences.IsRegistered()) {
			}
		}
	}

    void Awake() {
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongGamePrepareShowParticles));
	}
}
