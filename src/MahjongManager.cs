/*
 * Runs one game of tile matching and speaks to the rest of the program only through the message
 * dispatcher. A loaded theme picks a layout, and loading a layout posts a new-game request with a
 * random seed. When that request comes back to this observer, a grid is built, the board is
 * centred and the score, clock and combo state are reset. Each frame while play is allowed, the
 * clock advances and a click is mapped to the highest free tile under it, whose grid result
 * becomes events, sounds and score. Sounds make a round trip too: they are posted as messages and
 * then played on this object's own audio sources.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game scene's controller: it deals a new game from the current layout, turns clicks on the board into the
/// grid's rules, keeps the score and the clock, plays the sounds and posts the events that the renderers and the
/// dialogs observe.
/// </summary>
public class MahjongManager : MonoBehaviour, IMessageObserver
{
	public const int MAX_TILE_ASOC_ON_SCREEN = 10;
	public const int MAX_ADVICE_ON_SCREEN = 5;
	public const int MAX_TILE_COMBOS = 10;

	// Two pairs associated within this time make a combo.
	public const float COMBO_DELAY = 3f;
	/// <summary>
	/// Base points for a pair, multiplied by the combo count plus one: the third pair of a quick
	/// chain has a combo count of 2 and earns 300.
	/// </summary>
	public const int SCORE_PER_ASSOCIATION = 100;

	// For inspector.
	public Camera gameCamera;
	public GameObject mainToolBar;
	public GameObject particles;
	public GameObject[] fxAudioSourceArray;
	public GameObject musicAudioSource;

	// Board geometry: a tile of grid coordinates (x, y, z) is centred at start + inc * (x, y, z).
	public float l_xInc = 40f;
	public float l_yInc = -52f;
	public float l_zInc = -12f;
	public float l_xStart;
	public float l_yStart;
	public float l_zStart;

	public List<Vector3> tilesWorldCenterCache = new List<Vector3>();
	public MahjongGrid mahjongGrid;

	/// <summary>
	/// Set in Awake and read elsewhere for the game clock; the last instance to wake replaces any
	/// earlier one.
	/// </summary>
	public static MahjongManager Instance { get; private set; }

	private MainToolbarController _mainToolBar;
	private MahjongLayout _layout;
	private bool _isFirstThemeLoaded;
	private bool _isSplashHidden;
	/// <summary>
	/// Cleared by every new game and set only by MessageEnableInputs, so the clock does not start
	/// until that message arrives.
	/// </summary>
	private bool _isInputEnabled;
	private bool _isPaused;
	private bool _isGameOver;
	private float _currentTime;
	private int _currentScore;
	/// <summary>
	/// Starting at -COMBO_DELAY keeps the first pair out of a combo: at time 0, 0 - (-3) = 3, which
	/// is not under 3.
	/// </summary>
	private float _lastAssociationTime = -COMBO_DELAY;
	private int _comboCount;
	/// <summary>
	/// Each pair's score, newest on top, so an undo takes back exactly what that pair earned, combo
	/// bonus included.
	/// </summary>
	private Stack<int> _scoresOfAssociations = new Stack<int>();

	public float GetCurrentTime()
	{
		return _currentTime;
	}

	public int GetCurrentScore()
	{
		return _currentScore;
	}

	#region Messages handling.
	void IMessageObserver.OnMessage(IMessage p_msg)
	{
		// Compares exact runtime types, so a subclass of a handled message type would match no
		// branch.
		Type l_type = p_msg.GetType();
		if (l_type == typeof(MessageThemeLoaded))
		{
			OnThemeLoaded();
		}
		else if (l_type == typeof(MessageLoadNewGameLayout))
		{
			MessageLoadNewGameLayout l_msg = (MessageLoadNewGameLayout)p_msg;
			LoadLayout(l_msg.layoutIndex, l_msg.layoutName, l_msg.layoutDescription);
		}
		else if (l_type == typeof(MessageCreateNewGameFromCurrentLayout))
		{
			CreateNewGame(((MessageCreateNewGameFromCurrentLayout)p_msg).seed);
		}
		else if (l_type == typeof(MessageEnableInputs))
		{
			_isInputEnabled = true;
		}
		else if (l_type == typeof(MessageDisableInputs))
		{
			_isInputEnabled = false;
		}
		else if (l_type == typeof(MessageMahjongGamePause))
		{
			_isPaused = ((MessageMahjongGamePause)p_msg).isActivatePause;
		}
		else if (l_type == typeof(MessageMahjongAskForUndo))
		{
			Undo();
		}
		else if (l_type == typeof(MessageMahjongGameShowParticles))
		{
			if (particles != null)
			{
				particles.SetActive(((MessageMahjongGameShowParticles)p_msg).isShow);
			}
		}
		else if (l_type == typeof(MessagePlayAudioFx))
		{
			MessagePlayAudioFx l_msg = (MessagePlayAudioFx)p_msg;
			if (fxAudioSourceArray != null && fxAudioSourceArray.Length > 0)
			{
				// The fx type is used as a source index and clamped to the last source; with a
				// single source every fx shares it and cuts off the one playing.
				Play(fxAudioSourceArray[Math.Min((int)l_msg.type, fxAudioSourceArray.Length - 1)], l_msg.audioClip, UserPreferences.GetLastFxVolume(), false);
			}
		}
		else if (l_type == typeof(MessagePlayAudioMusic))
		{
			Play(musicAudioSource, ((MessagePlayAudioMusic)p_msg).audioClip, UserPreferences.GetLastMusicVolume(), true);
		}
	}
	#endregion

	#region Unity message handling.
	void Awake()
	{
		Instance = this;
		if (mainToolBar != null)
		{
			_mainToolBar = mainToolBar.GetComponent<MainToolbarController>();
		}
		// This list must match the branches of OnMessage, since an unregistered type is never
		// delivered here.
		foreach (Type l_type in new Type[] {
			typeof(MessageThemeLoaded), typeof(MessageLoadNewGameLayout), typeof(MessageCreateNewGameFromCurrentLayout),
			typeof(MessageEnableInputs), typeof(MessageDisableInputs), typeof(MessageMahjongGamePause),
			typeof(MessageMahjongAskForUndo), typeof(MessageMahjongGameShowParticles),
			typeof(MessagePlayAudioFx), typeof(MessagePlayAudioMusic) })
		{
			MessageDispatcher.Instance.attachObserver(this, l_type);
		}
	}

	void OnDestroy()
	{
		MessageDispatcher.Instance.detachObserver(this);
	}

	void Update()
	{
		// The clock stops, and clicks are ignored, while there is no grid, the game is over, it is
		// paused or input is off.
		if (mahjongGrid == null || _isGameOver || _isPaused || !_isInputEnabled)
		{
			return;
		}
		_currentTime += Time.deltaTime;
		MessageDispatcher.Instance.postMessage(MessageMahjongGameTimeUpdated.Create(_currentTime));

		// A click counts only when there is no toolbar or the toolbar's GetClosingStackSize is 0.
		if (Input.GetMouseButtonDown(0) && (_mainToolBar == null || _mainToolBar.GetClosingStackSize() == 0))
		{
			int l_tile = PickTile(Input.mousePosition);
			if (l_tile >= 0)
			{
				SelectTile(l_tile);
			}
		}
	}
	#endregion

	#region New games.
	private void OnThemeLoaded()
	{
		// Only the first theme load chooses a layout: the last one played, found by name, or index
		// 0 when that name is not found. Later loads just refresh the existing objects.
		if (!_isFirstThemeLoaded)
		{
			_isFirstThemeLoaded = true;
			ThemeManager.Instance.SetIsFirstLoadingDone();
			int l_index = ThemeManager.Instance.GetThemeLayoutIndex(UserPreferences.GetLastLayoutPlayedName());
			if (l_index < 0)
			{
				l_index = 0;
			}
			LoadLayout(l_index, ThemeManager.Instance.GetThemeLayoutName(l_index), ThemeManager.Instance.GetThemeLayoutDescription(l_index));
		}
		else if (mahjongGrid != null)
		{
			MessageDispatcher.Instance.postMessage(MessageUpdateObjectsUsingTheme.Create());
		}
		MessageDispatcher.Instance.postMessage(MessagePlayAudioMusic.Create(ThemeManager.Instance.GetThemeMusic(ThemeStructure.BACKGROUND_MUSIC_PREFIX + "1")));
	}

	/// <summary>
	/// Keeps the layout as the last one played, then deals a new game on it.
	/// </summary>
	private void LoadLayout(int p_index, string p_name, string p_description)
	{
		MahjongLayout l_layout = new MahjongLayout();
		// On failure the previous layout and the saved preferences stay as they were, and no new
		// game is requested.
		if (p_description == null || !l_layout.loadFromStringDescription(p_description))
		{
			Debug.LogError("MahjongManager: the layout " + p_name + " can't be read");
			return;
		}
		l_layout.setName(p_name);
		_layout = l_layout;
		UserPreferences.SetLastLayoutPlayedIndex(p_index);
		UserPreferences.SetLastLayoutPlayedName(p_name);
		UserPreferences.SetLastLayoutPlayedCRC(l_layout.computeCRC());
		MessageDispatcher.Instance.postMessage(MessageCreateNewGameFromCurrentLayout.Create(new System.Random().Next()));
	}

	private void CreateNewGame(int p_seed)
	{
		if (_layout == null)
		{
			return;
		}
		// Does nothing until a layout has loaded successfully.
		mahjongGrid = new MahjongGrid(_layout, p_seed);
		CenterBoard();
		_currentTime = 0f;
		_currentScore = 0;
		_comboCount = 0;
		_lastAssociationTime = -COMBO_DELAY;
		_scoresOfAssociations.Clear();
		_isGameOver = false;
		_isInputEnabled = false;

		MessageDispatcher l_dispatcher = MessageDispatcher.Instance;
		l_dispatcher.postMessage(MessageDestroyGameObjects.Create());
		l_dispatcher.postMessage(MessageInitializeGameComponents.Create());
		l_dispatcher.postMessage(MessageUpdateObjectsUsingTheme.Create());
		l_dispatcher.postMessage(MessageComputeNewGameShadows.Create());
		l_dispatcher.postMessage(MessageMahjongGridReadyToBePlayed.Create());
		l_dispatcher.postMessage(MessageMahjongGameScoreUpdated.Create(0));
		l_dispatcher.postMessage(MessageMahjongGameTimeUpdated.Create(0f));
		// The splash screen is hidden only once, after the first game is dealt.
		if (!_isSplashHidden)
		{
			_isSplashHidden = true;
			l_dispatcher.postMessage(MessageHideSplashScreen.Create());
		}
	}

	/// <summary>
	/// The board's start so that its tiles are centred on the world's origin.
	/// </summary>
	private void CenterBoard()
	{
		// A grid with no tiles leaves these extremes at the int limits.
		int l_minX = int.MaxValue, l_maxX = int.MinValue, l_minY = int.MaxValue, l_maxY = int.MinValue;
		for (int l_i = 0, l_count = mahjongGrid.getCountOfTiles(); l_i < l_count; ++l_i)
		{
			l_minX = Math.Min(l_minX, mahjongGrid.getXOfTileAt(l_i));
			l_maxX = Math.Max(l_maxX, mahjongGrid.getXOfTileAt(l_i));
			l_minY = Math.Min(l_minY, mahjongGrid.getYOfTileAt(l_i));
			l_maxY = Math.Max(l_maxY, mahjongGrid.getYOfTileAt(l_i));
		}
		// Puts the midpoint of the tile range at 0. For x from 0 to 10 with l_xInc 40, l_xStart is
		// -200, so the outer tiles sit at -200 and 200. Y is handled the same way, and layer 0
		// sits at z 0.
		l_xStart = -l_xInc * (l_minX + l_maxX) / 2f;
		l_yStart = -l_yInc * (l_minY + l_maxY) / 2f;
		l_zStart = 0f;
	}
	#endregion

	#region Playing.
	/// <summary>
	/// The highest resting tile whose face is under the screen point, or -1.
	/// </summary>
	private int PickTile(Vector3 p_screenPoint)
	{
		int l_result = -1;
		for (int l_i = 0, l_count = mahjongGrid.getCountOfTiles(); l_i < l_count; ++l_i)
		{
			// Skips removed tiles and any tile not strictly higher than the best so far, so the
			// highest tile wins and, at equal height, the lowest index wins.
			if (mahjongGrid.isTileAssociated(l_i) || (l_result >= 0 && mahjongGrid.getZOfTileAt(l_i) <= mahjongGrid.getZOfTileAt(l_result)))
			{
				continue;
			}
			Vector3 l_center = new Vector3(l_xStart + l_xInc * mahjongGrid.getXOfTileAt(l_i), l_yStart + l_yInc * mahjongGrid.getYOfTileAt(l_i), l_zStart + l_zInc * mahjongGrid.getZOfTileAt(l_i));
			// The corners lie a full increment away from the centre, so the hit rectangle is twice
			// the increment in each direction. Min and max are used because l_yInc is negative and
			// the projection may swap the corners.
			Vector3 l_corner1 = gameCamera.WorldToScreenPoint(l_center - new Vector3(l_xInc, l_yInc, 0f));
			Vector3 l_corner2 = gameCamera.WorldToScreenPoint(l_center + new Vector3(l_xInc, l_yInc, 0f));
			// The lower edges count as inside and the upper edges do not.
			if (p_screenPoint.x >= Mathf.Min(l_corner1.x, l_corner2.x) && p_screenPoint.x < Mathf.Max(l_corner1.x, l_corner2.x)
				&& p_screenPoint.y >= Mathf.Min(l_corner1.y, l_corner2.y) && p_screenPoint.y < Mathf.Max(l_corner1.y, l_corner2.y))
			{
				l_result = l_i;
			}
		}
		return l_result;
	}

	private void SelectTile(int p_tile)
	{
		MessageDispatcher l_dispatcher = MessageDispatcher.Instance;
		switch (mahjongGrid.commandSelectTile(p_tile, _currentTime))
		{
		case MahjongGrid.SelectResult.SELECT_RESULT_NOT_FREE:
			l_dispatcher.postMessage(MessageMahjongEventFailedToSelect.Create(p_tile));
			PlayFx(ThemeStructure.GAMEEVENT_FX_WRONG_ACTION, MessagePlayAudioFx.TYPE.STANDARD_FX);
			break;
		case MahjongGrid.SelectResult.SELECT_RESULT_SELECTED:
			l_dispatcher.postMessage(MessageMahjongEventNewTilePartiallySelected.Create(p_tile));
			// A plain selection posts both the partial and the full selection event.
			l_dispatcher.postMessage(MessageMahjongEventNewTileFullySelected.Create(p_tile));
			PlayFx(ThemeStructure.GAMEEVENT_FX_HIGH_SELECTION, MessagePlayAudioFx.TYPE.STANDARD_FX);
			break;
		case MahjongGrid.SelectResult.SELECT_RESULT_INVALID_ASSOCIATION:
			l_dispatcher.postMessage(MessageMahjongEventNewInvalidAssociation.Create(mahjongGrid.resultLastAssociationTile1, mahjongGrid.resultLastAssociationTile2));
			PlayFx(ThemeStructure.GAMEEVENT_FX_WRONG_ACTION, MessagePlayAudioFx.TYPE.STANDARD_FX);
			break;
		case MahjongGrid.SelectResult.SELECT_RESULT_ASSOCIATION:
			OnAssociation(mahjongGrid.resultLastAssociationTile1, mahjongGrid.resultLastAssociationTile2);
			break;
		}
	}

	/// <summary>
	/// Scores the pair (more for each pair that follows the last one quickly), then tells won, stuck or lost.
	/// </summary>
	private void OnAssociation(int p_tile1, int p_tile2)
	{
		MessageDispatcher l_dispatcher = MessageDispatcher.Instance;
		// With the last pair at 10.0 and this one at 12.5, the 2.5 s gap is a combo: the count
		// goes from 0 to 1 and the pair scores 200. A pair at 16.0 comes 3.5 s later, resets the
		// count and scores 100.
		bool l_isCombo = _currentTime - _lastAssociationTime < COMBO_DELAY;
		_comboCount = l_isCombo ? _comboCount + 1 : 0;
		_lastAssociationTime = _currentTime;
		int l_score = SCORE_PER_ASSOCIATION * (_comboCount + 1);
		_scoresOfAssociations.Push(l_score);
		_currentScore += l_score;

		l_dispatcher.postMessage(MessageMahjongEventNewAssociation.Create(p_tile1, p_tile2));
		if (l_isCombo)
		{
			l_dispatcher.postMessage(MessageMahjongGameTilesInsertedIntoComboList.Create(p_tile1, p_tile2));
			PlayFx(ThemeStructure.GAMEEVENT_FX_TILES_COMBO, MessagePlayAudioFx.TYPE.TILE_ASSOCIATION_FX);
		}
		else
		{
			PlayFx(ThemeStructure.GAMEEVENT_FX_TILES_ASSOCIATION, MessagePlayAudioFx.TYPE.TILE_ASSOCIATION_FX);
		}
		l_dispatcher.postMessage(MessageMahjongAddScore.Create(l_score));
		l_dispatcher.postMessage(MessageMahjongGameScoreUpdated.Create(_currentScore));

		// Ending the game here stops the clock and clicks, and it blocks undo.
		if (mahjongGrid.isGameWon())
		{
			_isGameOver = true;
			l_dispatcher.postMessage(MessageMahjongGamePrepareShowParticles.Create());
			l_dispatcher.postMessage(MessageMahjongGameShowParticles.Create(true));
			PlayFx(ThemeStructure.GAMEEVENT_FX_GAME_IS_WON, MessagePlayAudioFx.TYPE.STANDARD_FX);
			l_dispatcher.postMessage(MessageMahjongGameIsWon.Create());
		}
		else if (mahjongGrid.isGameStuck())
		{
			// When no move is left, a shuffle is tried first; the game is lost only if the shuffle
			// fails.
			if (mahjongGrid.commandShuffle())
			{
				l_dispatcher.postMessage(MessageMahjongGameIsBeingShuffled.Create());
				l_dispatcher.postMessage(MessageMahjongUpdateTilesUV.Create());
			}
			else
			{
				_isGameOver = true;
				PlayFx(ThemeStructure.GAMEEVENT_FX_GAME_IS_LOST, MessagePlayAudioFx.TYPE.STANDARD_FX);
				l_dispatcher.postMessage(MessageMahjongGameIsLost.Create());
			}
		}
	}

	private void Undo()
	{
		// Undo is refused after the game ends, and the grid decides whether there is anything to
		// undo.
		if (mahjongGrid != null && !_isGameOver && mahjongGrid.commandUndo())
		{
			// An empty stack subtracts nothing.
			int l_score = _scoresOfAssociations.Count > 0 ? _scoresOfAssociations.Pop() : 0;
			_currentScore -= l_score;
			// Undoing breaks any combo chain, so the next pair scores the base 100.
			_comboCount = 0;
			_lastAssociationTime = -COMBO_DELAY;
			MessageDispatcher.Instance.postMessage(MessageMahjongEventNewUndo.Create(mahjongGrid.resultLastUndoTile1, mahjongGrid.resultLastUndoTile2));
			MessageDispatcher.Instance.postMessage(MessageMahjongUpdateTilesUV.Create());
			MessageDispatcher.Instance.postMessage(MessageMahjongAddScore.Create(-l_score));
			MessageDispatcher.Instance.postMessage(MessageMahjongGameScoreUpdated.Create(_currentScore));
		}
	}
	#endregion

	#region Sounds.
	private void PlayFx(string p_identifier, MessagePlayAudioFx.TYPE p_type)
	{
		// Posts the clip rather than playing it, so it comes back through OnMessage, which chooses
		// the source by type.
		MessageDispatcher.Instance.postMessage(MessagePlayAudioFx.Create(ThemeManager.Instance.GetThemeFx(p_identifier), p_type));
	}

	private void Play(GameObject p_sourceObject, AudioClip p_clip, int p_volume, bool p_loop)
	{
		// Without a source object, an AudioSource on it, or a clip, nothing plays.
		AudioSource l_source = p_sourceObject != null ? p_sourceObject.GetComponent<AudioSource>() : null;
		if (l_source != null && p_clip != null)
		{
			l_source.clip = p_clip;
			l_source.loop = p_loop;
			// Treats the preference as a percentage, so 80 gives a volume of 0.8.
			l_source.volume = p_volume / 100f;
			l_source.Play();
		}
	}
	#endregion
}
