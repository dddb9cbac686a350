/*
 * Base for statistics requests made on behalf of one player. DoUpdate checks that the player is
 * known and registered on the server, creating or updating the player first when needed. It then
 * uploads any pending offline statistics, and only after that calls the subclass's
 * OnUpdateFromServer. The subclass reports through UpdateDone, and a false return from
 * OnUpdateFromServer is turned into NOK here.
 */
using UnityEngine;

public abstract class WebServerStatsUsingPlayer {

    public enum State
    {
        NOK = 0,
        NOK_PLAYER_NOT_CREATED = 1,
        OK_FROM_SERVER = 2,
        OK_FROM_CACHE = 3,
    };

    bool isCreatePlayer;
    string playerId;
    System.Action<State> onUpdateDone;

    abstract protected bool OnUpdateFromServer();

    public WebServerStatsUsingPlayer(bool p_isCreatePlayer, string p_playerId, System.Action<State> p_onUpdateDone)
    {
        isCreatePlayer = p_isCreatePlayer;
        playerId = p_playerId;
        onUpdateDone = p_onUpdateDone;
    }
    
    public void DoUpdate()
    {
        if(!UserPreferences.IsPlayerRecognized(playerId))
        {
            UpdateDone(State.NOK);
        }
        else
        {
			PlayerDefinition pd = UserPreferences.GetPlayerDefinition(playerId);
            // A key2 of 0 means the player has no server record yet, and creation is attempted
            // only when the constructor allowed it. A player with a record that is not up to date
            // on the server is always re-sent.
            if(pd.GetKey2()==0)
            {
                if (isCreatePlayer)
				{
					createPlayerOnServer();
                }
                else
                {
                    UpdateDone(State.NOK_PLAYER_NOT_CREATED);
                }
            }
            else if (!pd.IsUpdatedOnServer())
            {
				createPlayerOnServer();
            }
            else
            {
                PostUnpostedStatisticsBeforeDoingJob();
            }
        }
    }

    //---------------------POST EVENTUAL UNPOSTED STATS BEFORE SYNCHRO----------------
    private void PostUnpostedStatisticsBeforeDoingJob()
    {
        // Pending statistics are sent first. If an upload is already running, the job goes ahead
        // without waiting for it.
        if (WebServerStatsUPLOAD_UNPOSTED_STATISTICS.hasUnpostedData
            && !WebServerStatsUPLOAD_UNPOSTED_STATISTICS._isPostingData)
        {
            _uploadStats = new WebServerStatsUPLOAD_UNPOSTED_STATISTICS(OnStatisticsUnpostedSent);
        }
        else if ( ! OnUpdateFromServer())
        {
            UpdateDone(State.NOK);
        }
    }

    WebServerStatsUPLOAD_UNPOSTED_STATISTICS _uploadStats;
    private void OnStatisticsUnpostedSent(State p_state)
    {
        // The job runs whatever state the upload reported, so a failed upload does not block it.
        if ( ! OnUpdateFromServer() )
        {
            UpdateDone(State.NOK);
        }
    }
    
    protected void UpdateDone(State p_state)
	{
		if (onUpdateDone != null)
		{
			onUpdateDone(p_state);
		}
	}

    //---------------------CREATE/UPDATE----------------------

    WebServerStatsCREATE_UPDATE_PLAYER _createUpdatePlayer;

	private void createPlayerOnServer()
	{
		string path = GlobalUtils.GetPlayerPhotoPath(playerId);
		// If a photo file exists, its bytes are loaded and sent with the player; a missing path or
		// a failed load sends no photo.
		if( path != null && path.Length > 0 && FilesUtils.IsFileExists(path))
		{
			MessageDispatcher.Instance.postMessage(
				MessageDownloadFile.Create(
					new WWWIP(WWWIP.Type.TypeLocalMachineAbsolutePath, path, null),
					OnPhotoSucceedLoading, OnPhotoFailedLoading));
		}
		else
		{
			doCreatePlayer(null);
		}
	}
	
	private void OnPhotoSucceedLoading(WWWIP p_wwwip)
	{
		byte[] photo = p_wwwip.www.bytes;
		doCreatePlayer(photo);
	}
	
	private void OnPhotoFailedLoading(WWWIP p_wwwip)
	{
		doCreatePlayer(null);
	}
    
	private void doCreatePlayer(byte[] p_png)
	{
        _createUpdatePlayer = new WebServerStatsCREATE_UPDATE_PLAYER(playerId, UserPreferences.GetPlayerDefinition(playerId), p_png, OnPlayerCreatedOrUpdated);
        _createUpdatePlayer.UpdateFromServer();
	}


	private void OnPlayerCreatedOrUpdated(bool p_isOk, string p_playerId, PlayerDefinition p_pd)
	{
		// On success the returned definition is stored, so a later DoUpdate sees the player as
		// registered, and the job continues through the pending-upload step.
		if (p_isOk)
		{
			UserPreferences.UpdatePlayerDefinition(p_playerId,p_pd);
			PostUnpostedStatisticsBeforeDoingJob();
		}
		else
		{
			UpdateDone(State.NOK);
		}
	}

    /// <summary>
    /// Succeeds only when the player has a definition with key2 above 0; otherwise all three keys
    /// are -2 and false is returned.
    /// </summary>
    public bool GetKeys(out int p_key1, out int p_key2, out int p_key3 )
    {
        bool success = false;
        PlayerDefinition pd = UserPreferences.GetPlayerDefinition(playerId);
		if (pd != null && pd.GetKey2() > 0)
		{
			p_key1 = pd.GetKey1();
			p_key2 = pd.GetKey2();
			p_key3 = pd.GetKey3();
			success = true;
		}
		else
		{
			p_key1 = -2;
			p_key2 = -2;
			p_key3 = -2;
		}
		return success;
    }
};
