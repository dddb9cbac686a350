/*
 * Runs the end-of-game dialog for a single-player round that was won or lost. Both paths first
 * call OnGameWonLost, which resets the buttons and copies layout, theme, player and difficulty
 * from UserPreferences into the working fields that every later step reads. UpdateStaticPlayerData
 * then waits for the statistics evaluator and fills in the player's local best score and time.
 * Outside hack mode, a win is stored as a StatisticEntry and posted to the web server. On success,
 * a second request fetches best scores and ranks for the layout; on failure, the entry is appended
 * to a file for later upload.
 */
using System.Collections;
using UnityEngine;
using System;

public class DialogWin : MonoBehaviour
{
  public AdMobPluginDemoScript adMobPluginDemoScript;
  public GameObject mainToolBar;
  public GameObject dummyPositionForScoreAndTime;
  public GameObject goScoreAndTime;
  public GameObject buttonRegister;
  public GameObject facebookButton;
  public GameObject facebookObject;
  public GameObject thanksSmiley;
  public GameObject hearts;
  public GameObject buttonRateApplication;
  public GameObject labelNonRegisteredCounter;
  public GameObject nodeRootOfControlButtons;
  public UISprite layout;
  public UILabel rankScore;
  public UILabel playerScore;
  public UILabel worldwideScore;
  public UILabel rankTime;
  public UILabel playerTime;
  public UILabel worldwideTime;
  public UILabel recapText;
  public GameObject playerStatisticsEvaluator;
  private PlayerStatisticsEvaluator _statisticsEvaluator;
  private MainToolbarController _mainToolBar;
  private string workingLayoutName;
  private string workingTheme;
  private string workingPlayerId;
  /// <summary>
  /// Stays -1 until OnGameWonLost copies in the index of the last layout played.
  /// </summary>
  private int workingLayoutIndex = -1;
  private StatisticEntry.Difficulty workingDifficulty = StatisticEntry.Difficulty.DIFFICULTY_NORMAL;
  private WebServerStatsADD_A_GAME_STATISTICS webServerStatsAddEntry;
  private WebServerStatsTYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUT webServerStatsBestPerformances;
  /// <summary>
  /// Only the OSX player and Android set a URL; while it is null the rate button is never offered
  /// and OnRateApplication only logs.
  /// </summary>
  private string rateApplicationURL = null;
  public float timeForScoreAndTimeAnimation = 0.2f;
  private LayoutDataManager layoutDataManager;
  /// <summary>
  /// The four Facebook values hold the local score and time, with rank 9999, after a win. They are
  /// replaced by server values only on an OK_FROM_SERVER answer.
  /// </summary>
  private int _facebookScore;
  private int _facebookScoreRank;
  private int _facebookTime;
  private int _facebookTimeRank;


  public void Awake()
  {
    _statisticsEvaluator = playerStatisticsEvaluator.GetComponent<PlayerStatisticsEvaluator>();
    _mainToolBar = mainToolBar.GetComponent<MainToolbarController>();
    // The manager copies the six label references when it is built, so those labels must already
    // be assigned when Awake runs.
    layoutDataManager = new LayoutDataManager(this);
    if (layoutDataManager != null)
    {
      layoutDataManager.ResetFields();
    }
    if (Application.platform == RuntimePlatform.OSXPlayer) {
      rateApplicationURL = GlobalUtils.MAC_APP_STORE_URL;
    } else if (Application.platform == RuntimePlatform.Android) {
      rateApplicationURL = GlobalUtils.GOOGLE_PLAY_URL;
    }
  }


  /// <summary>
  /// The hearts texture is loaded from Resources at runtime rather than assigned in the scene.
  /// </summary>
  void Start() {
    Texture l_textureHearts = Resources.Load("common/textures/heart", typeof(Texture)) as Texture;
    hearts.GetComponent<UITexture>().mainTexture = l_textureHearts;
  }


  void Update() {
  }


  public void OnGameIsLost()
  {
    // A lost game posts nothing to the server, so the web-derived labels switch from the waiting
    // text to the no-data text at once.
    OnGameWonLost(false, MahjongManager.Instance.GetCurrentScore());
    layoutDataManager.SetWebValuesToUnpossibleToRead();
    string l_recapText = Localization.instance.Get("dialog.win.titleLost");
    recapText.text = l_recapText.Replace("{0}", ThemeManager.Instance.GetThemeLayoutName(workingLayoutIndex));

    // Stopping by name before restarting keeps a run left over from an earlier showing from
    // updating the labels alongside the new one.
    StopCoroutine("UpdateStaticPlayerData");
    StartCoroutine("UpdateStaticPlayerData");
  }


  public void OnGameIsWon()
  {
    int l_score = MahjongManager.Instance.GetCurrentScore();
    int l_time = (int)MahjongManager.Instance.GetCurrentTime();
    // The bonus is 3 per mille of the score for each time unit under 1000. For score 5000 and time
    // 400, the factor is 1800, the bonus is 5000*1800/1000 = 9000, and the total is 14000. A time
    // of 1000 or more gives no bonus.
    int l_scoreBonus = ((l_time < 1000) ? (3 * (1000 - l_time)) : 0);
    // The product can reach score*3000, so it is computed in long to avoid int overflow before
    // dividing.
    l_scoreBonus = (int)((long)l_score * l_scoreBonus / 1000);
    int l_scoreTotal = l_score + l_scoreBonus;

    _facebookScore = l_score;
    _facebookScoreRank = 9999;
    _facebookTime = l_time;
    _facebookTimeRank = 9999;

    OnGameWonLost(true, l_scoreTotal);

    // This must follow OnGameWonLost, which re-enables the register button and hearts. The rate
    // button replaces them only if a URL exists, the user has not rated yet, and the random draw
    // returns 0.
    if (rateApplicationURL != null)
    {
      if (!UserPreferences.HasRateGame())
      {
        if (GlobalUtils.GetRandom(0, 2) == 0)
        {
          buttonRegister.SetActive(false);
          buttonRateApplication.SetActive(true);
          hearts.SetActive(false);
        }
      }
    }
    string l_recapText = Localization.instance.Get("dialog.win.titleWin");
    // The localized title uses {0} for the layout name, {1} for the base score, {2} for the bonus
    // and {3} for the total.
    recapText.text = l_recapText.Replace("{0}", ThemeManager.Instance.GetThemeLayoutName(workingLayoutIndex))
                                .Replace("{1}", GlobalUtils.ConvertScore(l_score))
                                .Replace("{2}", GlobalUtils.ConvertScore(l_scoreBonus))
                                .Replace("{3}", GlobalUtils.ConvertScore(l_scoreTotal));

    // This message is replaced by the callbacks below once the server answers.
    _mainToolBar.ShowBottomInformation(gameObject, "bottomLine.gettingScoreInformationsFromServer", 6f, false);

    // In hack mode, the win is recorded neither on disk nor on the server.
    if (!UserPreferences.IsHackMode())
    {
      StatisticsManager l_statisticsManager = StatisticsManager.Instance;
      StatisticEntry l_newStat = new StatisticEntry();
      l_newStat.SetMode(StatisticEntry.Mode.MODE_SINGLE_PLAYER);
      l_newStat.SetDifficulty(workingDifficulty);
      l_newStat.SetThemeName(workingTheme);
      l_newStat.SetLayoutName(workingLayoutName);
      l_newStat.SetLayoutDescriptionCRC(UserPreferences.GetLastLayoutPlayedCRC());
      l_newStat.SetDate(GlobalUtils.GetTodayAsYYYYMMDD());
      l_newStat.SetState(StatisticEntry.State.STATE_WON);
      l_newStat.SetTime((int)MahjongManager.Instance.GetCurrentTime());
      l_newStat.SetScore(l_scoreTotal);
      l_newStat.SetRandom(MahjongManager.Instance.mahjongGrid.getSeed());
      l_statisticsManager.AddPlayerStatisticEntry(workingPlayerId, l_newStat);
      l_statisticsManager.WritePlayerStatistics(workingPlayerId, OnPlayerStatisticsWrittenOnDisk);
      // The caches are cleared after the new entry is added, before UpdateStaticPlayerData below
      // reads best score and time from the evaluator.
      _statisticsEvaluator.ClearCaches();

      // Kept in a field because the failure path of the callback reads its entry to save it for
      // later sending.
      webServerStatsAddEntry = new WebServerStatsADD_A_GAME_STATISTICS(l_newStat, workingPlayerId, OnPlayerStatisticsPostedToWebsite);
      webServerStatsAddEntry.DoUpdate();
    }

    StopCoroutine("UpdateStaticPlayerData");
    StartCoroutine("UpdateStaticPlayerData");

    // Started without a name, so DoCloseDialog does not stop it.
    StartCoroutine(ForceShowingRegistrationIfNecessary());
  }

  IEnumerator ForceShowingRegistrationIfNecessary()
  {
    // Waits one frame before checking the evaluator.
    yield return 0;

    // The registration dialog is forced only for an unregistered player whose evaluator is ready,
    // whose total playing time exceeds 7200, and who wins a 0..30 random draw.
    if (!UserPreferences.IsRegistered() 
        && _statisticsEvaluator != null 
        && _statisticsEvaluator.IsReady() 
        && _statisticsEvaluator.GetTotalPlayingTime() > 7200
        && GlobalUtils.GetRandom(0,30) == 0)
    {
      OnButtonDonate();
    }
  }


  private void OnPlayerStatisticsWrittenOnDisk(bool p_isOk)
  {
    if (p_isOk)
    {
      Debug.Log("Player statistics written on disk");
    }
    else
    {
      Debug.LogError("Failed to write player statistics on disk");
    }
  }


  /// <summary>
  /// For unregistered players, the control buttons are hidden behind a countdown. The register
  /// button gives way to the smiley once registered. The Facebook button stays hidden until the
  /// server returns ranks.
  /// </summary>
  private void OnGameWonLost(bool p_isWin, int p_score) {
    labelNonRegisteredCounter.SetActive(false);
    nodeRootOfControlButtons.SetActive(true);
    if (!UserPreferences.IsRegistered()) {
      labelNonRegisteredCounter.SetActive(true);
      nodeRootOfControlButtons.SetActive(false);
      StartCoroutine(DelayBeforeShowButtons());
    }
    buttonRateApplication.SetActive(false);
    hearts.SetActive(true);
    buttonRegister.SetActive(true);
    if (UserPreferences.IsRegistered()) {
      buttonRegister.SetActive(false);
      thanksSmiley.SetActive(true);
    }
    facebookButton.SetActive(false);
    workingLayoutIndex = UserPreferences.GetLastLayoutPlayedIndex();
    workingLayoutName = UserPreferences.GetLastLayoutPlayedName();
    workingTheme = UserPreferences.GetCurrentTheme();
    workingPlayerId = UserPreferences.GetCurrentPlayerID();
    workingDifficulty = UserPreferences.GetCurrentDifficulty();
    // Every stat label goes back to the waiting text until local or server data arrives.
    layoutDataManager.ResetFields();
    layout.spriteName = GlobalUtils.GetLayoutAtlasIdentifier(workingLayoutIndex);
  }

  private IEnumerator DelayBeforeShowButtons() {
    UILabel l_label = labelNonRegisteredCounter.GetComponent<UILabel>();
    // Counts 5 down to 1, one second each, so the buttons reappear about five seconds after the
    // dialog opens.
    for (int l_counter = 5; l_counter > 0; l_counter--) {
      l_label.text = l_counter.ToString();
      yield return new WaitForSeconds(1f);      
    }
    labelNonRegisteredCounter.SetActive(false);
    nodeRootOfControlButtons.SetActive(true);
  }


  private void OnPlayerStatisticsPostedToWebsite(WebServerStatsUsingPlayer.State p_state) {
    if (WebServerStatsUsingPlayer.State.OK_FROM_SERVER == p_state) {
      // Best scores and ranks are requested only after the new entry reached the server, so they
      // include this game.
      webServerStatsBestPerformances = new WebServerStatsTYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUT(workingDifficulty, workingTheme, workingLayoutName, workingPlayerId, OnBestPerformancesForLayoutReady);
      webServerStatsBestPerformances.DoUpdate();
    }
    else {
      _mainToolBar.HideBottomInformation(gameObject);
      _mainToolBar.ShowBottomInformation(gameObject, "bottomLine.noConnectionForStatsThatWillBeSentLatterOn", 6f, false);
      Debug.Log("Statistic data being saved for further sending");

      // Queues an async append of one line (player id, separator, entry text) to the
      // pending-statistics file. The flag below tells WebServerStatsUPLOAD_UNPOSTED_STATISTICS
      // that there is data waiting.
      MessageDispatcher.Instance.postMessage(MessageAsyncAction.Create(new AsyncTaskAppendLinesToFile(
        new string[]
        {
          workingPlayerId + GlobalUtils.INNER_STRING_SEPARATOR + webServerStatsAddEntry.entry.ToString() + "\n"
        },
        GlobalUtils.GetStatisticsToSendLatterOnPath(),
        null
      )));

      layoutDataManager.SetWebValuesToUnpossibleToRead();
      WebServerStatsUPLOAD_UNPOSTED_STATISTICS.hasUnpostedData = true;
    }
  }


  private IEnumerator UpdateStaticPlayerData()
  {
    int l_counter = 0;
    // Polls every 0.015 seconds and gives up after a little over 1000 waits, leaving the player
    // labels on the waiting text.
    while (_statisticsEvaluator == null || !_statisticsEvaluator.IsReady())
    {
      yield return new WaitForSeconds(0.015f);
      if (l_counter++ > 1000)
      {
        yield break;
      }
    }

    // The name comes from the theme manager by index, not from workingLayoutName.
    string l_layoutName = ThemeManager.Instance.GetThemeLayoutName(workingLayoutIndex);

    int l_score = _statisticsEvaluator.GetLayoutBestScore(workingTheme, l_layoutName, StatisticEntry.Mode.MODE_SINGLE_PLAYER, StatisticEntry.State.STATE_WON, workingDifficulty);
    int l_time = _statisticsEvaluator.GetLayoutBestTime(workingTheme, l_layoutName, StatisticEntry.Mode.MODE_SINGLE_PLAYER, StatisticEntry.State.STATE_WON, workingDifficulty);

    // Negative best values, meaning no won game on this layout, are shown as no-data.
    layoutDataManager.UpdatePlayerScoreAndTime(l_score, l_time);
  }

  /// <summary>
  /// Each answer clears the pending bottom message first. A cached answer updates the labels but
  /// leaves the Facebook button hidden. NOK_PLAYER_NOT_CREATED only logs.
  /// </summary>
  private void OnBestPerformancesForLayoutReady(WebServerStatsUsingPlayer.State p_state) {
    _mainToolBar.HideBottomInformation(gameObject);
    if (WebServerStatsUsingPlayer.State.NOK == p_state) {
      _mainToolBar.ShowBottomInformation(gameObject, "bottomLine.applicationFailedToConnectToServer", 4f, false);
    }
    else if (WebServerStatsUsingPlayer.State.NOK_PLAYER_NOT_CREATED == p_state) {
      Debug.LogError("DialogWin NOK_PLAYER_NOT_CREATED should never be...");
    }
    else if (WebServerStatsUsingPlayer.State.OK_FROM_SERVER == p_state) {
      _mainToolBar.ShowBottomInformation(gameObject, "bottomLine.scoreInformationsHaveBeenReceivedFromServer", 4f, false);
      layoutDataManager.UpdateServerRelatedFields(webServerStatsBestPerformances.readTask.playerScore
        , webServerStatsBestPerformances.readTask.bestScore, webServerStatsBestPerformances.readTask.rankScore
        , webServerStatsBestPerformances.readTask.playerTime, webServerStatsBestPerformances.readTask.bestTime, webServerStatsBestPerformances.readTask.rankTime);
      _facebookScore = webServerStatsBestPerformances.readTask.playerScore;
      _facebookScoreRank = webServerStatsBestPerformances.readTask.rankScore;
      _facebookTime = webServerStatsBestPerformances.readTask.playerTime;
      _facebookTimeRank = webServerStatsBestPerformances.readTask.rankTime;
      facebookButton.SetActive(true);
    }
    else if (WebServerStatsUsingPlayer.State.OK_FROM_CACHE == p_state) {
      _mainToolBar.ShowBottomInformation(gameObject, "bottomLine.scoreInformationsHaveBeenReceivedFromCache", 4f, false);
      layoutDataManager.UpdateServerRelatedFields(webServerStatsBestPerformances.readTask.playerScore
        , webServerStatsBestPerformances.readTask.bestScore, webServerStatsBestPerformances.readTask.rankScore
        , webServerStatsBestPerformances.readTask.playerTime, webServerStatsBestPerformances.readTask.bestTime, webServerStatsBestPerformances.readTask.rankTime);
    }
  }


  public void OnButtonPlaySame()
  {
    DoCloseDialog();
    // A fresh random seed gives a new deal on the same layout.
    MessageDispatcher.Instance.postMessage(MessageCreateNewGameFromCurrentLayout.Create(new System.Random().Next()));
  }


  public void OnButtonSelectLayout()
  {
    DoCloseDialog();
    _mainToolBar.OpenChangeLayoutDialog();
  }


  public void OnButtonChangeTheme()
  {
    DoCloseDialog();
    _mainToolBar.OpenChangeThemeDialog();
  }
    
    
  /// <summary>
  /// Posts the layout and the four stored values; the ranks are 9999 unless the server answered.
  /// </summary>
  public void OnButtonFacebook() {
    facebookObject.GetComponent<FacebookIntegration>().Feed(workingTheme, workingLayoutName, _facebookScore, _facebookScoreRank, _facebookTime, _facebookTimeRank);
    _mainToolBar.ShowFacebook();
  }
  
    
  public void OnButtonDonate()
  {
    _mainToolBar.OpenRegisterDialog();
    // Started by name so DoCloseDialog can stop it.
    StartCoroutine("TestRegistration");
  }


  /// <summary>
  /// Checks once per second and ends only once the player is registered, then swaps the register
  /// button for the smiley.
  /// </summary>
  IEnumerator TestRegistration() {
    do {
      yield return new WaitForSeconds(1f);
    }
    while (!UserPreferences.IsRegistered());
    buttonRegister.SetActive(false);
    thanksSmiley.SetActive(true);
  }


  public void OnRateApplication()
  {
    if (rateApplicationURL != null)
    {
      Application.OpenURL(rateApplicationURL);
      // Recorded so OnGameIsWon no longer offers the rate button.
      UserPreferences.SetHasRateGame(true);
    }
    else
    {
      Debug.Log("No rate application URL set up");
    }
  }


  /// <summary>
  /// Loads the first layout of the theme that has no won game at this difficulty, meaning its best
  /// score is negative. If there is no such layout, or no evaluator, the same layout is replayed
  /// with a new seed.
  /// </summary>
  public void OnButtonPlayNextAuto()
  {
    bool l_findOneToPlay = false;
    if (_statisticsEvaluator != null)
    {
      ThemeManager l_themeManager = ThemeManager.Instance;
      for (int l_layoutIndex = 0; l_layoutIndex < GlobalUtils.LAYOUT_COUNT_PER_THEME; l_layoutIndex++)
      {
        string l_layoutName = l_themeManager.GetThemeLayoutName(l_layoutIndex);
        int l_score = _statisticsEvaluator.GetLayoutBestScore(workingTheme, l_layoutName, StatisticEntry.Mode.MODE_SINGLE_PLAYER, StatisticEntry.State.STATE_WON, workingDifficulty);
        if (l_score < 0)
        {
          l_findOneToPlay = true;
          DoCloseDialog();
          string l_layoutDesc = l_themeManager.GetThemeLayoutDescription(l_layoutIndex);
          MessageDispatcher.Instance.postMessage(MessageLoadNewGameLayout.Create(l_layoutIndex, l_layoutName, l_layoutDesc));
          break;
        }
      }
    }
    if (!l_findOneToPlay)
    {
      OnButtonPlaySame();
    }
  }



  /// <summary>
  /// Every button that leaves the dialog goes through here, so the registration poll does not
  /// outlive the dialog.
  /// </summary>
  public void DoCloseDialog() {
    StopCoroutine("TestRegistration");
    _mainToolBar.CloseTopDialog(true);
  }


  /// <summary>
  /// Owns the text of the parent's six stat labels. A negative value anywhere means no data and is
  /// shown with the no-data text.
  /// </summary>
  private class LayoutDataManager
  {
    public UILabel rankScore;
    public UILabel playerScore;
    public UILabel worldwideScore;
    public UILabel rankTime;
    public UILabel playerTime;
    public UILabel worldwideTime;

    public LayoutDataManager(DialogWin p_parent) {
      rankScore = p_parent.rankScore;
      playerScore = p_parent.playerScore;
      worldwideScore = p_parent.worldwideScore;
      rankTime = p_parent.rankTime;
      playerTime = p_parent.playerTime;
      worldwideTime = p_parent.worldwideTime;
    }
    
    public void ResetFields() {
      rankScore.text = GlobalUtils.STRING_WAITING_FOR_DATA_AVAILABLE;
      rankTime.text = GlobalUtils.STRING_WAITING_FOR_DATA_AVAILABLE;
      playerScore.text = GlobalUtils.STRING_WAITING_FOR_DATA_AVAILABLE;
      playerTime.text = GlobalUtils.STRING_WAITING_FOR_DATA_AVAILABLE;
      worldwideScore.text = GlobalUtils.STRING_WAITING_FOR_DATA_AVAILABLE;
      worldwideTime.text = GlobalUtils.STRING_WAITING_FOR_DATA_AVAILABLE;
    }
    
    /// <summary>
    /// The player score and time come from local statistics, so they are left untouched here.
    /// </summary>
    public void SetWebValuesToUnpossibleToRead() {
      rankScore.text = GlobalUtils.STRING_NO_DATA_AVAILABLE;
      rankTime.text = GlobalUtils.STRING_NO_DATA_AVAILABLE;
      worldwideScore.text = GlobalUtils.STRING_NO_DATA_AVAILABLE;
      worldwideTime.text = GlobalUtils.STRING_NO_DATA_AVAILABLE;
    }
    
    public void UpdatePlayerScoreAndTime(int p_score, int p_time) {
      playerScore.text = (p_score >= 0) ? GlobalUtils.ConvertScore(p_score) : GlobalUtils.STRING_NO_DATA_AVAILABLE;
      playerTime.text = (p_time >= 0) ? GlobalUtils.ConvertToMinutesSeconds((float)p_time, null) : GlobalUtils.STRING_NO_DATA_AVAILABLE;
    }
    /// <summary>
    /// Player values overwrite the local ones only when non-negative, while ranks and worldwide
    /// bests fall back to no-data. Ranks are formatted with ConvertScore, and times with
    /// ConvertToMinutesSeconds.
    /// </summary>
    public void UpdateServerRelatedFields(int p_playerScore, int p_bestScore, int p_rankScore, int p_playerTime, int p_bestTime, int p_rankTime) {
      if (p_playerScore >= 0)
      {
        playerScore.text = GlobalUtils.ConvertScore(p_playerScore);
      }
      if (p_playerTime >= 0)
      {
        playerTime.text = GlobalUtils.ConvertToMinutesSeconds((float)p_playerTime, null);
      }
      rankScore.text = (p_rankScore >= 0) ? GlobalUtils.ConvertScore(p_rankScore) : GlobalUtils.STRING_NO_DATA_AVAILABLE;
      rankTime.text = (p_rankTime >= 0) ? GlobalUtils.ConvertScore(p_rankTime) : GlobalUtils.STRING_NO_DATA_AVAILABLE;
      worldwideScore.text = (p_bestScore >= 0) ? GlobalUtils.ConvertScore(p_bestScore) : GlobalUtils.STRING_NO_DATA_AVAILABLE;
      worldwideTime.text = (p_bestTime >= 0) ? GlobalUtils.ConvertToMinutesSeconds((float)p_bestTime, null) : GlobalUtils.STRING_NO_DATA_AVAILABLE;
    }
  }
}
