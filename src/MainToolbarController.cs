/*
 * Drives the game's toolbar and its modal panels. Awake hides every panel and subscribes to
 * dispatcher messages for shuffle, win, loss and offline score upload. Dialogs open through a
 * stack of panel pairs, so closing the top one fades the one beneath back in. Most toolbar buttons
 * go through OnMenuBarButtonPressed, which turns particles off and restarts a coroutine that
 * retracts the bar after FADE_OUT_DURATION. Each FixedUpdate trims a list of timed bottom-line
 * messages and shows the newest one. Escape opens the quit dialog only while the dialog stack is
 * empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainToolbarController : MonoBehaviour, IMessageObserver {
	#region Public properties.
	// For inspector.
	public Camera gameCamera;
	
	public GameObject winPanel;
	public GameObject tutorialPanel;
	public GameObject messageBoxPanel;
	public GameObject soundPanel;
	public GameObject quitGamePanel;
	public GameObject selectPlayerPanel;
	public GameObject changeLayoutPanel;
	public GameObject changeThemePanel;
	public GameObject changeThemePanelCombos;
	public GameObject creditsPanel;
	public GameObject pausePanel;
	public GameObject scorePanel;
	public GameObject themeLoadingPanel;
	public GameObject registerPanel;
	public GameObject viewPanel;
	
	public GameObject bottomInformationLine;

	public GameObject barOffsetNode;
	public GameObject faderCollider;
	public GameObject facebookObject;
	public GameObject unibillObject;
	
	public float tweenSpeed = 0.2f;
		
	private MessageBoxController messageBox;
	#endregion

	/// <summary>
	/// Each value picks one MessageBoxController Show method, and so which buttons the box shows.
	/// </summary>
	public enum MessageBoxType {
		TYPE_INFO = 0,
		TYPE_ALERT = 1,
		TYPE_QUESTION = 2,
		TYPE_IN_PROGRESS = 3,
	}

	#region Messages handling.
	/// <summary>
	/// Dispatch compares the exact runtime type, so a subclass of one of these messages would not
	/// match any branch.
	/// </summary>
	void IMessageObserver.OnMessage(IMessage p_msg) {
		Type type = p_msg.GetType();
		if(type == typeof(MessageMahjongGameIsBeingShuffled)) {
			ShowBottomInformation(null, "game.shuffle.text", 5f);
		} else if(type == typeof(MessageMahjongGameIsWon)) {
			OpenTopDialog(winPanel);
			winPanel.GetComponent<DialogWin>().OnGameIsWon();
		} else if(type == typeof(MessageMahjongGameIsLost)) {
			OpenTopDialog(winPanel);
			winPanel.GetComponent<DialogWin>().OnGameIsLost();
		} else if(type == typeof(MessageSendingOfflineScoreToServer)) {
			MessageSendingOfflineScoreToServer msg = (MessageSendingOfflineScoreToServer)p_msg;
			int total = msg.total;
			int current = msg.current;
			// The template's {0} gets the current count and {1} the total, so current 2 of total 5
			// fills them with "2" and "5"; the text is passed as already localized.
			string bottomInformation = Localization.instance.Get("bottomLine.sendingOffLineStatistics").Replace("{0}", current.ToString()).Replace("{1}", total.ToString());
			ShowBottomInformation(gameObject, bottomInformation, 3f, true);
		}
	}
	#endregion

	#region Unity message handling.
	private UIPanel   _uipanel;
	private UISlider  _cacheProgressSlider;
	private UILabel   _cacheProgressLabel;
	
	public void Awake() {
		_uipanel = GetComponent<UIPanel>();
		
		// Both are the first matching components under the loading panel and are used by
		// SetThemeLoadingProgressionPercentage.
		_cacheProgressSlider = themeLoadingPanel.GetComponentInChildren<UISlider>(); 
		_cacheProgressLabel  = themeLoadingPanel.GetComponentInChildren<UILabel>(); 

		// Each panel is deactivated with its UIPanel alpha set to 0, so its first opening fades in
		// from 0 to 1; every non-null panel here needs a UIPanel component.
		initPanel(winPanel);
		initPanel(tutorialPanel);
		initPanel(messageBoxPanel);
		initPanel(soundPanel);
		initPanel(quitGamePanel);
		initPanel(selectPlayerPanel);
		initPanel(changeLayoutPanel);
		initPanel(changeThemePanel, changeThemePanelCombos );
		initPanel(creditsPanel);
		initPanel(scorePanel);
		initPanel(registerPanel);
		initPanel(viewPanel);
		initPanel(bottomInformationLine);
		initPanel(themeLoadingPanel);
		initPanel(pausePanel);
		
		// If the panel has no MessageBoxController, ShowMessageBox does nothing.
		messageBox = messageBoxPanel.GetComponent<MessageBoxController>();
		
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongGameIsBeingShuffled));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongGameIsWon));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongGameIsLost));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageSendingOfflineScoreToServer));
	}

	public void FixedUpdate() {
		UpdateBottomInformations();

		// Ugly but can be fast... And we have only key up to exit.
		if(GetClosingStackSize() == 0 && Input.GetKey(KeyCode.Escape))  {
			TweenAlpha ta = quitGamePanel.GetComponent<TweenAlpha>();
			if(ta == null || ta.alpha <= 0f) {
				OpenQuitGameDialog();
			}
		}
	}
	#endregion
	
	#region Toolbar display management.
	/// <summary>
	/// Brings the bar to full alpha and its resting position, then restarts the retract timer
	/// through OnMenuBarButtonPressed.
	/// </summary>
	public void OnStartFadeOut() {
		TweenAlpha.Begin(_uipanel.gameObject, 0.3f, 1.0f);		// alpha from 0.4 to 1
		TweenPosition.Begin(barOffsetNode, 0.3f, new Vector3(0,   0, 0));
		OnMenuBarButtonPressed();
	}

	public void OnMouseOverToolbar() {
		OnStartFadeOut();
	}
	
		
	#endregion
	
	#region Toolbar fade animation.
	/// <summary>
	/// Keeps faderCollider off while the bar is shown, waits FADE_OUT_DURATION, then fades the
	/// panel to 0.4 alpha, moves the bar to y = 64 and turns the collider back on.
	/// </summary>
	IEnumerator CreateFadeOutIn() {
		faderCollider.SetActive(false);
		
		yield return new WaitForSeconds(FADE_OUT_DURATION);

		TweenAlpha.Begin(_uipanel.gameObject, 0.3f, 0.4f);
		TweenPosition.Begin(barOffsetNode, 0.3f, new Vector3(0, 64, 0));
		
		faderCollider.SetActive(true);
	}

	private void OnMenuBarButtonPressed() {
		MessageDispatcher.Instance.postMessage(MessageMahjongGameShowParticles.Create(false));
		
		// The coroutine is started by name so this string StopCoroutine can cancel it; each button
		// press therefore resets the wait instead of stacking timers.
		StopCoroutine("CreateFadeOutIn");
		StartCoroutine("CreateFadeOutIn");
	}

	public void OnButtonStartNewGame() {
		OnMenuBarButtonPressed();
		
		// DoStartNewGame receives the box's answer and starts a game only on true.
		ShowMessageBox(MessageBoxType.TYPE_QUESTION, "maintoolbar.question.doyouwanttorestart", DoStartNewGame);
	}

	void DoStartNewGame(bool p_result) {
		if(p_result) {
			MessageDispatcher.Instance.postMessage(MessageMahjongGameShowParticles.Create(false));
			StartCoroutine(delayedStartNewGame(true));
		}
	}
	
	/// <summary>
	/// When a grid exists and fewer than 4 tiles remain, it waits 0.5 s before posting. A new
	/// random seed is used when p_isNewSeed is true or there is no grid; otherwise the grid's seed
	/// is reused, which is how replay repeats the same deal.
	/// </summary>
	private IEnumerator delayedStartNewGame(bool p_isNewSeed) {
		MahjongManager GM = MahjongManager.Instance;
		if(GM.mahjongGrid != null && GM.mahjongGrid.commandGetCountOfRestingTiles() < 4) {
			yield return new WaitForSeconds(.5f);
		} 
		
		int seed = p_isNewSeed || GM.mahjongGrid == null ? new System.Random().Next() : GM.mahjongGrid.getSeed();
		
		MessageDispatcher.Instance.postMessage(MessageCreateNewGameFromCurrentLayout.Create(seed));
	}

	public void OnButtonUndo() {
		OnMenuBarButtonPressed();
		MessageDispatcher.Instance.postMessage(MessageMahjongAskForUndo.Create());
	}

	public void OnButtonPause() {
		OnMenuBarButtonPressed();
		MessageDispatcher.Instance.postMessage(MessageMahjongGamePause.Create(true));
		OpenTopDialog(pausePanel);
	}
	/// <summary>
	/// Closes whatever is on top of the stack, which is the pause panel only if nothing was opened
	/// above it.
	/// </summary>
	public void OnDisablePause() {
		MessageDispatcher.Instance.postMessage(MessageMahjongGamePause.Create(false));
		CloseTopDialog(true);
	}

	public void OnButton2D3D() {
		OnMenuBarButtonPressed();
		OpenTopDialog(viewPanel);
	}

	public void OnButtonAdvice() {
		OnMenuBarButtonPressed();
		MahjongManager GM = MahjongManager.Instance;
		// Only a positive count returned by the grid leads to reading the last advice tile pair
		// and posting it.
		if(GM.mahjongGrid != null && GM.mahjongGrid.commandAddNewAdvices(true) > 0) {
			int tile1ID = GM.mahjongGrid.resultLastAdviceTile1;
			int tile2ID = GM.mahjongGrid.resultLastAdviceTile2;
			MessageDispatcher.Instance.postMessage(MessageShowSpecifiedGameAdvice.Create(tile1ID, tile2ID));
		}
	}
	public void OnButtonReplay() {
		OnMenuBarButtonPressed();
		ShowMessageBox(MessageBoxType.TYPE_QUESTION, "maintoolbar.question.doyouwanttoreplay", DoReplay);
	}
	
	void DoReplay(bool p_result) {
		if(p_result) {
			MessageDispatcher.Instance.postMessage(MessageMahjongGameShowParticles.Create(false));
			// Sent the same as previous game : let's retry!
			StartCoroutine(delayedStartNewGame(false));
		}
	}

	
	public void OpenSoundDialog() {
		OnMenuBarButtonPressed();
		OpenTopDialog(soundPanel);
	}

	public void OnButtonShowStats() {
		OnMenuBarButtonPressed();
		OpenTopDialog(scorePanel);
	}
	
	public void OpenTutorialDialog() {
		OnMenuBarButtonPressed();
		OpenTopDialog(tutorialPanel);
		// DontRequireReceiver means a tutorial panel without an OnDialogOpening handler raises no
		// error.
		tutorialPanel.SendMessage("OnDialogOpening", this, SendMessageOptions.DontRequireReceiver);
	}
	
	public void OpenQuitGameDialog() {
		OnMenuBarButtonPressed();
		OpenTopDialog(quitGamePanel);
	}
	
	public void ShowWebsite() {
		Application.OpenURL(GlobalUtils.WEBSITE_ADDRESS_FOR_INFORMATIONS);
	}
	
	public void ShowFacebook() {
		Application.OpenURL("https://www.facebook.com/examplemahjonggame");
	}
	
	public void ShowTwitter() {
		Application.OpenURL("https://twitter.com/intent/tweet?hashtags=examplemahjonggame&original_referer=http%3A%2F%2Fgame-studio.example%2Ffr%2Fjeu-de-mahjong%2Fparticiper.html&text=http%3A%2F%2Fwww.game-studio.example");
	}
	
	/// <summary>
	/// These open their dialog without calling OnMenuBarButtonPressed, so they do not touch
	/// particles or the retract timer.
	/// </summary>
	public void OpenChangeLayoutDialog() {
		OpenTopDialog(changeLayoutPanel);
	}

	public void OpenChangeThemeDialog() {
		OpenTopDialog(changeThemePanel);
	}

	public void ShowCreditsDialog() {
		OpenTopDialog(creditsPanel);
	}
	
	public void OpenChangePlayerDialog() {
		OpenTopDialog(selectPlayerPanel);
	}
	
	public void OpenRegisterDialog() {
		OpenTopDialog(registerPanel);
	}
	
	/// <summary>
	/// Every layout variant opens the same layout dialog.
	/// </summary>
	public void OpenChangeLayoutAsianDialog() {
		OpenChangeLayoutDialog();
	}
	public void OpenChangeLayoutHalloweenDialog() {
		OpenChangeLayoutDialog();
	}
	public void OpenChangeLayoutEasterDialog() {
		OpenChangeLayoutDialog();
	}
	public void OpenChangeLayoutNeutralDialog() {
		OpenChangeLayoutDialog();
	}

	public void OpenChangeLayoutWonderlandDialog() {
		OpenChangeLayoutDialog();
	}
	public void OpenChangeLayoutChristmasDialog() {
		OpenChangeLayoutDialog();
	}
	#endregion
	
	#region Dialog openned/closed handling.
	private void initPanel(GameObject p_go, GameObject p_goBis = null) {
		if(p_go != null) {
			p_go.SetActive(false);
			p_go.GetComponent<UIPanel>().alpha = 0;
		}
		if(p_goBis != null) {
			p_goBis.SetActive(false);
			p_goBis.GetComponent<UIPanel>().alpha = 0;
		}
	}
	
	/// <summary>
	/// Called by name when a fade-out tweener finishes. The argument is cast to MonoBehaviour and
	/// its GameObject is deactivated.
	/// </summary>
	private void DisableTweenedPanel(UnityEngine.Object p_go) {
		if(p_go != null) {
			((p_go as MonoBehaviour).gameObject).SetActive(false);
		}
	}
	
	/// <summary>
	/// Seconds the bar stays shown before CreateFadeOutIn retracts it.
	/// </summary>
	public float         FADE_OUT_DURATION     = 1f;

	/// <summary>
	/// Fades each non-null member of the pair over tweenSpeed seconds. A target at or below 0.01
	/// also registers DisableTweenedPanel, so a faded-out panel is deactivated once the tween ends.
	/// </summary>
	private void PanelTweenAlpha(Pair<GameObject, GameObject> p_gos, float p_toAlpha) {
		if(p_gos.First != null) {
			UITweener twa = TweenAlpha.Begin(p_gos.First, this.tweenSpeed, p_toAlpha);
			if(p_toAlpha <= 0.01f) {
				twa.eventReceiver  = this.gameObject;
				twa.callWhenFinished = "DisableTweenedPanel";
			}
		}
		if(p_gos.Second != null) {
			UITweener twa = TweenAlpha.Begin(p_gos.Second, this.tweenSpeed, p_toAlpha);
			if(p_toAlpha <= 0.01f) {
				twa.eventReceiver  = this.gameObject;
				twa.callWhenFinished = "DisableTweenedPanel";
			}
		}
	}

	/// <summary>
	/// Open dialogs, with the visible one on top; each entry holds a panel and an optional
	/// companion panel.
	/// </summary>
	private Stack<Pair<GameObject, GameObject>> closingStack = new Stack<Pair<GameObject, GameObject>>();
	
	/// <summary>
	/// With true, the top entry is popped and faded out, then OpenTopDialog(null) reactivates and
	/// fades in the new top, so nested dialogs uncover the previous one. With false, it is only
	/// faded and stays on the stack. On an empty stack nothing happens.
	/// </summary>
	public void CloseTopDialog(bool p_isRemoveFromStack = true) {
		if(closingStack.Count > 0) {
			var cur = p_isRemoveFromStack ? closingStack.Pop() : closingStack.Peek();
			
			PanelTweenAlpha(cur, 0f);
				
			if(p_isRemoveFromStack) {
				OpenTopDialog(null);
			}
		}
	}
	
	/// <summary>
	/// Each pass pops one entry and briefly fades in the next before that one is popped on the
	/// following pass.
	/// </summary>
	public void CloseAllDialogs() {
		while(closingStack.Count > 0) {
			CloseTopDialog(true);
		}
	}

	/// <summary>
	/// Pushes the panel, pairing changeThemePanel with changeThemePanelCombos, then activates and
	/// fades in the top entry. A null argument only re-shows the current top, and opening the same
	/// panel twice pushes two entries.
	/// </summary>
	private void OpenTopDialog(GameObject p_go = null) {
		if(p_go != null) {
			Pair<GameObject, GameObject> popup = null;
			if(p_go == changeThemePanel) {
				popup = new Pair<GameObject, GameObject>(p_go, changeThemePanelCombos);
			} else {
				popup = new Pair<GameObject, GameObject>(p_go, null);
			}
			closingStack.Push(popup);
		}
		
		if(closingStack.Count > 0) {
			Pair<GameObject, GameObject> cur = closingStack.Peek();
			if(cur.First != null) {
				cur.First.SetActive(true);
			}
			if(cur.Second != null ) {
				cur.Second.SetActive(true);
			}
			
			PanelTweenAlpha(cur, 1f);
		}
	}

	public int GetClosingStackSize() {
		return closingStack.Count;
	}

	/// <summary>
	/// The loading panel is never pushed on the stack, so it does not block Escape and
	/// CloseAllDialogs leaves it alone.
	/// </summary>
	public void ShowThemeLoadingPanel() {
		themeLoadingPanel.SetActive(true);
		SetThemeLoadingProgressionPercentage(0f);
		PanelTweenAlpha(new Pair<GameObject, GameObject>(themeLoadingPanel, null), 1f);
	}

	public void HideThemeLoadingPanel() {
		PanelTweenAlpha(new Pair<GameObject, GameObject>(themeLoadingPanel, null), 0f);
	}
	
	public void SetThemeLoadingProgressionPercentage(float p_ratio) {
		_cacheProgressSlider.sliderValue = p_ratio;
		// The ratio is truncated to a percentage: 0.456 gives 45. A ratio of 0 or less shows the
		// in-progress title text instead.
		_cacheProgressLabel.text         = (p_ratio > 0.0f) ? Localization.instance.Get("loadingpercent").Replace("{0}", ((int)(p_ratio*100)).ToString()) : Localization.instance.Get("dialog.title.inprogress");
	}
	
	public void SetThemeLoadingProgressionPercentageForFile(float p_ratio) {
		SetThemeLoadingProgressionPercentage(p_ratio);
	}
	
	/// <summary>
	/// All four types reuse messageBoxPanel; the callback is stored by MessageBoxController and
	/// fired by its buttons.
	/// </summary>
	public void ShowMessageBox(MainToolbarController.MessageBoxType p_type, string p_text, Action<bool> p_callback) {
		if(messageBox != null) {
			switch(p_type) {
			case MessageBoxType.TYPE_INFO:
				messageBox.ShowInfoDialog(p_text, p_callback);
				OpenTopDialog(messageBoxPanel);
				break;
			case MessageBoxType.TYPE_ALERT:
				messageBox.ShowAlertDialog(p_text, p_callback);
				OpenTopDialog(messageBoxPanel);
				break;
			case MessageBoxType.TYPE_QUESTION:
				messageBox.ShowQuestionDialog(p_text, p_callback);
				OpenTopDialog(messageBoxPanel);
				break;
			case MessageBoxType.TYPE_IN_PROGRESS:
				messageBox.ShowInProgressDialog(p_text, p_callback);
				OpenTopDialog(messageBoxPanel);
				break;
			default:
				break;
			}
		}
	}

	public void HideMessageBox() {
		// Closes only when the message box is the top dialog, so a dialog opened above it is not
		// closed by mistake.
		if(messageBox != null && closingStack.Count > 0 && closingStack.Peek().First == messageBoxPanel ) {
			CloseTopDialog(true);
		}
	}

	#endregion
	
	#region Bottom infomation.
	/// <summary>
	/// One timed bottom-line message; Kill sets its endTime to 0 so it counts as expired.
	/// </summary>
	class BottomLineInfo {
		public GameObject source;
		public string	  str;
		public float	  startTime;
		public float	  endTime;
		public bool		  isAlreadyLocalized;
		
		public BottomLineInfo(GameObject p_source, string p_string, float p_startTime, float p_endTime, bool p_isAlreadyLocalized) {
			this.source  		  = p_source;
			this.str	 		  = p_string;
			this.startTime		  = p_startTime;
			this.endTime 		  = p_endTime;
			this.isAlreadyLocalized = p_isAlreadyLocalized;
		}
		
		public void Kill() {
			endTime = 0f;
		}
	}
	
	private List<BottomLineInfo> infos = new List<BottomLineInfo>(10);
	private bool doUpdateBottomInfoThisFrame;
	
	/// <summary>
	/// Appends an entry that lasts p_maxTime seconds from now, for example added at Time.time 10
	/// with 5 it ends at 15. p_str is a localization key unless p_isAlreadyLocalized is true.
	/// </summary>
	public void ShowBottomInformation(GameObject p_parent, string p_str, float p_maxTime, bool p_isAlreadyLocalized = false) {
		float curTime = Time.time;
		
		infos.Add(new BottomLineInfo(p_parent, p_str, curTime, curTime + p_maxTime, p_isAlreadyLocalized));
	
		doUpdateBottomInfoThisFrame = true;
	}

	/// <summary>
	/// Sources are matched by reference, so a null argument kills entries added without a source,
	/// such as the shuffle notice.
	/// </summary>
	public void HideBottomInformation(GameObject p_parent) {
		for(int i = 0, imax = infos.Count; i < imax; ++i) {
			if(infos[i].source == p_parent) {
				infos[i].Kill();
			}
		}
	}
	
	/// <summary>
	/// Only the last entry is checked, so an expired entry beneath a live one stays until
	/// everything above it has expired. For example, with A ending at 12 under B ending at 20, at
	/// 15 nothing is removed, and at 21 both go in one pass.
	/// </summary>
	public void UpdateBottomInformations() {
		float curTime = Time.time;

		while(infos.Count > 0) {
			int lastIndex = infos.Count-1;
			if(infos[lastIndex].endTime < curTime) {
				infos.RemoveAt(lastIndex);
				// Setting the flag makes the entry now on top get displayed below.
				doUpdateBottomInfoThisFrame = true;
			} else {
				break;
			}
			
			// Hide if no more information
			if(infos.Count == 0) {
				// Once the list is empty, the line fades out and is deactivated by the tween
				// callback.
				PanelTweenAlpha(new Pair<GameObject, GameObject>(bottomInformationLine, null), 0f); 
			}
		}
		
		if(infos.Count > 0 && doUpdateBottomInfoThisFrame) {
			// Take the last.
			int lastIndex = infos.Count-1;
			 
			bottomInformationLine.SetActive(true);
			UILocalize localize = bottomInformationLine.GetComponentInChildren<UILocalize>();
			if(infos[lastIndex].isAlreadyLocalized) {
				if(localize != null) {
					// The key is cleared so UILocalize does not overwrite the raw text set next.
					localize.key = null;
				}
				bottomInformationLine.GetComponentInChildren<UILabel>().text  = infos[lastIndex].str;
			} else {
				if(localize != null) {
					// Unlocalized entries store a key, which UILocalize resolves into the label.
					localize.key = infos[lastIndex].str;
					localize.Localize();
				}
			}
			
			// Set it visible, if not already the case
			PanelTweenAlpha(new Pair<GameObject, GameObject>(bottomInformationLine, null), 1f);
		}
	}
	#endregion
}
