/*
 * Drives a theme-selection dialog. It shows per-theme player scores, world ranks, world best
 * scores and medals for the chosen player and difficulty, and it switches to or downloads a theme
 * when a theme button is pressed. OnEnable reads the saved player and difficulty, fills both
 * combos, and then refreshes statistics, either directly or through the callback of an upload of
 * unsent statistics. Every statistics query passes through UpdateRequests, which counts the two
 * outstanding callbacks so that a newer request supersedes older results. Theme changes either
 * load a theme already on the device or download a structure file, then an asset bundle, write it
 * to disk and load it. MessageThemeLoaded finishes the change, and _isAllowLoadingANewTheme blocks
 * a second change while one is running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Registers in Awake as an observer of four message types, which OnMessage dispatches on.
/// </summary>
public class DialogChangeTheme : MonoBehaviour, IMessageObserver
{
    public GameObject mainToolBar = null;
    /// <summary>
    /// Alpha tweened onto the sprite of each theme not listed as existing on the device; listed
    /// themes go to full alpha.
    /// </summary>
    public float alphaForNotDownloadedThemes = 0.9f;
    /// <summary>
    /// Cached MainToolbarController taken from mainToolBar in Awake; it is only set when
    /// mainToolBar is assigned. It is used for message boxes, bottom-line information and closing
    /// the dialog.
    /// </summary>
    private MainToolbarController _mainToolBar = null;
    /// <summary>
    /// True while OnEnable sets combo selections itself, so OnDifficultyChange and OnPlayerChange
    /// ignore those changes and Update does nothing.
    /// </summary>
    private bool _isInitializationInProgress = true;
    public GameObject dialogCreatePlayer = null; // the real dialog to create a new player
    public GameObject closeButton = null;
    public GameObject popupListPlayer = null;
    public GameObject popupListDifficulty = null;
    public GameObject playerStatisticsEvaluator = null;
    public GameObject labelTotalTime = null;

    #region UI component that stands for theme
    // theme is matched with its corresponding by array index
    public GameObject[] themesSprites = null; // asian, halloween, easter, neutral, wonderland, christmas
    /// <summary>
    /// Five medals per theme in theme order: medal j of theme i sits at index i * 5 + j.
    /// </summary>
    public UISprite[] medals = null;
    public UILabel[] playerScores = null;
    public UILabel[] worldwideRanks = null;
    public UILabel[] worldwideScores = null;
    /// <summary>
    /// Maps each theme identifier to that theme's three labels. playerScores, worldwideRanks and
    /// worldwideScores must follow the order of GlobalUtils.THEME_IDENTIFIERS and hold at least
    /// THEME_COUNT entries.
    /// </summary>
    private class ThemeDataManager
    {
        class ThemeData
        {
            public UILabel playerScore = null;
            public UILabel worldwideRank = null;
            public UILabel worldwideScore = null;
            public ThemeData(UILabel p_playerScore, UILabel p_rank, UILabel p_bestScore)
            {
                playerScore = p_playerScore;
                worldwideRank = p_rank;
                worldwideScore = p_bestScore;
            }
        };
        private Dictionary<string, ThemeData> themeData = new Dictionary<string, ThemeData>();

        public ThemeDataManager(DialogChangeTheme p_parent)
        {
            // Runs from Awake, so the three label arrays must already be assigned when the dialog
            // wakes.
            for (int i = 0; i < GlobalUtils.THEME_COUNT; i++)
            {
                themeData.Add(GlobalUtils.THEME_IDENTIFIERS[i], new ThemeData(p_parent.playerScores[i], p_parent.worldwideRanks[i], p_parent.worldwideScores[i]));
            }
            // Starts every label on the waiting text; UpdateServerRelatedFields compares against
            // that exact text to detect a player score that was never filled.
            ResetFields();
        }

        public void ResetFields()
        {
            foreach (KeyValuePair<string, ThemeData> l in themeData)
            {
                l.Value.worldwideRank.text = GlobalUtils.STRING_WAITING_FOR_DATA_AVAILABLE;
                l.Value.worldwideScore.text = GlobalUtils.STRING_WAITING_FOR_DATA_AVAILABLE;
                l.Value.playerScore.text = GlobalUtils.STRING_WAITING_FOR_DATA_AVAILABLE;
            }
        }

        /// <summary>
        /// An unknown theme is ignored; a negative score shows the no-data text instead of a
        /// number.
        /// </summary>
        public void UpdatePlayerScore(string p_theme, int p_score)
        {
            ThemeData l_themeData = null;
            if (themeData.TryGetValue(p_theme, out l_themeData))
            {
                l_themeData.playerScore.text = p_score >= 0 ? GlobalUtils.ConvertScore(p_score) : GlobalUtils.STRING_NO_DATA_AVAILABLE;
            }
        }

        /// <summary>
        /// Entries whose answerTheme is not a known identifier are skipped. p_isFromServer false
        /// means the data came from the cache.
        /// </summary>
        public void UpdateServerRelatedFields(List<ServerResultBestAndScoreAndRankForTheme> p_data, bool p_isFromServer)
        {
            for (int i = 0, l_max = p_data.Count; i < l_max; i++)
            {
                ServerResultBestAndScoreAndRankForTheme l_result = p_data[i];
                ThemeData l_themeData = null;
                if (themeData.TryGetValue(l_result.answerTheme, out l_themeData))
                {
                    if (l_result.playerScore >= 0)
                    {
                        // Player score may have been updated using local score before server sends result. In that case, we do not update it.
                        bool l_isPlayerScoreToBeUpdated = true;
                        // For cached data, a label already holding a number larger than the cached
                        // score is kept. Example: the label shows "1.250", the dots are stripped
                        // to give 1250, and a cached 1100 leaves it alone while a cached 1300
                        // overwrites it.
                        if (!p_isFromServer)
                        {
                            if (l_themeData.playerScore.text != GlobalUtils.STRING_WAITING_FOR_DATA_AVAILABLE && l_themeData.playerScore.text != GlobalUtils.STRING_NO_DATA_AVAILABLE)
                            {
                                int l_localScore = 0;
                                if (int.TryParse(l_themeData.playerScore.text.Replace(".", string.Empty), out l_localScore))
                                {
                                    if (l_localScore > l_result.playerScore)
                                    {
                                        l_isPlayerScoreToBeUpdated = false;
                                    }
                                }
                            }

                        }
                        
                        if (l_isPlayerScoreToBeUpdated)
                        {
                            l_themeData.playerScore.text = GlobalUtils.ConvertScore(l_result.playerScore);
                        }
                    }
                    else if (l_themeData.playerScore.text == GlobalUtils.STRING_WAITING_FOR_DATA_AVAILABLE)
                    {
                        l_themeData.playerScore.text = GlobalUtils.STRING_NO_DATA_AVAILABLE;
                    }

                    // Rank and best score are always overwritten for a matched theme; negative
                    // values show the no-data text.
                    l_themeData.worldwideRank.text = l_result.rankScore >= 0 ? GlobalUtils.ConvertScore(l_result.rankScore) : GlobalUtils.STRING_NO_DATA_AVAILABLE;
                    l_themeData.worldwideScore.text = l_result.bestScore >= 0 ? GlobalUtils.ConvertScore(l_result.bestScore) : GlobalUtils.STRING_NO_DATA_AVAILABLE;
                }
            }
        }

        /// <summary>
        /// Dims rank and best-score labels to 0.4 alpha over 0.3 s to mark cached data, or restores
        /// them to 1 for fresh server data.
        /// </summary>
        public void FadeServerData(bool p_isFade)
        {
            foreach (KeyValuePair<string, ThemeData> l_data in themeData)
            {
                TweenAlpha.Begin(l_data.Value.worldwideRank.gameObject, 0.3f, p_isFade ? 0.4f : 1.0f);
                TweenAlpha.Begin(l_data.Value.worldwideScore.gameObject, 0.3f, p_isFade ? 0.4f : 1.0f);
            }
        }
    };
    #endregion
    private PlayerStatisticsEvaluator _statisticsEvaluator = null;
    /// <summary>
    /// Best-scores query currently in flight. UpdateRequests rebuilds it for each new query, and
    /// OnBestScoresForAllThemeReady reads its readTask.dataRead.
    /// </summary>
    private WebServerStats_TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME webServerStartsBestScores = null;
    private string workingPlayerId = null;
    private UIPopupList _popupListPlayer = null;
    private UIPopupList _popupListDifficulty = null;
    private StatisticEntry.Difficulty workingDifficulty = StatisticEntry.Difficulty.DIFFICULTY_NORMAL;
    private WebServerStats_TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME webServerStartsBestPerformances = null;

    /// <summary>
    /// Theme that was current when a change started. It is reloaded after the corrupted-theme alert
    /// closes and is cleared once a load succeeds.
    /// </summary>
    private string _themeToLoadIfFailureOfCurrentLoading = null;
    private ThemeDataManager themeDataManager = null;
    /// <summary>
    /// Name of the toolbar method sent via CallFunc after a successful theme load.
    /// </summary>
    private string _functionToCallWhenThemeLoaded = null;
    /// <summary>
    /// Requested theme. It is saved as the current theme on success and deleted from disk on
    /// failure.
    /// </summary>
    private string _themeToPutInRegistryWhenThemeLoaded = null;
    /// <summary>
    /// Non-null while an upload of unsent statistics is outstanding; OnEnable then refreshes
    /// directly instead of creating another upload.
    /// </summary>
    private WebServerStatsUPLOAD_UNPOSTED_STATISTICS statisticsToUpload = null;
    private string _curLanguage = null;
    /// <summary>
    /// Number of callbacks still expected for the current statistics query, set to 2 when a query
    /// starts.
    /// </summary>
    private int _requestsCounter = 0;
    /// <summary>
    /// Set by UpdateStatistics and consumed by UpdateRequests once no callbacks remain outstanding.
    /// </summary>
    private bool _isPendingRequest = false;
    /// <summary>
    /// Gate that keeps a second theme change from starting while one is in progress.
    /// </summary>
    private bool _isAllowLoadingANewTheme = true;
    private string _lastPlayerUsedForStats = null;
    private StatisticEntry.Difficulty _lastDifficultyUsedForStats = StatisticEntry.Difficulty.DIFFICULTY_NORMAL;
    /// <summary>
    /// Forces a new query even when the player and difficulty are unchanged; it starts true so the
    /// first refresh always queries.
    /// </summary>
    private bool _invalidateStats = true;
    /// <summary>
    /// Set only when the requested theme has to be downloaded; the bundle write path and the
    /// post-write load both use it.
    /// </summary>
    private string _themeBeingDownloaded = null;
    private WWWIP _currentWebLoadingObject = null;
    private string _assetBundleName = null;
    /// <summary>
    /// Set true whenever a theme change starts and false on MessageLoadNewGameLayout; OnEnable
    /// shows the close button only when it is false.
    /// </summary>
    private bool _isThemeHasChangedDuringGame = true; // Hack for the case we reach this dialog without having to previously select a theme (during first game)

    /// <summary>
    /// Compares exact runtime types, so a subclass of one of these messages would not match any
    /// branch.
    /// </summary>
    void IMessageObserver.OnMessage(IMessage p_msg)
    {
        System.Type l_msgType = p_msg.GetType();
        if (l_msgType == typeof(MessageThemeLoaded))
        {
            MessageThemeLoaded l_messageThemeLoaded = (MessageThemeLoaded)p_msg;
            OnThemeLoaded(l_messageThemeLoaded.isSuccess);
        }
        else if (l_msgType == typeof(MessageMahjongGameIsWon))
        {
            // A won game makes the cached statistics stale, so the next refresh queries again even
            // for the same player and difficulty.
            _invalidateStats = true;
        }
        else if (l_msgType == typeof(MessageLoadNewGameLayout))
        {
            _isThemeHasChangedDuringGame = false;
        }
        else if (l_msgType == typeof(MessageListOfAvailableThemesUpdated))
        {
            UpdateThemesSpritesAlpha();
        }
    }

    /// <summary>
    /// Awake runs before the first OnEnable, so the components and ThemeDataManager exist when
    /// OnEnable uses them.
    /// </summary>
    void Awake()
    {
        if (popupListPlayer != null)
        {
            _popupListPlayer = popupListPlayer.GetComponent<UIPopupList>();
        }

        if (popupListDifficulty != null)
        {
            _popupListDifficulty = popupListDifficulty.GetComponent<UIPopupList>();
        }

        if (playerStatisticsEvaluator != null)
        {
            _statisticsEvaluator = playerStatisticsEvaluator.GetComponent<PlayerStatisticsEvaluator>();
        }

        if (mainToolBar != null)
        {
            _mainToolBar = mainToolBar.GetComponent<MainToolbarController>();
        }

        themeDataManager = new ThemeDataManager(this);

        MessageDispatcher.Instance.attachObserver(this, typeof(MessageThemeLoaded));
        MessageDispatcher.Instance.attachObserver(this, typeof(MessageLoadNewGameLayout));
        MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongGameIsWon));
        MessageDispatcher.Instance.attachObserver(this, typeof(MessageListOfAvailableThemesUpdated));
    }

    /// <summary>
    /// Reached through MessageThemeLoaded, and also called directly when the chosen theme is
    /// already the current one.
    /// </summary>
    private void OnThemeLoaded(bool p_isSuccess)
    {
        if (p_isSuccess)
        {
            // Closes with the flag false, unlike CloseDialog, before saving the theme and invoking
            // the toolbar method. For example, choosing asian sends "OpenChangeLayoutAsianDialog".
            CloseDialogButKeepOnStack();
            if (_themeToPutInRegistryWhenThemeLoaded != null)
            {
                UserPreferences.SetCurrentTheme(_themeToPutInRegistryWhenThemeLoaded);
            }

            CallFunc(_functionToCallWhenThemeLoaded);
            _themeToLoadIfFailureOfCurrentLoading = null; // invalidate failure case so that theme will not be automatically reloaded causing flickering

            ThemeManager.Instance.loadAvailableThemes(); // may occurs that newly added theme is not displayed (because corrupted on server side) in that case, player should still have access to old theme
        }
        else
        {
            // On success the gate stays closed until the next OnEnable reopens it. On failure it
            // reopens at once, the broken theme is deleted, and closing the alert reloads the
            // previous theme.
            _isAllowLoadingANewTheme = true;
            ThemeManager.Instance.DeleteThemeFromDisk(_themeToPutInRegistryWhenThemeLoaded);
            Debug.LogWarning("Theme: " + _themeToPutInRegistryWhenThemeLoaded + " was removed from device.");
            _themeToPutInRegistryWhenThemeLoaded = null;
            _mainToolBar.ShowMessageBox(MainToolbarController.MessageBoxType.TYPE_ALERT, "dialog.selecttheme.dialog.corruptedThemeFile", OnCorruptThemeFileDialogClosed);
        }
    }

    private void OnCorruptThemeFileDialogClosed(bool p_value)
    {
        ThemeManager.Instance.LoadTheme(_themeToLoadIfFailureOfCurrentLoading);
    }

    /// <summary>
    /// Order matters: the working player must be read before InitializePlayerCombo selects it, and
    /// initialization stays flagged until the combos are set.
    /// </summary>
    public void OnEnable()
    {
        _isInitializationInProgress = true;

        workingPlayerId = UserPreferences.GetCurrentPlayerID();

        // Player combo
        InitializePlayerCombo();

        // Difficulty
        workingDifficulty = UserPreferences.GetCurrentDifficulty();
        // The enum value minus one indexes the combo items, so the items must be listed in enum
        // order starting from value 1.
        _popupListDifficulty.selection = _popupListDifficulty.items[(int)workingDifficulty - 1];

        // Close button is only available when the theme has not been changed since the last new game layout
        closeButton.SetActive(!_isThemeHasChangedDuringGame);
        
        // Try to upload some statistics which are not on server
        if (statisticsToUpload == null)
        {
            // If a file of statistics waiting to be sent exists, a fresh query is forced.
            // OnStatisticsUnpostedSent clears the upload and calls UpdateStatistics.
            _invalidateStats |= FilesUtils.IsFileExists(GlobalUtils.GetStatisticsToSendLatterOnPath());
            statisticsToUpload = new WebServerStatsUPLOAD_UNPOSTED_STATISTICS(OnStatisticsUnpostedSent);
        }
        else
        {
            UpdateStatistics();
        }

        // Dim themes which are not downloaded yet
        UpdateThemesSpritesAlpha();

        // Restore before-enable values
        _isInitializationInProgress = false;
        // Reopening the dialog unblocks theme loading even if an earlier change never completed.
        _isAllowLoadingANewTheme = true;
    }


    /// <summary>
    /// Rebuilds the total-time label when the language changes, but only once the evaluator is
    /// ready. _curLanguage starts null, so the first ready frame always sets it.
    /// </summary>
    public void Update()
    {
        if (!_isInitializationInProgress && _statisticsEvaluator != null && _statisticsEvaluator.IsReady())
        {
            if (Localization.instance.currentLanguage != _curLanguage)
            {
                UpdateTotalPlayingTime();
                _curLanguage = Localization.instance.currentLanguage;
            }
        }
    }

    /// <summary>
    /// Escape closes the dialog only while the close button is active.
    /// </summary>
    public void FixedUpdate()
    {
        if (Input.GetKey(KeyCode.Escape) && closeButton.activeSelf)
        {
            CloseDialog();
        }
    }

    /// <summary>
    /// Tweens each theme sprite over 0.3 s; the array index must match THEME_IDENTIFIERS.
    /// </summary>
    private void UpdateThemesSpritesAlpha()
    {
        float l_duration = 0.3F;
        for (int i = 0; i < GlobalUtils.THEME_COUNT; i++)
        {
            TweenAlpha.Begin(themesSprites[i], l_duration, ThemeManager.Instance.IsThemeListedInListOfExisting(GlobalUtils.THEME_IDENTIFIERS[i]) ? 1.0f : alphaForNotDownloadedThemes);
        }
    }

    /// <summary>
    /// Clears the upload and its bottom message, reports NOK or NOK_PLAYER_NOT_CREATED for 4 s,
    /// then refreshes statistics whatever the outcome.
    /// </summary>
    private void OnStatisticsUnpostedSent(WebServerStatsUsingPlayer.State p_state)
    {
        statisticsToUpload = null;
        _mainToolBar.HideBottomInformation(gameObject);
        if (p_state == WebServerStatsUsingPlayer.State.NOK || p_state == WebServerStatsUsingPlayer.State.NOK_PLAYER_NOT_CREATED)
        {
            _mainToolBar.ShowBottomInformation(gameObject, "bottomLine.applicationFailedToConnectToServer", 4.0f);
        }

        // Update statistics
        UpdateStatistics();
    }
    #region Close/Recovery
    public void CloseDialogButKeepOnStack()
    {
        _mainToolBar.CloseTopDialog(false);
    }

    public void CloseDialog()
    {
        _mainToolBar.CloseTopDialog(true);
    }
    #endregion


    #region Dialog Results
    /// <summary>
    /// Maps the selected localization key to a difficulty. An unmatched key logs an error but still
    /// saves and refreshes using the previous difficulty.
    /// </summary>
    public void OnDifficultyChange()
    {
        if (_isInitializationInProgress == false)
        {
            string l_selected = _popupListDifficulty.selection;
            if (l_selected == "dialog.combo.selectDifficutly.label.novice")
            {
                workingDifficulty = StatisticEntry.Difficulty.DIFFICULTY_NOVICE;
            }
            else if (l_selected == "dialog.combo.selectDifficutly.label.normal")
            {
                workingDifficulty = StatisticEntry.Difficulty.DIFFICULTY_NORMAL;
            }
            else if (l_selected == "dialog.combo.selectDifficutly.label.expert")
            {
                workingDifficulty = StatisticEntry.Difficulty.DIFFICULTY_EXPERT;
            }
            else
            {
                Debug.LogError("Can't find a correspondance between difficulty from list and existing difficulties");
            }

            UserPreferences.SetCurrentDifficulty(workingDifficulty);
            UpdateStatistics();
        }
    }

    /// <summary>
    /// Lists the four players in fixed order, using the name when a definition exists with a
    /// non-empty name and the identifier otherwise. The selection comes from GetPlayerIndex, so an
    /// unknown id selects the first entry.
    /// </summary>
    public void InitializePlayerCombo()
    {
        if (_popupListPlayer != null)
        {
            _popupListPlayer.items.Clear();

            System.Action<string> l_setName = ((string l_playerId) =>
            {
                string l_name = l_playerId;
                PlayerDefinition l_player = UserPreferences.GetPlayerDefinition(l_playerId);
                if (l_player != null)
                {
                    l_name = l_player.GetName().Length > 0 ? l_player.GetName() : l_playerId;
                }
                _popupListPlayer.items.Add(l_name);
            });
            // Initialize with literal name
            l_setName(UserPreferences.IDENTIFIER_PLAYER_0);
            l_setName(UserPreferences.IDENTIFIER_PLAYER_1);
            l_setName(UserPreferences.IDENTIFIER_PLAYER_2);
            l_setName(UserPreferences.IDENTIFIER_PLAYER_3);
            
            int l_playerUsed = GetPlayerIndex(workingPlayerId);
            _popupListPlayer.selection = _popupListPlayer.items[l_playerUsed];
        }
    }

    /// <summary>
    /// Accepts a recognized identifier directly; otherwise it tests the four players in order by
    /// name or id. The short-circuit || stops at the first match, so if players 1 and 3 share a
    /// name, PLAYER_1 wins. On failure it returns false with p_result set to PLAYER_0.
    /// </summary>
    public static bool GetPlayerIdWithName(string p_name, out string p_result)
    {
        bool l_isCorrect = false;
        string l_id = p_result = UserPreferences.IDENTIFIER_PLAYER_0;
        
        if (UserPreferences.IsPlayerRecognized(p_name))
        {
            p_result = p_name;
            l_isCorrect = true;
        }
        else
        {
            System.Func<string, bool> l_getPlayerName = ((string l_workingPlayerId) =>
            {
                PlayerDefinition l_definition = UserPreferences.GetPlayerDefinition(l_workingPlayerId);
                if (l_definition != null)
                {
                    if (l_definition.GetName() == p_name || l_workingPlayerId == p_name)
                    {
                        l_id = l_workingPlayerId;
                        return true;
                    }
                }
                return false;
            } );

            if (l_getPlayerName(UserPreferences.IDENTIFIER_PLAYER_0) || l_getPlayerName(UserPreferences.IDENTIFIER_PLAYER_1) ||
                l_getPlayerName(UserPreferences.IDENTIFIER_PLAYER_2) || l_getPlayerName(UserPreferences.IDENTIFIER_PLAYER_3))
            {
                p_result = l_id;
                l_isCorrect = true;
            }
        }
        return l_isCorrect;
    }

    /// <summary>
    /// Translates the displayed name back to an identifier, saves it and refreshes. An unmatched
    /// name is only logged.
    /// </summary>
    public void OnPlayerChange()
    {
        if (_isInitializationInProgress == false)
        {
            string l_selected = _popupListPlayer.selection;
            string l_idOfSelected = UserPreferences.IDENTIFIER_PLAYER_0;

            if (GetPlayerIdWithName(l_selected, out l_idOfSelected))
            {
                workingPlayerId = l_idOfSelected;
                UserPreferences.SetCurrentPlayerID(l_idOfSelected);
                UpdateStatistics();
            }
            else
            {
                Debug.LogError("Can't find a correspondance between player name from list and existing players");
            }
        }
    }

    /// <summary>
    /// Marks a refresh as wanted and checks without decrementing, so a query starts only when no
    /// callbacks are outstanding. Otherwise the last callback starts it.
    /// </summary>
    private void UpdateStatistics()
    {
        _isPendingRequest = true;
        UpdateRequests(false);
    }

    /// <summary>
    /// Counts this callback. If UpdateRequests has just started a newer query, this result is stale
    /// and is dropped.
    /// </summary>
    private void OnBestScoresForAllThemeReady(WebServerStatsUsingPlayer.State p_state)
    {
        if (UpdateRequests() == false)
        {
            if (p_state == WebServerStatsUsingPlayer.State.NOK)
            {
                _mainToolBar.ShowBottomInformation(gameObject, "bottomLine.applicationFailedToConnectToServer", 5.0f);
            }
            else if (p_state == WebServerStatsUsingPlayer.State.NOK_PLAYER_NOT_CREATED)
            {
                _mainToolBar.ShowBottomInformation(gameObject, "bottomLine.needAScoreToGetStatistics", 10.0f);
            }
            else if (p_state == WebServerStatsUsingPlayer.State.OK_FROM_SERVER)
            {
                _mainToolBar.ShowBottomInformation(gameObject, "bottomLine.scoreInformationsHaveBeenReceivedFromServer", 5.0f);
                themeDataManager.UpdateServerRelatedFields(webServerStartsBestScores.readTask.dataRead, true);
                themeDataManager.FadeServerData(false);
            }
            else if (p_state == WebServerStatsUsingPlayer.State.OK_FROM_CACHE)
            {
                _mainToolBar.ShowBottomInformation(gameObject, "bottomLine.scoreInformationsHaveBeenReceivedFromCache", 5.0f);
                themeDataManager.UpdateServerRelatedFields(webServerStartsBestScores.readTask.dataRead, false);
                themeDataManager.FadeServerData(true);
            }
        }
        else
        {
            Debug.Log("Abort field updating because a new stats server call has been asked");
        }
    }

    // Check in _requestsCounter all the query which has given an answer; If all have given an anwer; this means that we can reset them to zero in such a way that a new query can be asked
    private bool UpdateRequests(bool p_isDecrement = true)
    {
        // Example: a query sets the counter to 2, and the user switches player meanwhile, so only
        // pending is set. The first callback decrements to 1 and applies its data. The second
        // decrements to 0, starts the new query, returns true and its own data is discarded.
        bool l_isCallServer = false;
        if (p_isDecrement)
        {
            _requestsCounter--;
        }

        if (_requestsCounter <= 0)
        {
            _requestsCounter = 0;
            if (_isPendingRequest)
            {
                // With nothing changed, pending is cleared without a query, so the displayed
                // values stay as they are.
                if (_invalidateStats || _lastDifficultyUsedForStats != workingDifficulty || _lastPlayerUsedForStats != workingPlayerId)
                {
                    // Two callbacks follow: local player statistics and the server best scores.
                    _requestsCounter = 2;
                    _invalidateStats = false;
                    _lastPlayerUsedForStats = workingPlayerId;
                    _lastDifficultyUsedForStats = workingDifficulty;
                    themeDataManager.ResetFields();
                    _mainToolBar.ShowBottomInformation(gameObject, "bottomLine.gettingScoreInformationsFromServer", 4.0f);
                    StatisticsManager.Instance.GetPlayerStatistics(_lastPlayerUsedForStats, OnPlayerStatisticsReady);
                    webServerStartsBestScores = new WebServerStats_TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME(_lastDifficultyUsedForStats, workingPlayerId, OnBestScoresForAllThemeReady);
                    webServerStartsBestScores.DoUpdate();
                    l_isCallServer = true;
                }
                _isPendingRequest = false;
            }
        }
        return l_isCallServer;
    }

    private IEnumerator delayUpdateRequests()
    {
        yield return new WaitForSeconds(2.0f);

        UpdateStatistics();
    }
    
    /// <summary>
    /// Applies local statistics only when no newer query replaced this one. The coroutine is
    /// started by name so StopCoroutine by name can cancel an earlier run, and only while active,
    /// since an inactive object cannot start coroutines.
    /// </summary>
    private void OnPlayerStatisticsReady(PlayerStatistics p_ps)
    {
        if (UpdateRequests() == false)
        {
            if (p_ps != null)
            {
                _statisticsEvaluator.Initialize(p_ps);
                if (gameObject.activeInHierarchy)
                {
                    StopCoroutine("UpdateMedals");

                    StartCoroutine("UpdateMedals", p_ps);
                }
            }
        }
    }

    /// <summary>
    /// Yields one frame between steps to spread the work. Medal thresholds are 10, 20, 30, 40 and
    /// 50 layouts. Example: 27 layouts light the first two medals and leave three at 0.2 alpha.
    /// </summary>
    private IEnumerator UpdateMedals(PlayerStatistics p_ps)
    {
        yield return 0;
        if (_statisticsEvaluator != null)
        {
            _statisticsEvaluator.Initialize(p_ps);
            yield return 0;
            for (int i = 0; i < GlobalUtils.THEME_COUNT; i++)
            {
                int l_count = _statisticsEvaluator.GetCountOfLayoutsDoneForMedals(GlobalUtils.THEME_IDENTIFIERS[i], workingDifficulty);

                int l_currentMedalIndex = i * 5;
                for (int j = 0; j < 5; j++)
                {
                    int l_medalThreshold = 10 + j * 10;
                    medals[l_currentMedalIndex++].alpha = l_count >= l_medalThreshold ? 1.0f : 0.2f;
                }
                yield return 0;
            }
        }
        UpdateTotalPlayingTime();
    }

    /// <summary>
    /// A negative total leaves the label untouched. Text is shown only with at least one hour or
    /// more than one minute: h=0, m=1 gives an empty label and h=0, m=2 fills {0} with hours and
    /// {1} with minutes.
    /// </summary>
    private void UpdateTotalPlayingTime()
    {
        int l_total = _statisticsEvaluator.GetTotalPlayingTime();
        if (l_total >= 0)
        {
            int h, m, s;
            GlobalUtils.ConvertToHoursMinutesSeconds(l_total, out h, out m, out s);
            if (h > 0 || m > 1)
            {
                labelTotalTime.GetComponent<UILabel>().text = Localization.instance.Get("dialog.selecttheme.label.totalPlayingTime").Replace("{0}", h.ToString()).Replace("{1}", m.ToString());
            }
            else
            {
                labelTotalTime.GetComponent<UILabel>().text = string.Empty;
            }
        }
    }
    #endregion

    #region Theme management

    public void OnAsian()
    {
        ChangeThemeThenShowLayoutDialog("asian", "OpenChangeLayoutAsianDialog");
    }

    public void OnHalloween()
    {
        ChangeThemeThenShowLayoutDialog("halloween", "OpenChangeLayoutHalloweenDialog");
    }

    public void OnEaster()
    {
        ChangeThemeThenShowLayoutDialog("easter", "OpenChangeLayoutEasterDialog");
    }

    /// <summary>
    /// The neutral button loads the theme identifier "future".
    /// </summary>
    public void OnNeutral()
    {
        ChangeThemeThenShowLayoutDialog("future", "OpenChangeLayoutNeutralDialog");
    }

    public void OnWonderland()
    {
        ChangeThemeThenShowLayoutDialog("wonderland", "OpenChangeLayoutWonderlandDialog");
    }

    public void OnChristmas()
    {
        ChangeThemeThenShowLayoutDialog("christmas", "OpenChangeLayoutChristmasDialog");
    }

    /// <summary>
    /// Ignored while the gate is closed. A theme missing on the device is downloaded, a different
    /// installed theme is loaded, and the current theme completes immediately through
    /// OnThemeLoaded. The change flag is set in every case.
    /// </summary>
    private void ChangeThemeThenShowLayoutDialog(string p_themeToLoad, string p_parentFunctionToCall)
    {
        if (_isAllowLoadingANewTheme)
        {
            _themeBeingDownloaded = null;
            _isAllowLoadingANewTheme = false;
            _themeToPutInRegistryWhenThemeLoaded = p_themeToLoad;
            _functionToCallWhenThemeLoaded = p_parentFunctionToCall;
            _themeToLoadIfFailureOfCurrentLoading = UserPreferences.GetCurrentTheme();

            if (!ThemeManager.Instance.IsThemeListedInListOfExisting(p_themeToLoad))
            {
                _themeBeingDownloaded = p_themeToLoad;
                StartCoroutine(LoadThemeStructureFile(p_themeToLoad));
            }
            else
            {
                if (p_themeToLoad != UserPreferences.GetCurrentTheme())
                {
                    StartCoroutine(LoadTheme(p_themeToLoad));
                }
                else
                {
                    OnThemeLoaded(true);
                }
            }
            _isThemeHasChangedDuringGame = true;
        }
    }

    /// <summary>
    /// Defers the load by one frame before calling ThemeManager.
    /// </summary>
    private IEnumerator LoadTheme(string p_themeToLoad)
    {
        yield return null;
        ThemeManager.Instance.LoadTheme(p_themeToLoad);
    }

    /// <summary>
    /// Defers one frame, then fetches the structure file with success and failure callbacks.
    /// </summary>
    private IEnumerator LoadThemeStructureFile(string p_themeToLoad)
    {
        yield return null;
        ThemeManager.Instance.LoadThemeStructureFile(p_themeToLoad, OnThemeStructureFileLoadingSucceed, OnThemeStructureFileLoadingFailed);
    }

    /// <summary>
    /// Builds the bundle URL by inserting the bundle version folder after "/mahjong2/themes/" in
    /// the structure's root, then appending the platform subfolder and the bundle name. A null
    /// structure is handled as a failure.
    /// </summary>
    private void OnThemeStructureFileLoadingSucceed(WWWIP p_www)
    {
        ThemeStructure l_structure = ThemeManager.Instance.BuildThemeStructureFromFile(p_www);
        if (l_structure != null)
        {
            string l_dataFolder = l_structure.GetHttpFilesRoot();
            l_dataFolder = l_dataFolder.Replace("/mahjong2/themes/", "/mahjong2/themes/" + GlobalUtils.UNITY_VERSION_FOR_BUNDLES + "/");
            _assetBundleName = l_structure.GetAssetBundle();
            string l_subFolder = GlobalUtils.GetPlatformSubPathForThemes();
            string l_webPath = l_dataFolder + l_subFolder + "/" + _assetBundleName;
            _currentWebLoadingObject = new WWWIP(WWWIP.Type.TypeWebFile, l_webPath, l_webPath);
            _mainToolBar.ShowMessageBox(MainToolbarController.MessageBoxType.TYPE_IN_PROGRESS, "dialog.selecttheme.dialog.themeLoadingInProgress", OnCancelThemeDownload);
            Debug.Log("Downloading theme at: " + l_webPath);
            MessageDispatcher.Instance.postMessage(MessageDownloadFile.Create(_currentWebLoadingObject, OnAssetBundleDownloadingSucceed, OnAssetBundleDownloadingFailed));
        }
        else
        {
            OnThemeStructureFileLoadingFailed(p_www);
        }
    }

    /// <summary>
    /// Sets the abort flag on the running transfer and reopens the gate for another theme choice.
    /// </summary>
    private void OnCancelThemeDownload(bool p_dummy)
    {
        if (_currentWebLoadingObject != null)
        {
            _currentWebLoadingObject.abortFileTransfert = true;
        }
        _isAllowLoadingANewTheme = true;
    }

    /// <summary>
    /// Writes the downloaded bytes asynchronously into the theme's persistent folder under the
    /// platform subfolder and bundle name. A null theme name is treated as a failure.
    /// </summary>
    private void OnAssetBundleDownloadingSucceed(WWWIP p_www)
    {
        if (_themeBeingDownloaded != null)
        {
            string l_subFolder = GlobalUtils.GetPlatformSubPathForThemes();
            string l_fileToWriteTo = GlobalUtils.GetPersistentFullPathForTheme(_themeBeingDownloaded) + "/" + l_subFolder + "/" + _assetBundleName;
            MessageDispatcher.Instance.postMessage(MessageAsyncAction.Create(new AsyncTaskWriteBytesToFile(p_www.www.bytes, l_fileToWriteTo, OnAssetBundleWriteOnDiskDone)));
        }
        else
        {
            Debug.LogError("_themeBeingDownloaded is null which is a critical error!");
            OnThemeStructureFileLoadingFailed(p_www);
        }
    }

    /// <summary>
    /// After a good write, the theme load ends in MessageThemeLoaded and so in OnThemeLoaded. After
    /// a failed write, the whole theme folder is deleted and an alert reopens the gate when it
    /// closes.
    /// </summary>
    private void OnAssetBundleWriteOnDiskDone(bool p_isOk)
    {
        if (p_isOk)
        {
            _currentWebLoadingObject = null;
            _mainToolBar.HideMessageBox();
            ThemeManager.Instance.LoadTheme(_themeBeingDownloaded);
        }
        else
        {
            string l_themeDirectoryPath = GlobalUtils.GetPersistentFullPathForTheme(_themeBeingDownloaded);
            FilesUtils.DeleteFolder(l_themeDirectoryPath);
            _mainToolBar.ShowMessageBox(MainToolbarController.MessageBoxType.TYPE_ALERT, "dialog.selecttheme.dialog.failedToWriteFileOnDisk", OnAlertDialogClosed);
        }
    }

    private void OnAlertDialogClosed(bool p_dummy)
    {
        _currentWebLoadingObject = null;
        _isAllowLoadingANewTheme = true;
        _mainToolBar.HideMessageBox();
    }

    /// <summary>
    /// Replaces the progress box with an alert; closing it resets the transfer and reopens the
    /// gate.
    /// </summary>
    private void OnAssetBundleDownloadingFailed(WWWIP p_www)
    {
        _mainToolBar.HideMessageBox();
        _mainToolBar.ShowMessageBox(MainToolbarController.MessageBoxType.TYPE_ALERT, "dialog.selecttheme.dialog.failedLoadingThemeFromServer", OnAlertDialogClosed);
    }

    /// <summary>
    /// Only logs and reopens the gate; no message box is shown to the player.
    /// </summary>
    private void OnThemeStructureFileLoadingFailed(WWWIP p_www)
    {
        Debug.LogError("theme structure loading failed");
        _isAllowLoadingANewTheme = true;
    }

    #endregion


    // Other functions
    private void CallFunc(string p_str)
    {
        // Sends the method name to the toolbar object with this dialog as the argument.
        // DontRequireReceiver means a missing method raises no error.
        if (mainToolBar != null)
        {
            mainToolBar.SendMessage(p_str, this, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// An unknown or null identifier maps to index 0.
    /// </summary>
    private static int GetPlayerIndex(string p_playerId)
    {
        int l_result = 0;
        if (p_playerId == UserPreferences.IDENTIFIER_PLAYER_0)
        {
            l_result = 0;
        }
        else if (p_playerId == UserPreferences.IDENTIFIER_PLAYER_1)
        {
            l_result = 1;
        }
        else if (p_playerId == UserPreferences.IDENTIFIER_PLAYER_2)
        {
            l_result = 2;
        }
        else if (p_playerId == UserPreferences.IDENTIFIER_PLAYER_3)
        {
            l_result = 3;
        }
        return l_result;
    }
}
