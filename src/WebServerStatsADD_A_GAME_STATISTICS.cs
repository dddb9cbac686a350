/*
 * Sends one finished game's StatisticEntry to the server as a form with the player's three keys
 * and a checksum. OnUpdateFromServer builds and posts the request, and the callbacks report
 * OK_FROM_SERVER or NOK through UpdateDone.
 */
using UnityEngine;

public class WebServerStatsADD_A_GAME_STATISTICS : WebServerStatsUsingPlayer {	

	//-------- FIELDS

	//-------- PROPERTIES	
	public StatisticEntry entry {get; private set;}
	
	//-------- PUBLIC
	public WebServerStatsADD_A_GAME_STATISTICS(StatisticEntry p_statisticEntry, string p_playerId, System.Action<WebServerStatsUsingPlayer.State> p_onUpdateDone) 
		: base(true, p_playerId, p_onUpdateDone)
	{             
		entry = p_statisticEntry;
	}
	
	//-------- OVERRIDES
	protected override bool OnUpdateFromServer() {
		bool result = false;

		int k1=0, k2=0, k3=0;
		// Without the player's keys no request is posted and false is returned.
		if(GetKeys(out k1, out k2, out k3)) {
		
			WWWForm wwwForm = new WWWForm();
			wwwForm.AddField("key1", k1);
			wwwForm.AddField("key2", k2);
			wwwForm.AddField("key3", k3);

			wwwForm.AddField("theme", entry.GetThemeName());
			wwwForm.AddField("layout", entry.GetLayoutName());
			wwwForm.AddField("layoutCRC", entry.GetLayoutDescriptionCRC());

			wwwForm.AddField("score", entry.GetScore());
			wwwForm.AddField("time", entry.GetTime());
			wwwForm.AddField("state", (int)entry.GetState());
			wwwForm.AddField("difficulty", (int)entry.GetDifficulty());

			// Checksum over the keys, the theme and layout name CRCs, the layout CRC, and products
			// of score, time, state and difficulty, reduced mod 7249. For example, keys 1, 2 and
			// 3, name CRCs 10 and 20, layout CRC 30, score 100, time 50, state 1 and difficulty 2
			// give 66 + 101*51 + 51*2 + 2*3*100 = 5919.
			int p_statisticCRC = 0;
			p_statisticCRC = p_statisticCRC + k1 + k2 + k3;
			p_statisticCRC = p_statisticCRC + GlobalUtils.ComputeASCIIStringCRC(entry.GetThemeName());
			p_statisticCRC = p_statisticCRC + GlobalUtils.ComputeASCIIStringCRC(entry.GetLayoutName());
			p_statisticCRC = p_statisticCRC + entry.GetLayoutDescriptionCRC();
			p_statisticCRC = p_statisticCRC + (entry.GetScore()+1) * (entry.GetTime()+1);
			p_statisticCRC = p_statisticCRC + (entry.GetTime()+1)  * ((int)entry.GetState()+1);
			p_statisticCRC = p_statisticCRC + ((int)entry.GetState()+1) * ((int)entry.GetDifficulty()+1) * entry.GetScore();
			// int arithmetic is unchecked by default, so large sums wrap, and a negative total
			// gives a negative remainder.
			p_statisticCRC = p_statisticCRC % 7249;

			wwwForm.AddField("statisticCRC", p_statisticCRC);
			
			MessageDispatcher.Instance.postMessage(new MessageWebServer_ADD_A_GAME_STATISTICS(wwwForm, OnUpdateSucceed, OnUpdateFailed));
			result = true;
		}
		return result;
	}	
	
	//-------- CALLBACKS

	void OnUpdateSucceed(MessageWebServer p_msg) {	
		Debug.Log("Game statistics successfully sent to server");
		UpdateDone(WebServerStatsUsingPlayer.State.OK_FROM_SERVER);
	}
	
	void OnUpdateFailed(MessageWebServer p_msg) {
		Debug.Log("No internet connection, can't send game statistics to server: "+p_msg.result);
		UpdateDone(WebServerStatsUsingPlayer.State.NOK);
	}
}
