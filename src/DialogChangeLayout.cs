/*
 * Runs a layout picker split into five medal pages of GlobalUtils.LAYOUTS_PER_PAGE layouts,
 * showing each layout's local best, rank and worldwide best score and time. Opening the dialog or
 * switching page marks a refresh as pending, and UpdateRequests starts a server stats request only
 * when none is in flight and the settings changed or stats were invalidated. Starting a request
 * resets the labels, launches the web request whose callback fills the rank and worldwide fields,
 * and restarts two coroutines that fill local player bests and the medal and layout sprites.
 * Layout buttons post a load message and close the dialogs, behind a two-second lock.
 * LayoutDataManager groups the six labels of each slot on the page.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class DialogChangeLayout : MonoBehaviour
{
	public GameObject mainToolBar;
	private MainToolbarController _mainToolBar;

	public UISprite[] medals;
	public UISprite[] layouts;

	//Fields are defined from left to right, and then from top to bottom.
	public UILabel[] rankScores;
	public UILabel[] playerScores;
	public UILabel[] worldwideScores;
	public UILabel[] rankTimes;
	public UILabel[] playerTimes;
	public UILabel[] worldwideTimes;

	public GameObject playerStatisticsEvaluator;
	private PlayerStatisticsEvaluator _statisticsEvaluator;

    private string workingTheme;
    private string workingPlayerId;
    private StatisticEntry.Difficulty workingDifficulty = StatisticEntry.Difficulty.DIFFICULTY_NORMAL;
    /// <summary>
    /// Kept after the call so the callback can compare the request's page and difficulty with the
    /// current ones.
    /// </summary>
    private WebServerStatsTYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL webServerStartsBestPerformances;

    /// <summary>
    /// Current page, 0 to 4; its first layout is workingMedal * GlobalUtils.LAYOUTS_PER_PAGE.
    /// </summary>
    private int workingMedal = 0;
    private LayoutDataManager layoutDataManager;

    /// <summary>
    /// This policy is to lock layout switching on user press, for 2 seconds
    /// </summary>
    private bool _isAllowLoadingANewLayout = true;
    /// <summary>
    /// When true, the next evaluation in UpdateRequests queries the server even if the settings are
    /// unchanged; it starts true so the first opening always queries.
    /// </summary>
    private bool _invalidateStats = true;


    /// <summary>
    /// Requests in flight: set to 1 when a request starts and decremented by the callback, clamped
    /// at 0.
    /// </summary>
    private int _requestsCounter;
	/// <summary>
	/// Stays set while a request is in flight, so the callback's own UpdateRequests call picks up a
	/// refresh asked for meanwhile.
	/// </summary>
	private bool _isPendingRequest;

	/// <summary>
	/// Settings of the last request started, compared with the working values to decide whether a
	/// new request is needed.
	/// </summary>
	private string _lastThemeUsedForStats;
    private string _lastPlayerUsedForStats;
    private int _lastMedalUsedForStats;
    private StatisticEntry.Difficulty _lastDifficultyUsedForStats;

    private void Awake()
	{
		if (playerStatisticsEvaluator != null) {
            _statisticsEvaluator = playerStatisticsEvaluator.GetComponent<PlayerStatisticsEvaluator>();
		}

		if (mainToolBar != null) {
			_mainToolBar = mainToolBar.GetComponent<MainToolbarController>();
		}

        // The constructor indexes the six label arrays, so each must hold at least
        // LAYOUTS_PER_PAGE entries before Awake runs.
        layoutDataManager = new LayoutDataManager(this);
        layoutDataManager.ResetFields();
		
	}
	
	void Start()
	{
	}
	public void OnEnable ()
	{
        // Preferences are read again on each opening, so changes made elsewhere are detected by
        // UpdateRequests.
        workingTheme = UserPreferences.GetCurrentTheme();
        workingPlayerId = UserPreferences.GetCurrentPlayerID();
        workingDifficulty = UserPreferences.GetCurrentDifficulty();

        UpdateStatistics ();

        // Unity stops coroutines when the object is deactivated, so a pending unlock may never
        // run; reopening clears the lock here.
        _isAllowLoadingANewLayout = true;
	}

	/// <summary>
	/// Evaluates without decrementing, because no request has finished.
	/// </summary>
	private void UpdateStatistics()
	{
		_isPendingRequest = true;
		UpdateRequests (false);
	}

	/// <summary>
	/// Returns true only when a new request was started. Trace: opened with counter 0, request
	/// starts and counter becomes 1; user switches medal, counter is still 1 so only the pending
	/// flag remains; the callback decrements to 0, sees the changed medal and starts a new request,
	/// returning true.
	/// </summary>
	private bool UpdateRequests(bool p_isDecrement = true)
	{
		bool value = false;
        if (p_isDecrement)
        {
            _requestsCounter--;
        }

		// Clamping keeps extra callbacks from driving the counter negative.
		if (_requestsCounter <= 0)
		{
			_requestsCounter = 0;

			if (_isPendingRequest)
			{
				if (_invalidateStats ||
                    _lastMedalUsedForStats != workingMedal ||
				    _lastThemeUsedForStats != workingTheme ||
                    _lastDifficultyUsedForStats != workingDifficulty ||
                    _lastPlayerUsedForStats != workingPlayerId) {					
					
					_requestsCounter = 1;
					_lastMedalUsedForStats = workingMedal;
					_lastThemeUsedForStats = workingTheme;
                    _lastPlayerUsedForStats = workingPlayerId;
                    _lastDifficultyUsedForStats = workingDifficulty;

                    layoutDataManager.ResetFields ();
					
					_mainToolBar.ShowBottomInformation(this.gameObject, "bottomLine.gettingScoreInformationsFromServer", 4f);
					
                    webServerStartsBestPerformances = new WebServerStatsTYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL(
                        workingDifficulty, workingTheme, workingMedal, workingPlayerId, OnBestPerformancesForLayoutReady);
                    webServerStartsBestPerformances.DoUpdate();
					
					// Stopping by name halts the previous runs so two copies don't write the same
					// labels; the name form only stops coroutines started by name.
					StopCoroutine ("UpdateStaticPlayerData");
					StopCoroutine ("UpdateLayoutsAndMedals");
					
					// Starting a coroutine on an inactive object fails in Unity, so it is only
					// done while active.
					if (gameObject.activeInHierarchy) {
						StartCoroutine ("UpdateStaticPlayerData");
						StartCoroutine ("UpdateLayoutsAndMedals");
					}
					
					value = true;
				}
				
				// Cleared even when nothing changed, so an unchanged refresh is simply dropped.
				_isPendingRequest = false;
			}
		}
		
		return value;
	}

    /// <summary>
    /// Update the different fields about player local information (score and time)
    /// </summary>
    /// <returns>The static player data.</returns>
    private IEnumerator UpdateStaticPlayerData ()
    {
        // Polls every 0.015 s and gives up after about 1000 tries, leaving the waiting text in
        // place.
        int l_counter = 0;
        while (_statisticsEvaluator == null || !_statisticsEvaluator.IsReady()) {
            yield return new WaitForSeconds(0.015f);

            if (l_counter++ > 1000) {
                yield break;
            }
        }

        // With LAYOUTS_PER_PAGE at 10, medal 2 covers theme layouts 20 to 29.
        int l_currentLayoutIndex = workingMedal * GlobalUtils.LAYOUTS_PER_PAGE;
        for (int i = 0; i < GlobalUtils.LAYOUTS_PER_PAGE; ++i) {
            string l_layoutName = ThemeManager.Instance.GetThemeLayoutName(l_currentLayoutIndex + i);
            // Best won single-player results; a negative value makes UpdatePlayerScoreAndTime show
            // the no-data text.
            int l_score = _statisticsEvaluator.GetLayoutBestScore(workingTheme, l_layoutName, 
                StatisticEntry.Mode.MODE_SINGLE_PLAYER, StatisticEntry.State.STATE_WON, workingDifficulty);
            int l_time = _statisticsEvaluator.GetLayoutBestTime(workingTheme, l_layoutName, 
                StatisticEntry.Mode.MODE_SINGLE_PLAYER, StatisticEntry.State.STATE_WON, workingDifficulty);

            layoutDataManager.UpdatePlayerScoreAndTime(i, l_score, l_time);
            // Waits one frame per layout to spread the lookups.
            yield return 0;
        }
    }

    /// <summary>
    /// Update the different fields about User Layouts and Medals
    /// </summary>
    /// <returns>The layouts and medals.</returns>
    private IEnumerator UpdateLayoutsAndMedals ()
    {
		
		int l_layoutIndexStart = workingMedal * GlobalUtils.LAYOUTS_PER_PAGE;
		
		// Display the result
		for (int i = 0; i < GlobalUtils.LAYOUTS_PER_PAGE; ++i) {
			// Sprites are set at once, before waiting for the statistics.
			string l_id = GlobalUtils.GetLayoutAtlasIdentifier(l_layoutIndexStart + i);
			layouts[i].spriteName = l_id;
		}
		
		// Unlike UpdateStaticPlayerData, this wait has no limit.
		while (_statisticsEvaluator == null || !_statisticsEvaluator.IsReady()) {
			yield return new WaitForSeconds(0.015f);
		}
		
		// Medal i is full when the count exceeds 10 + 10*i. With 50, medals 0 to 3 give negative
		// differences and ratio 1; medal 4 gives difference 0 and ratio (P - 0) / P = 1, so every
		// medal is full.
		int l_count = 50;

        int l_medalIndex = 0;
        while (l_medalIndex < 5)
        {
            int l_max = 10 + (l_medalIndex)*10;
            int l_diff = l_max - l_count;
            float l_ratio = 0f;

            if (l_diff < 0)
            {
                l_ratio = 1f;
            }
            else if (l_diff < GlobalUtils.LAYOUTS_PER_PAGE)
            {
                l_ratio = (float)(GlobalUtils.LAYOUTS_PER_PAGE - l_diff) / (float)GlobalUtils.LAYOUTS_PER_PAGE;
            }

            medals[l_medalIndex].fillAmount = l_ratio;

            l_medalIndex++;

        }

    }

	/// <summary>
	/// Raises the stats server ready event.
	/// </summary>
	/// <param name="p_state">State of the stats request.</param>
	private void OnBestPerformancesForLayoutReady(WebServerStatsUsingPlayer.State p_state)
	{
		// Any answer clears invalidation first; the server branch sets it again.
		_invalidateStats = false;

        // The decrement happens here; a true result means a newer request started, so these
        // results are stale.
        if (!UpdateRequests())
		{
            // Only page and difficulty are compared; a changed theme or player is not caught here.
            if (webServerStartsBestPerformances.layoutsPage != workingMedal
                || webServerStartsBestPerformances.difficulty != workingDifficulty)
            {
                Debug.Log("Configuration has changed since last server stats call. Fields won't be updated.");
            }
			else if (p_state == WebServerStatsUsingPlayer.State.NOK)
			{
				// Connection failure: labels keep the waiting text set when the request started.
				_mainToolBar.ShowBottomInformation(this.gameObject, "bottomLine.applicationFailedToConnectToServer", 5f);
				
				_invalidateStats = false;
			}
			else if (p_state == WebServerStatsUsingPlayer.State.NOK_PLAYER_NOT_CREATED)
			{
				_mainToolBar.ShowBottomInformation(this.gameObject, "bottomLine.needAScoreToGetStatistics", 10f);
				
				_invalidateStats = false;
			}
			else if (p_state == WebServerStatsUsingPlayer.State.OK_FROM_SERVER)
			{
				_mainToolBar.ShowBottomInformation(this.gameObject, "bottomLine.scoreInformationsHaveBeenReceivedFromServer", 5f);
				
				// A server answer leaves stats invalidated so the next opening queries again even
				// with the same settings; a cache answer does not.
				_invalidateStats = true;

                layoutDataManager.UpdateServerRelatedFields(webServerStartsBestPerformances.theme, webServerStartsBestPerformances.readTask.dataRead);
			}
			else if (p_state == WebServerStatsUsingPlayer.State.OK_FROM_CACHE)
			{
				_mainToolBar.ShowBottomInformation(this.gameObject, "bottomLine.scoreInformationsHaveBeenReceivedFromCache", 5f);

                layoutDataManager.UpdateServerRelatedFields(webServerStartsBestPerformances.theme, webServerStartsBestPerformances.readTask.dataRead);

                _invalidateStats = false;
			}
		}
		else
		{
			Debug.Log("Abort field updating because a new stats server call has been asked");
		}
	}

	public void ChangeMedal1()
	{
		OnChangeMedal(0);
	}
	public void ChangeMedal2()
	{
		OnChangeMedal(1);
	}
	public void ChangeMedal3()
	{
		OnChangeMedal(2);
	}
	public void ChangeMedal4()
	{
		OnChangeMedal(3);
	}
	public void ChangeMedal5()
	{
		OnChangeMedal(4);
	}
	/// <summary>
	/// Out-of-range indices and a press on the current page do nothing.
	/// </summary>
	private void OnChangeMedal(int p_medalIndex)
	{
		if (p_medalIndex >= 0 &&
		    p_medalIndex < 5 &&
		    p_medalIndex != workingMedal) {
			
			workingMedal = p_medalIndex;

            UpdateStatistics();
		}
	}
	
	public void StartLayout1() { OnStartLayout (0); }
	public void StartLayout2() { OnStartLayout (1); }
	public void StartLayout3() { OnStartLayout (2); }
	public void StartLayout4() { OnStartLayout (3); }
	public void StartLayout5() { OnStartLayout (4); }
	public void StartLayout6() { OnStartLayout (5); }
	public void StartLayout7() { OnStartLayout (6); }
	public void StartLayout8() { OnStartLayout (7); }
	public void StartLayout9() { OnStartLayout (8); }
	public void StartLayout10() { OnStartLayout (9); }

	private void OnStartLayout(int p_layoutIndex)
	{
		if (_isAllowLoadingANewLayout)
		{
			// Locked first so repeated presses within two seconds are ignored.
			disallowLayoutSwitchForSeconds(2);
			
			// Converts the slot on the current page to the theme's global layout index.
			int l_newLayoutIndex = workingMedal * GlobalUtils.LAYOUTS_PER_PAGE + p_layoutIndex;
			string l_layoutName = ThemeManager.Instance.GetThemeLayoutName(l_newLayoutIndex);
			string l_layoutDescription = ThemeManager.Instance.GetThemeLayoutDescription(l_newLayoutIndex);
			
			MessageDispatcher.Instance.postMessage(MessageLoadNewGameLayout.Create(l_newLayoutIndex, l_layoutName, l_layoutDescription));
			
			_mainToolBar.CloseAllDialogs();
	    }
	}


    public void CloseDialog()
    {
        _mainToolBar.CloseTopDialog();
    }

	/// <summary>
	/// Restarting the timer means the lock lasts p_delay seconds from the latest press.
	/// </summary>
	private void disallowLayoutSwitchForSeconds(int p_delay)
	{
		_isAllowLoadingANewLayout = false;
		
		StopCoroutine("delayBeforeNextLoadingCoroutine");
		// If inactive the coroutine cannot start, and the lock stays until OnEnable clears it.
		if (gameObject.activeInHierarchy) {
			StartCoroutine("delayBeforeNextLoadingCoroutine", p_delay);
		}
	}
	
	private IEnumerator delayBeforeNextLoadingCoroutine(int p_delay)
	{
		yield return new WaitForSeconds(p_delay);
		_isAllowLoadingANewLayout = true;
	}


    /// <summary>
    /// Handles the UILabels manipulations as a whole.
    /// </summary>
    class LayoutDataManager
    {
        /// <summary>
        /// The six labels of one slot on the page.
        /// </summary>
        private class LayoutData
        {
            public UILabel rankScore;
            public UILabel playerScore;
            public UILabel worldwideScore;
            public UILabel rankTime;
            public UILabel playerTime;
            public UILabel worldwideTime;
            
            public LayoutData(UILabel p_rankScore, UILabel p_playerScore, UILabel p_worldwideScore, 
                              UILabel p_rankTime, UILabel p_playerTime, UILabel p_worldwideTime)
            {
                rankScore = p_rankScore;
                playerScore = p_playerScore;
                worldwideScore = p_worldwideScore;
                
                rankTime = p_rankTime;
                playerTime = p_playerTime;
                worldwideTime = p_worldwideTime;
            }
        }

        /// <summary>
        /// Keyed by slot index 0 to LAYOUTS_PER_PAGE - 1.
        /// </summary>
        Dictionary<int, LayoutData> layoutData = new Dictionary<int, LayoutData>();

        public LayoutDataManager(DialogChangeLayout p_parent)
        {
            for (int i = 0; i < GlobalUtils.LAYOUTS_PER_PAGE; i++)
            {
                layoutData.Add(i, new LayoutData(p_parent.rankScores[i], p_parent.playerScores[i], p_parent.worldwideScores[i],
                    p_parent.rankTimes[i], p_parent.playerTimes[i], p_parent.worldwideTimes[i]));
            }
        }

        /// <summary>
        /// Resets all fields in the interface to GlobalUtils.STRING_WAITING_FOR_DATA_AVAILABLE
        /// </summary>
        public void ResetFields()
        {
            foreach (KeyValuePair<int, LayoutData> kvp in layoutData)
            {
                kvp.Value.rankScore.text = GlobalUtils.STRING_WAITING_FOR_DATA_AVAILABLE;
                kvp.Value.rankTime.text = GlobalUtils.STRING_WAITING_FOR_DATA_AVAILABLE;
                kvp.Value.playerScore.text = GlobalUtils.STRING_WAITING_FOR_DATA_AVAILABLE;
                kvp.Value.playerTime.text = GlobalUtils.STRING_WAITING_FOR_DATA_AVAILABLE;
                kvp.Value.worldwideScore.text = GlobalUtils.STRING_WAITING_FOR_DATA_AVAILABLE;
                kvp.Value.worldwideTime.text = GlobalUtils.STRING_WAITING_FOR_DATA_AVAILABLE;
            }
        }

        /// <summary>
        /// Updates the player score and time. When the fields are negative, they'll be set to GlobalUtils.STRING_NO_DATA_AVAILABLE
        /// </summary>
        public void UpdatePlayerScoreAndTime (int p_index, int p_score, int p_time)
        {
            layoutData[p_index].playerScore.text = (p_score >= 0 ? p_score.ToString() : GlobalUtils.STRING_NO_DATA_AVAILABLE);
            layoutData[p_index].playerTime.text = (p_time >= 0 ? p_time.ToString() : GlobalUtils.STRING_NO_DATA_AVAILABLE);
        }

        /// <summary>
        /// Updates the server related fields (rank/worldwide score and time)
        /// </summary>
        public void UpdateServerRelatedFields(string p_theme, List<ServerResultBestAndRankForScoreAndTimeForLayout> p_data)
        {
            // Entries are matched to slots by layout name, not by list order.
            for (int j = 0, k = p_data.Count; j < k; ++j)
            {
                ServerResultBestAndRankForScoreAndTimeForLayout l_data = p_data[j];
                
                int l_themeLayoutIndex = ThemeManager.Instance.GetThemeLayoutIndex(l_data.answerLayout);
                // A negative index means the theme does not know the layout, so the entry is
                // skipped.
                if (l_themeLayoutIndex >= 0)
                {
                    // The modulo maps the global index to a slot; with 10 per page, layout 23 goes
                    // to slot 3.
                    LayoutData l_layoutData = layoutData[l_themeLayoutIndex % GlobalUtils.LAYOUTS_PER_PAGE];
                    
                    // Player fields are only overwritten with valid values, so local bests from
                    // UpdateStaticPlayerData survive otherwise.
                    if (l_data.playerScore >= 0)
                    {
                        l_layoutData.playerScore.text = l_data.playerScore.ToString();
                    }
                    if (l_data.playerTime >= 0)
                    {
                        l_layoutData.playerTime.text = l_data.playerTime.ToString();
                    }
                    
                    // Rank and worldwide fields are always written, using the no-data text for
                    // negative values.
                    l_layoutData.rankScore.text = (l_data.rankScore >= 0 ? l_data.rankScore.ToString() : GlobalUtils.STRING_NO_DATA_AVAILABLE);
                    l_layoutData.rankTime.text = (l_data.rankTime >= 0 ? l_data.rankTime.ToString() : GlobalUtils.STRING_NO_DATA_AVAILABLE);
                    
                    l_layoutData.worldwideScore.text = (l_data.bestScore >= 0 ? l_data.bestScore.ToString() : GlobalUtils.STRING_NO_DATA_AVAILABLE);
                    l_layoutData.worldwideTime.text = (l_data.bestTime >= 0 ? l_data.bestTime.ToString() : GlobalUtils.STRING_NO_DATA_AVAILABLE);
                }
            }
        }
    }
}
