/*
 * Shows score, elapsed time, combo popups and the player's avatar, fed by dispatcher messages. On
 * a new-game message it fades the panel in and looks up single-player won records for the current
 * theme, layout and difficulty. It adds them as "/(...)" suffixes to the labels, resets the label
 * caches and starts loading the avatar. Score and time labels are rewritten only when the shown
 * value changes.
 */
using UnityEngine;
using System.Collections;

public class ScoreAndTime : MonoBehaviour, IMessageObserver  {
	public UILabel 		 scoreLabel;
	public UILabel 		 timeLabel;
	public UILabel		 comboLabel;
	public UITexture	 avatarTexture; 
	
	public GameObject 	 playerStatisticsEvaluator;
	
	private UIPanel		 _scoreAndTimePanel;
	
	private PlayerStatisticsEvaluator _statisticsEvaluator;
	
	string bestScoreString = string.Empty;
	string bestTimeString = string.Empty;
	
	void IMessageObserver.OnMessage(IMessage p_msg) {
		System.Type type = p_msg.GetType();
		if(type == typeof(MessageMahjongGameTimeUpdated)) {
			OnTimeUpdated(((MessageMahjongGameTimeUpdated)p_msg).time);
		} else if(type == typeof(MessageMahjongGameScoreUpdated)) {
			OnScoreUpdated(((MessageMahjongGameScoreUpdated)p_msg).score);
		} else if(type == typeof(MessageCreateNewGameFromCurrentLayout)) {
			TweenAlpha.Begin(gameObject, .4f, 1);
			TweenAlpha.Begin(comboLabel.gameObject, .3f, 0);
			string layoutName = UserPreferences.GetLastLayoutPlayedName();
			string theme = UserPreferences.GetCurrentTheme();
			StatisticEntry.Difficulty difficulty = UserPreferences.GetCurrentDifficulty();
			
			// Reset first so a previous layout's records are not shown when the evaluator is not
			// ready.
			bestScoreString = string.Empty;
			bestTimeString = string.Empty;
			
			if(_statisticsEvaluator.IsReady()) {
				int bestScore = _statisticsEvaluator.GetLayoutBestScore(theme, layoutName, StatisticEntry.Mode.MODE_SINGLE_PLAYER, StatisticEntry.State.STATE_WON, difficulty);
				int bestTime = _statisticsEvaluator.GetLayoutBestTime(theme, layoutName, StatisticEntry.Mode.MODE_SINGLE_PLAYER, StatisticEntry.State.STATE_WON, difficulty);
				
				// A best of 0 or less is treated as no record, so no suffix is added.
				if(bestScore > 0) {
					bestScoreString = "/(" + GlobalUtils.ConvertScore(bestScore) + ")";
				}
				
				if(bestTime > 0) {
					bestTimeString = "/(" + GlobalUtils.ConvertToMinutesSeconds(bestTime) + ")";
				}
			}
			
			// -10 cannot match any real score, minute or second, so the two calls below rewrite
			// both labels even if the new values equal the cached ones.
			_lastScore = _lastMinutes = _lastSeconds = -10;
			OnScoreUpdated(0);
			OnTimeUpdated(0f);
			// The previous avatar texture is destroyed before the reference is dropped.
			Destroy(avatarTexture.mainTexture);
			avatarTexture.mainTexture = null;            
			StartCoroutine(UpdateAvatarTexture());
		} else if(type == typeof(MessageMahjongAddScore)) {
			OnCombo(((MessageMahjongAddScore)p_msg).score);
		}
	}
	
	private IEnumerator UpdateAvatarTexture() {
		string workingPlayerId = UserPreferences.GetCurrentPlayerID();
		string photoPath = GlobalUtils.GetPlayerPhotoPath(workingPlayerId);
		avatarTexture.gameObject.SetActive(false);
		
		if(photoPath != null && photoPath.Length > 0) {
			photoPath = WWWIP.ReplaceSlashsWithBackslashsIfNeeded("file://" + photoPath);          
			
			if(FilesUtils.IsFileExists(photoPath)) {
				WWW www = new WWW(photoPath);
				yield return www;
				Texture2D l_texture = www.texture;
				if(www.error == null && l_texture != null && l_texture.width > 32) {
					avatarTexture.gameObject.SetActive(true);
					avatarTexture.mainTexture        = l_texture;
				}
			}
		}
	}
 	
	public void Awake() {
		_statisticsEvaluator = playerStatisticsEvaluator.GetComponent<PlayerStatisticsEvaluator>();
		_scoreAndTimePanel = this.GetComponent<UIPanel>();
		_scoreAndTimePanel.alpha = 0;


		MessageDispatcher.Instance.attachObserver(this, typeof(MessageCreateNewGameFromCurrentLayout));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongGameTimeUpdated));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongGameScoreUpdated));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongAddScore));
	}

	private void OnCombo(int p_score) {
		string text = null;
		
		// Scores below 0 use the negative text, 0 to 299 the low text and 300 or more the high
		// text, so 250 is low and 300 is high.
		if(p_score < 0) {
			text = Localization.instance.Get("scoretime.negativecombo");
		} else if(p_score < 300) {
			text = Localization.instance.Get("scoretime.lowcombo");
		} else {
			text = Localization.instance.Get("scoretime.highcombo");
		}
		
		comboLabel.text = text.Replace("{0}", GlobalUtils.ConvertScore(p_score));
		
		// Restarting by name means a new combo within the 3 seconds resets the hide timer.
		StopCoroutine("FadeCombo");
		StartCoroutine("FadeCombo");
	}
	
	private IEnumerator FadeCombo() {
		TweenAlpha.Begin(comboLabel.gameObject, .3f, 1);
		yield return new WaitForSeconds(3);
		TweenAlpha.Begin(comboLabel.gameObject, .3f, 0);
	}
	
	/// <summary>
	/// -789 differs from any real score, so the first update always writes the label.
	/// </summary>
	private int _lastScore = -789;
	private void OnScoreUpdated(int p_score) {
		if(p_score != _lastScore) {
			_lastScore = p_score;
			scoreLabel.text = Localization.instance.Get("scoretime.score").Replace("{0}", GlobalUtils.ConvertScore(p_score)) + bestScoreString;
		}
	}
	
	private int _lastMinutes = -789;
	private int _lastSeconds = -789;
	private void OnTimeUpdated(float p_time) {
		int minutes, seconds;
		GlobalUtils.ConvertToMinutesSeconds(p_time, out minutes, out seconds);
		// Whole minutes and seconds are compared, so 61.2 s and 61.9 s both give 1:01 and the text
		// is not rebuilt.
		if(_lastMinutes != minutes || _lastSeconds != seconds) {
			_lastMinutes = minutes;
			_lastSeconds = seconds;
			timeLabel.text = Localization.instance.Get("scoretime.time").Replace("{0}", GlobalUtils.ConvertToMinutesSeconds(p_time)) + bestTimeString;
		}
	}
}
