/*
 * Drives a dialog that lists one page of layouts per medal and shows, for each layout, the
 * player's best score or time, a rank, and a slider compared with the worldwide best. Game
 * messages decide whether the close button appears and whether stats must be fetched again.
 * OnEnable and medal changes call UpdateStatistics, which goes through UpdateRequests so that only
 * one server request is in flight; a newer wish is kept as pending until that request's callback.
 * Each request it starts also restarts two coroutines that fill local best results and medal fill
 * levels once the statistics evaluator is ready. The nested LayoutDataManager holds per-slot
 * values and renders labels and sliders, and clicking a layout posts a load message and closes the
 * dialogs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class DialogChangeLayout2 : MonoBehaviour, IMessageObserver {


    /**
     *  
     *  
     * STRUCTURE FIELDS, INITIALIZED IN THE INSPECTOR, AND'S MAPPING TO THE REAL NGUI THEME CLASSES
     * 
     * 
    */

	public AdMobPluginDemoScript adMobPluginDemoScript;
    
	public GameObject mainToolBar;
	private MainToolbarController _mainToolBar;

    public GameObject closeButton;

    /// <summary>
    /// The three medal arrays are read at indices 0 to 4 in UpdateLayoutsAndMedals and
    /// ScaleBackgroundMedals, so each needs five entries, and every medal object needs a
    /// BoxCollider.
    /// </summary>
    public GameObject[] medalsGameObjects;
    public UISprite[] medals;
    public UISprite[] medalsBackgrounds;

    /// <summary>
    /// These arrays are read by slot index from 0 to LAYOUTS_PER_PAGE - 1, so each needs at least
    /// that many entries.
    /// </summary>
    public UISprite[] layouts;

    public UILabel[] title;
    public UILabel[] performanceValue;
    public UISlider[] slider;


    public GameObject playerStatisticsEvaluator;
    private PlayerStatisticsEvaluator _statisticsEvaluator;


    /**
     * FIELDS TO CONTROL WHAT IS BACKGROUND THREAD UPDATING FIELDS
     */
      
    private string workingTheme;
    /// <summary>
    /// Theme, player, difficulty and medal page the dialog currently shows; UpdateRequests compares
    /// them with the _last copies to decide whether a new request is needed.
    /// </summary>
    private string workingPlayerId;
    private StatisticEntry.Difficulty workingDifficulty = StatisticEntry.Difficulty.DIFFICULTY_NORMAL;
    /// <summary>
    /// The request in flight. The callback reads its page, difficulty, theme and data, and it is
    /// replaced only when UpdateRequests starts a new request.
    /// </summary>
    private WebServerStatsTYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL webServerStartsBestPerformances;
	/// <summary>
	/// Selected medal page, 0 to 4; the page's first layout has absolute index workingMedal *
	/// LAYOUTS_PER_PAGE.
	/// </summary>
	private int workingMedal = 0;




    /**
     *  
     *  
     * WORKFLOW LOGIC
     * 
     * 
    */

    private LayoutDataManager layoutDataManager;

    /// <summary>
    /// Server requests still awaiting their callback. UpdateRequests sets it to 1 when it starts
    /// one, and each callback decrements it, so at most one is outstanding.
    /// </summary>
    private int _requestsCounter = 0;

	/// <summary>
	/// Set by UpdateStatistics. While a request is in flight it stays set, so that request's
	/// callback starts the newer one instead of showing stale results.
	/// </summary>
	private bool _isPendingRequest = false;
	/// <summary>
	/// Configuration of the last request started, compared with the working fields so unchanged
	/// data is not fetched twice.
	/// </summary>
	private string _lastThemeUsedForStats = null;
	private string _lastPlayerUsedForStats = null;
	private int _lastMedalUsedForStats;
    private StatisticEntry.Difficulty _lastDifficultyUsedForStats;
    
	/// <summary>
	/// Cleared for two seconds after a layout is chosen, so repeated taps post only one load
	/// message.
	/// </summary>
	private bool _isAllowLoadingANewLayout = true;
	/// <summary>
	/// Forces the next UpdateRequests to refetch even when nothing changed. It starts true so the
	/// first OnEnable fetches, and the callback sets it again after a failure or while the dialog
	/// is inactive.
	/// </summary>
	private bool _invalidateStats = true;
	
	/// <summary>
	/// Read only in OnEnable, where it shows or hides the close button.
	/// </summary>
	private bool _isAllowClosingDialog = true;
    


    /// <summary>
    /// A won game invalidates the stats. A won or lost game hides the close button until a new game
    /// is created from the current layout. The button itself only changes at the next OnEnable, not
    /// here.
    /// </summary>
    void IMessageObserver.OnMessage(IMessage msg)
    {
        System.Type messageType = msg.GetType();
        if (messageType == typeof(MessageMahjongGameIsWon))
        {
            _invalidateStats = true;
            _isAllowClosingDialog = false;
        }
        else if (messageType == typeof(MessageMahjongGameIsLost))
        {
            _isAllowClosingDialog = false;
        }
        else if (messageType == typeof(MessageCreateNewGameFromCurrentLayout))
        {
            _isAllowClosingDialog = true;
        }
    }


    /// <summary>
    /// Awake runs before the first OnEnable, so the manager exists when UpdateStatistics is first
    /// called. The manager constructor reads title, performanceValue and slider, so those must be
    /// assigned in the inspector.
    /// </summary>
    void Awake()
    {
        if (playerStatisticsEvaluator != null)
        {
            _statisticsEvaluator = playerStatisticsEvaluator.GetComponent<PlayerStatisticsEvaluator>();
        }
		if (mainToolBar != null)
		{
			_mainToolBar = mainToolBar.GetComponent<MainToolbarController>();
		}

        layoutDataManager = new LayoutDataManager(this);
        layoutDataManager.ResetFields();

        MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongGameIsWon));
        MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongGameIsLost));
        MessageDispatcher.Instance.attachObserver(this, typeof(MessageCreateNewGameFromCurrentLayout));
    }


    



    /**
     * CALLED WHEN THE GAMEOBJECT IS ENABLED
     * 
     * RESET ALL FIELDS, UPDATE STATISTICS AND SYNC THEME
     */

    public void OnEnable()
    {
		// Preferences are read again on every enable, so a theme, player or difficulty changed
		// while the dialog was hidden leads UpdateRequests to start a new request.
		workingTheme = UserPreferences.GetCurrentTheme();
		workingPlayerId = UserPreferences.GetCurrentPlayerID();
        workingDifficulty = UserPreferences.GetCurrentDifficulty();


        UpdateStatistics();

        closeButton.SetActive(_isAllowClosingDialog);
	    // Set back here because Unity stops the delay coroutine when the object is deactivated,
	    // and disallowLayoutSwitchForSeconds does not start it on an inactive object.
	    _isAllowLoadingANewLayout = true;

    }
    


	/**
	 * CALLED EVERY FIXED FRAME
	 */
	public void FixedUpdate()
	{
		// Android's back button doesn't exist in Unity in Windows editor
		if (Input.GetKey(KeyCode.Escape) && closeButton.activeSelf) {
			// CloseDialog deactivates closeButton, so holding Escape across several fixed steps
			// closes only one dialog.
			CloseDialog();
		}
	}



	
	/**
	 *  THE UPDATE STATS THAT'S REALLY USEFULL. ONE MUST CALL THIS FUNCTION, AND NOT USE PRIVATE FUNCTIONS
	 */
	private void UpdateStatistics()
    {
        // Calling with false leaves the counter unchanged. If a request is in flight, the counter
        // stays above zero and this pending flag waits for that request's callback.
        _isPendingRequest = true;
        UpdateRequests(false);
    }
    


	/**
	 * NEVER UPDATED UNTIL ALL REQUESTS'S POINTS HAVE BEEN ADDED PROPERLY
     * 
     * THE REQUEST COUNTER IS CHECKED TO BE SURE ALL REQUESTS ARE DONE
     */

	private bool UpdateRequests(bool p_isDecrement = true)
	{
        // Returns true only when it starts a new server request. Callbacks call it with the
        // default true to count their request as done, and a false result tells the callback its
        // data is still current.
        bool res = false;
        if (p_isDecrement)
        {
            _requestsCounter--;
        }

		/**
		 * IF THE COUNT AT 0, IT MEANS ALL REQUESTS ARE DONE PROPERLY
		 * 
		 */
		if (_requestsCounter <= 0 && layoutDataManager != null)
        {
            // Clamped so a count driven below zero does not block the next request.
            _requestsCounter = 0;

            // IF THERE IS A PENDING REQUEST TO BE AVAILABLE
            if (_isPendingRequest)
            {
                // Refetch only when the stats were invalidated or the medal, theme, difficulty or
                // player differs from the last request. Otherwise the pending wish is dropped and
                // the shown values stay.
                if (_invalidateStats || (_lastMedalUsedForStats != workingMedal)
                    || (_lastThemeUsedForStats != workingTheme)
                    || (_lastDifficultyUsedForStats != workingDifficulty)
                    || (_lastPlayerUsedForStats != workingPlayerId))
                {

                    // Marks one request outstanding before DoUpdate, so UpdateStatistics calls
                    // made before its callback only set the pending flag.
                    _requestsCounter = 1;

                    _lastMedalUsedForStats = workingMedal;
                    _lastThemeUsedForStats = workingTheme;
                    _lastPlayerUsedForStats = workingPlayerId;
                    _lastDifficultyUsedForStats = workingDifficulty;

                    // Labels switch to the waiting text and sliders drop to 0 while the new data
                    // is fetched.
                    layoutDataManager.ResetFields();
                    
	                _mainToolBar.ShowBottomInformation(gameObject, "bottomLine.gettingScoreInformationsFromServer", 4, false);


                    webServerStartsBestPerformances =
                        new WebServerStatsTYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL
                        (
                            workingDifficulty,
                            workingTheme,
                            workingMedal,
                            workingPlayerId,
                            OnBestPerformancesForLayoutReady
                        );

                    webServerStartsBestPerformances.DoUpdate();
                    
                    
                    // Both coroutines are stopped by name first, so only one copy of each runs for
                    // the new medal. StopCoroutine with a string stops only coroutines started
                    // with that string. Neither is started while the object is inactive, because
                    // Unity does not run coroutines there.
                    StopCoroutine("UpdateStaticPlayerData");
                    StopCoroutine("UpdateLayoutsAndMedals");
                    if (gameObject.activeInHierarchy)
                    {
                        StartCoroutine("UpdateStaticPlayerData");
                        StartCoroutine("UpdateLayoutsAndMedals");
                    }

                    res = true;
                }
                else
                {
                }
                _isPendingRequest = false;
            }
        }

        return res;
	}


	
    
    
    
	/// <summary>
	/// Waits one frame at a time for the statistics evaluator and gives up silently after about a
	/// thousand frames. Then it stores the local best won single-player score and time of each slot
	/// and repaints. Example: if LAYOUTS_PER_PAGE is 10, medal 2 reads absolute layouts 20 to 29
	/// into slots 0 to 9.
	/// </summary>
	private IEnumerator UpdateStaticPlayerData()
	{
        int l_counter = 0;
        while (_statisticsEvaluator == null || !_statisticsEvaluator.IsReady())
        {
            yield return 0;
            if(l_counter++ > 1000) {
                yield break;
            }
        }

		int l_currentLayoutIndex = (workingMedal * GlobalUtils.LAYOUTS_PER_PAGE);
        for (int k = 0; k < GlobalUtils.LAYOUTS_PER_PAGE; k++)
        {
            string l_layoutName = ThemeManager.Instance.GetThemeLayoutName(l_currentLayoutIndex + k);
            int l_score = _statisticsEvaluator.GetLayoutBestScore(
                workingTheme,
                l_layoutName,
                StatisticEntry.Mode.MODE_SINGLE_PLAYER,
                StatisticEntry.State.STATE_WON,
                workingDifficulty
            );
            int l_time = _statisticsEvaluator.GetLayoutBestTime(
                workingTheme,
                l_layoutName,
                StatisticEntry.Mode.MODE_SINGLE_PLAYER,
                StatisticEntry.State.STATE_WON,
                workingDifficulty
            );


			layoutDataManager.UpdatePlayerScoreAndTime(k, l_score, l_time);
        }
		

		layoutDataManager.RefreshAll();
    }
	
	

	/// <summary>
	/// Sets each slot's thumbnail at once, then waits for the evaluator with no time limit before
	/// computing medal fills from the count of completed layouts.
	/// </summary>
	private IEnumerator UpdateLayoutsAndMedals()
    {
		int l_layoutIndexStart = workingMedal*GlobalUtils.LAYOUTS_PER_PAGE;

        
		for (int k = 0; k < GlobalUtils.LAYOUTS_PER_PAGE; k++) {
			string l_id = GlobalUtils.GetLayoutAtlasIdentifier(l_layoutIndexStart + k);
			layouts[k].spriteName = l_id;
		}


        
        // WAIT UNTIL STATISTICS ARE LOADED
        while (_statisticsEvaluator == null || !_statisticsEvaluator.IsReady())
        {
            yield return new WaitForSeconds(0.015f);
        }


        
        int l_count = _statisticsEvaluator.GetCountOfLayoutsDoneForMedals(workingTheme, workingDifficulty);

		bool l_allowNextMedalAccess = false;

		// HANDLE MEDALS
        for (int k = 0; k < 5; k++) {
			// Medal k covers completed counts up to 10 + 10k. Example with LAYOUTS_PER_PAGE 10 and
			// 13 layouts done: medal 0 gives diff -3 and is full; medal 1 gives diff 7 and fills
			// (10 - 7) / 10 = 0.3; medal 2 gives diff 17 and stays empty. A diff of exactly 0
			// takes the partial branch and still gives 1.
			int l_max = 10 + (k * 10);
			int l_diff = l_max - l_count;

            // ratio 0 = EMPTY
            // ratio 1 = WHOLE
            float l_ratio = 0;
			if (l_diff < 0) { // ALL SOLVED
				l_ratio = 1;
			} else if (l_diff < GlobalUtils.LAYOUTS_PER_PAGE) { // SOLVED PARTIALLY
				l_ratio = (float)(GlobalUtils.LAYOUTS_PER_PAGE-l_diff)/(float)GlobalUtils.LAYOUTS_PER_PAGE;
			} else { // NOT SOLVED
				l_ratio = 0;
			}


			// A medal right after a full one gets at least a sliver of fill and stays clickable
			// even with no completed layouts. The first medal has no predecessor, so its collider
			// is on only when it is full.
			if (l_allowNextMedalAccess) {
				l_ratio = Mathf.Max(0.06f, l_ratio); // 0.06 ~= 3/50
			}
			
			
		
            medals[k].fillAmount = l_ratio;
			medalsGameObjects[k].GetComponent<BoxCollider>().enabled = l_ratio >= 1.0f || l_allowNextMedalAccess;
			// Only a full medal unlocks the next one; a partial one does not.
			l_allowNextMedalAccess = l_ratio >= 1.0f;
        }

        ScaleBackgroundMedals();
		
        
    }
    


    /// <summary>
    /// Tweens the selected medal's background to 115 and the others to 100 over 0.3 seconds. It
    /// runs on a medal change and again after the fills are computed.
    /// </summary>
    private void ScaleBackgroundMedals()
    {
        for (int k = 0; k < 5; k++)
        {
            TweenScale.Begin(medalsBackgrounds[k].gameObject, 0.3f,
                (k == workingMedal ? new Vector3(115, 115, 115) : new Vector3(100, 100, 100))
            );
        }
    }
    



	/**
     * 
  	 * 
     * CALLBACK FUNCTIONS
	 * 
	*/
   
	private void OnBestPerformancesForLayoutReady(WebServerStatsUsingPlayer.State p_state)
    {


        // Stats are marked stale when the dialog is hidden or the request failed, so the next
        // UpdateStatistics fetches again even with the same configuration.
        _invalidateStats = !gameObject.activeInHierarchy || p_state == WebServerStatsUsingPlayer.State.NOK;

        // Counts this request as done. A true result means a pending newer request was just
        // started, so these results are discarded.
        if (!UpdateRequests())
		{
            // Results are applied only while the request's page and difficulty still match the
            // dialog.
            if (webServerStartsBestPerformances.layoutsPage != workingMedal || webServerStartsBestPerformances.difficulty != workingDifficulty)
            {
                Debug.Log("Configuration has changed since last server stats call. Fields won't be updated.");
            }
            else if (p_state == WebServerStatsUsingPlayer.State.NOK)
            {
				_mainToolBar.ShowBottomInformation(gameObject, "bottomLine.applicationFailedToConnectToServer", 5, false);
            }
            else if (p_state == WebServerStatsUsingPlayer.State.NOK_PLAYER_NOT_CREATED)
            {
				_mainToolBar.ShowBottomInformation(gameObject, "bottomLine.needAScoreToGetStatistics", 10, false);
            }
            else if (p_state == WebServerStatsUsingPlayer.State.OK_FROM_SERVER)
            {
				_mainToolBar.ShowBottomInformation(gameObject, "bottomLine.scoreInformationsHaveBeenReceivedFromServer", 5, false);
                // Server or cache data overwrite the player values written by the local coroutine.
                // Whichever of the two writes last decides what the labels show, because
                // UpdatePlayerScoreAndTime clears isFromWeb again.
                layoutDataManager.UpdateServerRelatedFields(webServerStartsBestPerformances.theme, webServerStartsBestPerformances.readTask.dataRead);
            }
            else if (p_state == WebServerStatsUsingPlayer.State.OK_FROM_CACHE)
            {
				_mainToolBar.ShowBottomInformation(gameObject, "bottomLine.scoreInformationsHaveBeenReceivedFromCache", 5, false);
                layoutDataManager.UpdateServerRelatedFields(webServerStartsBestPerformances.theme, webServerStartsBestPerformances.readTask.dataRead);
			}

			// Repaints on every branch of this path, failures included, so the labels leave the
			// waiting text.
			layoutDataManager.RefreshAll();
        }
        else
        {
            Debug.Log("Abort field updating because a new stats server call has been asked");
        }


    }
    
	
    /**
     * 
  	 * 
     * UI CALLBACKS
	 * 
	*/



	public void ChangeMedal1() {
        // ChangeMedal1 to ChangeMedal5 map to the zero-based medal indices 0 to 4.
        OnChangeMedal(0);
	}

	public void ChangeMedal2() {
        OnChangeMedal(1);
	}

	public void ChangeMedal3() {
        OnChangeMedal(2);
	}

	public void ChangeMedal4() {
        OnChangeMedal(3);
	}

	public void ChangeMedal5() {
        OnChangeMedal(4);
	}

    private void OnChangeMedal(int p_medalIndex)
    {
        // Out-of-range indices and the current medal are ignored, so clicking the selected medal
        // again does not refetch.
        if(p_medalIndex >= 0 && p_medalIndex < 5 && p_medalIndex != workingMedal)
        {
            workingMedal = p_medalIndex;

            ScaleBackgroundMedals();

		    UpdateStatistics();
        }
    }



    public void SwitchScoreTime()
    {
        // Toggles between score and time; the manager saves the choice in preferences and
        // repaints.
        layoutDataManager.SetIsScoreMode(!layoutDataManager.isScoreMode);
    }



    public void StartLayout1() 
    {
		// StartLayout1 to StartLayout10 pass the zero-based slots 0 to 9 within the current page.
		OnStartLayout(0);
	}
	

	public void StartLayout2() 
    {
		OnStartLayout(1);
	}
	

	public void StartLayout3() 
    {
		OnStartLayout(2);
	}
	

	public void StartLayout4() 
    {
		OnStartLayout(3);
	}
	

	public void StartLayout5() 
    {
		OnStartLayout(4);
	}
	

	public void StartLayout6() 
    {
		OnStartLayout(5);
	}
	

	public void StartLayout7() 
    {
		OnStartLayout(6);
	}
	

	public void StartLayout8() 
    {
		OnStartLayout(7);
	}
	

	public void StartLayout9() 
    {
		OnStartLayout(8);
	}
	

	public void StartLayout10() 
    {
		OnStartLayout(9);
	}
	


	private void OnStartLayout(int p_layoutIndex)
    {
	    // Ignored during the two-second lock set just below, so a double tap loads only once.
	    if (_isAllowLoadingANewLayout)
	    {
			// CLOSE ADS
			CloseAds();
		    

		    // The lock is set before the message is posted. The absolute index is the page start
		    // plus the slot: if LAYOUTS_PER_PAGE is 10, slot 4 on medal 3 is layout 34, whose name
		    // and description go into the load message.
		    disallowLayoutSwitchForSeconds(2);

		    
		    // GET THE LAYOUT ID
		    int l_absoluteLayoutIndex = (workingMedal * GlobalUtils.LAYOUTS_PER_PAGE) + p_layoutIndex;

		    // GET THE LAYOUT NAME
		    string l_layoutName = ThemeManager.Instance.GetThemeLayoutName(l_absoluteLayoutIndex);

		    // GET THE LAYOUT DESCRIPTION
		    string l_layoutDescription = ThemeManager.Instance.GetThemeLayoutDescription(l_absoluteLayoutIndex);
		    
		    
		    // SEND THE NAMES
		    MessageDispatcher.Instance.postMessage(MessageLoadNewGameLayout.Create(
				    l_absoluteLayoutIndex,
				    l_layoutName,
				    l_layoutDescription
		    ));
		    
		    
		    // CLOSE THE DIALOG
		    _mainToolBar.CloseAllDialogs();
	    }
	}



	private void CloseAds()
	{
	}

	public void CloseDialog()
	{
		CloseAds();
        closeButton.SetActive(false);
        // Closes only the top dialog, whereas choosing a layout closes all of them.
        _mainToolBar.CloseTopDialog(true);
	}
	

	
	/// <summary>
	/// Restarting the named coroutine makes a second call restart the full delay. While the object
	/// is inactive, no coroutine runs and the flag stays false until OnEnable sets it back.
	/// </summary>
	private void disallowLayoutSwitchForSeconds(int p_delay)
	{
		_isAllowLoadingANewLayout = false;

		StopCoroutine("delayBeforeNextLoadingCoroutine");

        if (gameObject.activeInHierarchy)
        {
            StartCoroutine("delayBeforeNextLoadingCoroutine", p_delay);
        }
	}


	IEnumerator delayBeforeNextLoadingCoroutine(int p_delay)
	{
	    yield return new WaitForSeconds(p_delay);
		_isAllowLoadingANewLayout = true;
	}

	/// <summary>
	/// Keeps one LayoutData per slot, from 0 to LAYOUTS_PER_PAGE - 1, and renders it. Local values
	/// come from the local coroutine, server values come from the callback, and the score or time
	/// mode is kept in user preferences.
	/// </summary>
	private class LayoutDataManager {

		/// <summary>
		/// A -1 in any numeric field means no value yet; isFromWeb records whether the last write
		/// came from server data.
		/// </summary>
		private class LayoutData {
			public bool           isFromWeb;
	        public UILabel        title;
	        public UILabel        performanceValue;
	        public GameObject     slider;
	        public int            lastPlayerScore;
	        public int            lastPlayerTime;
	        public int            lastWorldwideScore;
	        public int            lastWorldwideTime;
	        public int            lastPlayerRankScore;
	        public int            lastPlayerRankTime;

			public LayoutData(UILabel p_title, UILabel p_performanceValue, UISlider p_slider)
			{
				isFromWeb				= false;
				title					= p_title;
				performanceValue		= p_performanceValue;
				slider					= p_slider.gameObject;
				lastPlayerScore			= -1;
				lastPlayerTime			= -1;
				lastWorldwideScore		= -1;
				lastWorldwideTime		= -1;
				lastPlayerRankScore		= -1;
				lastPlayerRankTime		= -1;
			}
		};

        private Dictionary<int, LayoutData> layoutData = new Dictionary<int, LayoutData>();
	    /// <summary>
	    /// Reused for time formatting in RefreshAllLocalValues and cleared before each use.
	    /// </summary>
	    private System.Text.StringBuilder _builder = new System.Text.StringBuilder(16);
	    
        

		public LayoutDataManager(DialogChangeLayout2 p_parent)
		{
		    // The mode is restored from preferences, so the dialog reopens in the mode last
		    // chosen.
		    isScoreMode =  UserPreferences.GetDialogChangeLayoutShowsScore();

		    for (int k = 0; k < GlobalUtils.LAYOUTS_PER_PAGE; k++) {
		        layoutData.Add(k, new LayoutData(
		            p_parent.title[k],
                    p_parent.performanceValue[k],
                    p_parent.slider[k]
                ));
		    }
		}
        
	    public bool isScoreMode { get; private set; }

	    public void SetIsScoreMode(bool p_isScoreMode)
	    {
	        isScoreMode = p_isScoreMode;
	        UserPreferences.SetDialogChangeLayoutShowsScore(isScoreMode);
	        
	        RefreshAll();
	    }
	    
	    /// <summary>
	    /// Shows the waiting text, sets every number to -1 and tweens the sliders to 0 over half a
	    /// second. It leaves isFromWeb untouched, so each slot keeps its flag until the next write.
	    /// </summary>
	    public void ResetFields()
	    {
	        
            // CREATE TITLE & PERFORMANCE VALUE
            string l_titleStr = Localization.instance.Get(isScoreMode ? "dialog.selectlayout2.label.titleScore" : "dialog.selectlayout2.label.titleTime");
			string l_performanceValueStr = GlobalUtils.STRING_WAITING_FOR_DATA_AVAILABLE;
            l_titleStr = l_titleStr.Replace("{0}", GlobalUtils.STRING_WAITING_FOR_DATA_AVAILABLE);


            // UPDATE ALL LABELS
            foreach (KeyValuePair<int, LayoutData> l_data in layoutData) {
	            l_data.Value.title.text = l_titleStr;
	            l_data.Value.performanceValue.text = l_performanceValueStr;
	            l_data.Value.lastPlayerScore = l_data.Value.lastPlayerTime = l_data.Value.lastWorldwideScore = l_data.Value.lastWorldwideTime = -1;
	            l_data.Value.lastPlayerRankScore = l_data.Value.lastPlayerRankTime = -1;

				TweenSliderValue.Begin(l_data.Value.slider, 0.5f, 0.0f);
			}
	    }
	
	    public void RefreshAll()
	    {
	        // The two passes read the same data but write different labels, title versus
	        // performanceValue, so their order does not change the result.
	        RefreshAllLocalValues();
	        RefreshAllDynamicValues();
	    }

	    public void RefreshAllLocalValues()
	    {
	        string l_str = Localization.instance.Get(isScoreMode ? "dialog.selectlayout2.label.performanceScore" : "dialog.selectlayout2.label.performanceTime");
			
            // UPDATE ALL LABELS
            foreach(KeyValuePair<int, LayoutData> l_data in layoutData) {
	            int l_scoreOrTime = isScoreMode ? l_data.Value.lastPlayerScore : l_data.Value.lastPlayerTime;
	            
	            string l_value = null;
	            // A missing value of -1 keeps the current text only for slots last filled from the
	            // server; other slots get a null text.
	            if (l_scoreOrTime >= 0) {
	                if (isScoreMode) {
	                    l_value = l_str.Replace("{0}", GlobalUtils.ConvertScore(l_scoreOrTime));
                    } else {
                        _builder.Clear();
	                    l_value = l_str.Replace("{0}", GlobalUtils.ConvertToMinutesSeconds(l_scoreOrTime, _builder));
                    }
                } else if (l_data.Value.isFromWeb) {
	                l_value = l_data.Value.performanceValue.text;
                }
	            
	            l_data.Value.performanceValue.text = l_value;
            }
	    }
	    public void RefreshAllDynamicValues()
	    {
            string l_str = Localization.instance.Get(isScoreMode ? "dialog.selectlayout2.label.titleScore" : "dialog.selectlayout2.label.titleTime");

            // UPDATE ALL LABELS
			foreach(KeyValuePair<int, LayoutData> l_data in layoutData) {
	            int l_scoreOrTimeRank = isScoreMode ? l_data.Value.lastPlayerRankScore : l_data.Value.lastPlayerRankTime;
	            
	            string l_title = null;
	            // Without a rank (-1), the title shows the no-data string and the slider goes back
	            // to 0.
	            if (l_scoreOrTimeRank >= 0) {
	                l_title = l_str.Replace("{0}", GlobalUtils.ConvertScore(l_scoreOrTimeRank));
	                
	            	float l_ratio;
	                if (isScoreMode) {
	                	// Example: a player score of 800 against a worldwide 4000 gives 0.2, which
	                	// is raised to the 0.3 floor. A player score of 0 stays at 0, because the
	                	// floor needs a positive score.
	                	l_ratio = l_data.Value.lastPlayerScore / (float)Mathf.Max(1 /* PREVENT DIVIDING BY 0 */, l_data.Value.lastWorldwideScore); // <= 1.0F
						if (l_data.Value.lastPlayerScore > 0 && l_ratio < 0.3f)
						{
							l_ratio = 0.3f;
						}
	                }
	                else {
						// The worst time is taken as three times the player's, so the ratio is 2t
						// / (3t - best). Example: a player time of 120 against a best of 90 gives
						// 240 / 270, about 0.89; equal times give 1.
						float l_longestScorePossible = l_data.Value.lastPlayerTime * 3.0f; // THE WORST TIME
						l_ratio = Mathf.Max(1.0f, l_longestScorePossible - l_data.Value.lastPlayerTime) / Mathf.Max(1.0f, l_longestScorePossible - l_data.Value.lastWorldwideTime);
						if (l_data.Value.lastPlayerTime > 0 && l_ratio < 0.3f)
						{
							l_ratio = 0.3f;
						}
	                }
					TweenSliderValue.Begin(l_data.Value.slider, 0.5f, l_ratio);
                } else {
	                l_title = l_str.Replace("{0}", GlobalUtils.STRING_NO_DATA_AVAILABLE);
					TweenSliderValue.Begin(l_data.Value.slider, 0.5f, 0.0f);
					
	            }
	            l_data.Value.title.text = l_title;
            }
	    }
	    
	    
	    /// <summary>
	    /// Marks the slot as local, so RefreshAllLocalValues clears its text when the value is -1.
	    /// </summary>
	    public void UpdatePlayerScoreAndTime(int p_index, int p_score, int p_time)
	    {
		    layoutData[p_index].lastPlayerScore = p_score;
		    layoutData[p_index].lastPlayerTime = p_time;
		    layoutData[p_index].isFromWeb = false;
	    }
	    public void UpdateServerRelatedFields(
		    string p_theme,
		    List<ServerResultBestAndRankForScoreAndTimeForLayout> p_data
	    ) {
            foreach (ServerResultBestAndRankForScoreAndTimeForLayout l_data in p_data) {
                                
                // Server rows name their layouts. Unknown names, which give a negative index, are
                // skipped. The rest map to a slot by absolute index modulo the page size, so index
                // 23 with a page size of 10 goes to slot 3.
                int l_layoutIndex = ThemeManager.Instance.GetThemeLayoutIndex(l_data.answerLayout);

                if (l_layoutIndex >= 0)
                {
                    LayoutData l_layoutData = layoutData[l_layoutIndex % GlobalUtils.LAYOUTS_PER_PAGE];

                    l_layoutData.lastPlayerScore = l_data.playerScore;
                    l_layoutData.lastPlayerTime = l_data.playerTime;
                    l_layoutData.lastPlayerRankScore = l_data.rankScore;
                    l_layoutData.lastPlayerRankTime = l_data.rankTime;
                    l_layoutData.lastWorldwideScore = l_data.bestScore;
                    l_layoutData.lastWorldwideTime = l_data.bestTime;

                    l_layoutData.isFromWeb = true;
                }
            }
        }
	}
}
