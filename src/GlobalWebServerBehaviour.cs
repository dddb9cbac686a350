/*
 * Sends each web-server message as a WWW request in its own coroutine and reports through the
 * message's onSuccess or onFailure. actionsBeingProcessed maps every in-flight WWW to its message;
 * an abort message disposes and removes all entries of one type, so their coroutines later find no
 * entry and call no callback. A response counts as success only when its body contains
 * DB_ACTIONS_OK.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using ExportAssetBundles;

public class GlobalWebServerBehaviour : MonoBehaviour, IMessageObserver
{
	void IMessageObserver.OnMessage (IMessage p_msg)
	{
		System.Type t = p_msg.GetType ();

		if (t == typeof(MessageWebServerAbort))
		{
			MessageWebServerAbort msg = p_msg as MessageWebServerAbort;
			Abort(msg.type);
			return;
		}

		MessageWebServer msgMsw = p_msg as MessageWebServer;

		StartCoroutine (ProcessWWW (msgMsw));
	}
	
	void OnApplicationQuit ()
	{
	}

	private Dictionary<WWW, MessageWebServer> actionsBeingProcessed = new Dictionary<WWW, MessageWebServer>();

	void Awake ()
	{
		//
		// Initializer
		//
		DontDestroyOnLoad(this); // So that this object is not destroyed when the level change (the scene is modified)

		MessageDispatcher.Instance.attachObserver(this, typeof(MessageWebServerAbort));
		MessageDispatcher.Instance.attachObserver (this, typeof(MessageWebServer_TYPE_WORLD_BEST_SCORE_FOR_ALL_THEMES));
		MessageDispatcher.Instance.attachObserver (this, typeof(MessageWebServer_UPDATE_PLAYER));
		MessageDispatcher.Instance.attachObserver (this, typeof(MessageWebServer_CREATE_PLAYER));
		MessageDispatcher.Instance.attachObserver (this, typeof(MessageWebServer_ADD_A_GAME_STATISTICS));
		MessageDispatcher.Instance.attachObserver (this, typeof(MessageWebServer_ADD_GAME_SESSION));
		MessageDispatcher.Instance.attachObserver (this, typeof(MessageWebServer_TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUT));
		MessageDispatcher.Instance.attachObserver (this, typeof(MessageWebServer_TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL));
		MessageDispatcher.Instance.attachObserver (this, typeof(MessageWebServer_TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME));
	}

	void Start ()
	{
	}
	
	void Update ()
	{
	}

	/// <summary>
	/// Restarts the enumeration after each removal because changing a Dictionary while iterating it
	/// throws; the loop ends when a full pass finds no matching type.
	/// </summary>
	private void Abort (MessageWebServer.Type p_type)
	{
		bool again = true;
		while (again)
		{
			again = false;
			foreach (var i in actionsBeingProcessed)
			{
				if (i.Value.type == p_type)
				{
					i.Key.Dispose();
					actionsBeingProcessed.Remove(i.Key);
					again = true;
					break;
				}
			}
		}
	}

	private IEnumerator ProcessWWW(MessageWebServer p_msg)
	{
		WWW www = new WWW (p_msg.url, p_msg.wwwForm);
		actionsBeingProcessed.Add (www, p_msg);
		yield return www;
		MessageWebServer msg;
		// A missing entry means Abort removed this request while it waited, so no callback runs.
		if (actionsBeingProcessed.TryGetValue(www, out msg))
		{
			actionsBeingProcessed.Remove(www);
			if (www.error != null)
			{
				if (msg.onFailure != null)
					msg.onFailure(msg);
			}
			else
			{
				msg.result = www.text;
				if (www.text.Contains("DB_ACTIONS_OK"))
				{
					if (msg.onSuccess != null)
						msg.onSuccess(msg);
				}
				else
				{
					// Marks that the server did answer, letting onFailure tell a rejected request
					// from a network error, where this flag is left unchanged.
					msg.isConnectionToTheServerWorked = true;
					if (msg.onFailure != null)
						msg.onFailure(msg);
				}
			}
			www.Dispose();
		}
	}
}
