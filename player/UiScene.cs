// Scene 1's user interface as the player builds it: the toolbar with every panel it names, the dialogs with
// their widgets, the score panel and the bottom line. Every object is named (Scenes.Find); a button names the
// receiver and the method that a click sends to it, as the inspector does.
// The engine stand-in gives Awake in the order the components were added: every dialog gets its component
// before MainToolbarController, whose Awake then hides the panels. The view and registration panels start
// inactive: they observe nothing, and their OnEnable reads the loaded theme or opens the registration address.
using UnityEngine;

public static class UiScene
{
    /// <summary>
    /// The dialog panels, in the order ScreenView lists them.
    /// </summary>
    public static readonly string[] DIALOGS = { "WinDialog", "LayoutDialog", "ThemeDialog", "ThemeCombos", "PlayerDialog", "SoundDialog", "ViewDialog",
        "StatsDialog", "TutorialDialog", "CreditsDialog", "PauseDialog", "QuitDialog", "RegisterDialog", "ThemeLoading", "MessageBox" };

    /// <summary>
    /// The entries come in flat triples of object suffix, localization key suffix and method. For
    /// example, the triple at index 3 makes ToolbarReplay, with key maintoolbar.button.replay,
    /// which sends OnButtonReplay. The length must stay a multiple of three because the loop steps
    /// by 3 and reads l_i + 1 and l_i + 2.
    /// </summary>
    private static readonly string[] TOOLBAR_BUTTONS = { "NewGame", "newgame", "OnButtonStartNewGame", "Replay", "replay", "OnButtonReplay",
        "Undo", "undo", "OnButtonUndo", "Advice", "advice", "OnButtonAdvice", "Pause", "pause", "OnButtonPause", "View", "view", "OnButton2D3D",
        "Sound", "sound", "OpenSoundDialog", "Stats", "stats", "OnButtonShowStats", "Layout", "layout", "OpenChangeLayoutDialog",
        "Theme", "theme", "OpenChangeThemeDialog", "Player", "player", "OpenChangePlayerDialog", "Tutorial", "tutorial", "OpenTutorialDialog",
        "Credits", "credits", "ShowCreditsDialog", "Quit", "quit", "OpenQuitGameDialog" };

    /// <summary>
    /// The entries come in pairs of method and key. Theme i reads its method at [i*2] and its key
    /// at [i*2+1], so the array must hold at least GlobalUtils.THEME_COUNT pairs.
    /// </summary>
    private static readonly string[] THEME_BUTTONS = { "OnAsian", "theme.asian", "OnHalloween", "theme.halloween", "OnEaster", "theme.easter",
        "OnNeutral", "theme.neutral", "OnWonderland", "theme.wonderland", "OnChristmas", "theme.christmas" };

    /// <summary>
    /// Panel parents every dialog to this object. Build must set it before Panel is first called.
    /// </summary>
    private static GameObject root;

    /// <summary>
    /// Builds the UI root and returns the object that holds MainToolbarController.
    /// </summary>
    public static GameObject Build(Camera p_gameCamera, GameObject[] p_fxAudioSources, GameObject p_musicAudioSource)
    {
        root = Scenes.Make("UIRoot");
        Scenes.Add<UIRoot>(root);
        Scenes.Add<AutoUIRootScale>(root);
        // The toolbar object gets its UIPanel now, but MainToolbarController is added to it only
        // at the end of Build.
        GameObject l_toolbar = Scenes.Make("MainToolbar", root);
        Scenes.Add<UIPanel>(l_toolbar);

        // The statistics, Facebook, Unibill and AdMob objects are made before the dialogs because
        // several dialogs' fields below hold references to them.
        GameObject l_evaluatorObject = Scenes.Make("PlayerStatistics");
        Scenes.Add<PlayerStatisticsEvaluator>(l_evaluatorObject);
        GameObject l_facebook = Scenes.Make("Facebook");
        Scenes.Add<FacebookIntegration>(l_facebook);
        GameObject l_unibill = Scenes.Make("Unibill");
        UnibillScript l_unibillScript = Scenes.Add<UnibillScript>(l_unibill);
        AdMobPluginDemoScript l_adMob = Scenes.Add<AdMobPluginDemoScript>(Scenes.Make("AdMob"));

        // The farewell panel: nothing in the game opens it.
        Scenes.Add<DialogByeBye>(Panel("ByeByeDialog", false)).mainToolBar = l_toolbar;

        // The three labels made here are the ones ScreenView reads by the names Score, Time and
        // Combo for its score line.
        GameObject l_scoreAndTimeObject = Panel("ScoreAndTime");
        ScoreAndTime l_scoreAndTime = Scenes.Add<ScoreAndTime>(l_scoreAndTimeObject);
        l_scoreAndTime.scoreLabel = Label("Score", l_scoreAndTimeObject, null);
        l_scoreAndTime.timeLabel = Label("Time", l_scoreAndTimeObject, null);
        l_scoreAndTime.comboLabel = Label("Combo", l_scoreAndTimeObject, null);
        // The combo label starts fully transparent, so show leaves Combo out until its alpha is
        // raised.
        l_scoreAndTime.comboLabel.alpha = 0f;
        l_scoreAndTime.avatarTexture = Scenes.Add<UITexture>(Scenes.Make("Avatar", l_scoreAndTimeObject));
        l_scoreAndTime.playerStatisticsEvaluator = l_evaluatorObject;

        // Win or lost.
        GameObject l_winPanel = Panel("WinDialog");
        DialogWin l_win = Scenes.Add<DialogWin>(l_winPanel);
        l_win.mainToolBar = l_toolbar;
        l_win.playerStatisticsEvaluator = l_evaluatorObject;
        l_win.adMobPluginDemoScript = l_adMob;
        l_win.facebookObject = l_facebook;
        l_win.goScoreAndTime = l_scoreAndTimeObject;
        l_win.dummyPositionForScoreAndTime = Scenes.Make("WinScorePosition", l_winPanel);
        l_win.recapText = Label("WinRecap", l_winPanel, null);
        l_win.layout = Scenes.Add<UISprite>(Scenes.Make("WinLayout", l_winPanel));
        // The header labels get localization keys and so a UILocalize. The value labels are made
        // with a null key and get none, so ScreenView prefixes their object names.
        Label("WinScoreHeader", l_winPanel, "dialog.win.label.score");
        Label("WinTimeHeader", l_winPanel, "dialog.win.label.time");
        Label("WinRankHeader", l_winPanel, "dialog.win.label.rank");
        Label("WinPlayerHeader", l_winPanel, "dialog.win.label.player");
        Label("WinWorldHeader", l_winPanel, "dialog.win.label.worldwide");
        l_win.rankScore = Label("WinRankScore", l_winPanel, null);
        l_win.playerScore = Label("WinPlayerScore", l_winPanel, null);
        l_win.worldwideScore = Label("WinWorldScore", l_winPanel, null);
        l_win.rankTime = Label("WinRankTime", l_winPanel, null);
        l_win.playerTime = Label("WinPlayerTime", l_winPanel, null);
        l_win.worldwideTime = Label("WinWorldTime", l_winPanel, null);
        // This field holds the label's GameObject, not the UILabel.
        l_win.labelNonRegisteredCounter = Label("WinCounter", l_winPanel, null).gameObject;
        // WinButtons is an empty parent for the four play buttons. Each of them still sends its
        // method to the win panel, not to this object.
        l_win.nodeRootOfControlButtons = Scenes.Make("WinButtons", l_winPanel);
        Button("WinPlaySame", l_win.nodeRootOfControlButtons, "dialog.win.button.playSame", l_winPanel, "OnButtonPlaySame");
        Button("WinPlayNext", l_win.nodeRootOfControlButtons, "dialog.win.button.playNext", l_winPanel, "OnButtonPlayNextAuto");
        Button("WinSelectLayout", l_win.nodeRootOfControlButtons, "dialog.win.button.selectLayout", l_winPanel, "OnButtonSelectLayout");
        Button("WinChangeTheme", l_win.nodeRootOfControlButtons, "dialog.win.button.changeTheme", l_winPanel, "OnButtonChangeTheme");
        l_win.buttonRegister = Button("WinRegister", l_winPanel, "dialog.win.button.donate", l_winPanel, "OnButtonDonate");
        l_win.facebookButton = Button("WinFacebook", l_winPanel, "dialog.win.button.facebook", l_winPanel, "OnButtonFacebook");
        l_win.buttonRateApplication = Button("WinRate", l_winPanel, "dialog.win.button.rateApplication", l_winPanel, "OnRateApplication");
        // WinThanks is made inactive and is never added to Scenes' activation list, so it stays
        // hidden until something activates it.
        l_win.thanksSmiley = Scenes.Make("WinThanks", l_winPanel, false);
        Scenes.Add<UISprite>(l_win.thanksSmiley);
        l_win.hearts = Scenes.Make("WinHearts", l_winPanel);
        Scenes.Add<UITexture>(l_win.hearts);

        // Layouts: five medal pages of ten layouts.
        GameObject l_layoutPanel = Panel("LayoutDialog");
        DialogChangeLayout2 l_layout = Scenes.Add<DialogChangeLayout2>(l_layoutPanel);
        l_layout.mainToolBar = l_toolbar;
        l_layout.playerStatisticsEvaluator = l_evaluatorObject;
        l_layout.adMobPluginDemoScript = l_adMob;
        Label("LayoutTitle", l_layoutPanel, "dialog.selectlayout.title");
        // Every medal object is made clickable through Command, sending ChangeMedal1 to
        // ChangeMedal5 to the layout dialog. The clickable object is stored in medalsGameObjects.
        l_layout.medalsGameObjects = new GameObject[5];
        l_layout.medals = new UISprite[5];
        l_layout.medalsBackgrounds = new UISprite[5];
        for (int l_i = 0; l_i < 5; ++l_i)
        {
            l_layout.medalsBackgrounds[l_i] = Scenes.Add<UISprite>(Scenes.Make("LayoutMedalBack" + (l_i + 1), l_layoutPanel));
            l_layout.medals[l_i] = Scenes.Add<UISprite>(Scenes.Make("LayoutMedal" + (l_i + 1), l_layoutPanel));
            l_layout.medalsGameObjects[l_i] = Command(l_layout.medals[l_i].gameObject, l_layoutPanel, "ChangeMedal" + (l_i + 1));
        }
        l_layout.layouts = new UISprite[GlobalUtils.LAYOUTS_PER_PAGE];
        l_layout.title = new UILabel[GlobalUtils.LAYOUTS_PER_PAGE];
        l_layout.performanceValue = new UILabel[GlobalUtils.LAYOUTS_PER_PAGE];
        l_layout.slider = new UISlider[GlobalUtils.LAYOUTS_PER_PAGE];
        // Object names are numbered from 1. With l_i = 0, this makes Layout1, which sends
        // StartLayout1, along with LayoutRank1, LayoutBest1 and LayoutSlider1.
        for (int l_i = 0; l_i < GlobalUtils.LAYOUTS_PER_PAGE; ++l_i)
        {
            string l_number = (l_i + 1).ToString();
            l_layout.layouts[l_i] = Scenes.Add<UISprite>(Scenes.Make("Layout" + l_number, l_layoutPanel));
            Command(l_layout.layouts[l_i].gameObject, l_layoutPanel, "StartLayout" + l_number);
            l_layout.title[l_i] = Label("LayoutRank" + l_number, l_layoutPanel, null);
            l_layout.performanceValue[l_i] = Label("LayoutBest" + l_number, l_layoutPanel, null);
            // ButtonLayoutCommand shares an object with the layout's ButtonCommand. Its two tween
            // targets are that layout's rank and best labels.
            ButtonLayoutCommand l_hover = Scenes.Add<ButtonLayoutCommand>(l_layout.layouts[l_i].gameObject);
            l_hover.tweenTarget1 = l_layout.title[l_i].gameObject;
            l_hover.tweenTarget2 = l_layout.performanceValue[l_i].gameObject;
            // These sliders have no receiver or function, so they only show a value and ScreenView
            // does not list them as typeable. Their TweenSliderValue starts disabled.
            l_layout.slider[l_i] = Slider("LayoutSlider" + l_number, l_layoutPanel, null, null);
            Scenes.Add<TweenSliderValue>(l_layout.slider[l_i].gameObject).enabled = false;
        }
        Button("LayoutSwitch", l_layoutPanel, "dialog.selectlayout2.button.switchScoreTime", l_layoutPanel, "SwitchScoreTime");
        l_layout.closeButton = Button("LayoutClose", l_layoutPanel, "dialog.button.close", l_layoutPanel, "CloseDialog");

        // Themes, with the player and difficulty pop-ups on their own panel above it.
        GameObject l_themePanel = Panel("ThemeDialog");
        // The combos and player panels are made before DialogChangeTheme so that its
        // dialogCreatePlayer field can point to the player panel. The player panel's
        // DialogCreatePlayer component is added after DialogChangeTheme's.
        GameObject l_combosPanel = Panel("ThemeCombos");
        GameObject l_playerPanel = Panel("PlayerDialog");
        DialogChangeTheme l_theme = Scenes.Add<DialogChangeTheme>(l_themePanel);
        l_theme.mainToolBar = l_toolbar;
        l_theme.playerStatisticsEvaluator = l_evaluatorObject;
        l_theme.dialogCreatePlayer = l_playerPanel;
        Label("ThemeTitle", l_themePanel, "dialog.selecttheme.title");
        Label("ThemeScoreHeader", l_themePanel, "dialog.selecttheme.label.playerScore");
        Label("ThemeRankHeader", l_themePanel, "dialog.selecttheme.label.worldwideRank");
        Label("ThemeBestHeader", l_themePanel, "dialog.selecttheme.label.worldwideScore");
        l_theme.themesSprites = new GameObject[GlobalUtils.THEME_COUNT];
        l_theme.playerScores = new UILabel[GlobalUtils.THEME_COUNT];
        l_theme.worldwideRanks = new UILabel[GlobalUtils.THEME_COUNT];
        l_theme.worldwideScores = new UILabel[GlobalUtils.THEME_COUNT];
        // The medals sit in one flat array at index i*5 + j. The third medal of theme 2 is index
        // 1*5 + 2 = 7, named ThemeMedal2_3.
        l_theme.medals = new UISprite[GlobalUtils.THEME_COUNT * 5];
        for (int l_i = 0; l_i < GlobalUtils.THEME_COUNT; ++l_i)
        {
            string l_number = (l_i + 1).ToString();
            // With l_i = 0, Theme1 gets the key theme.asian and sends OnAsian to the theme dialog.
            l_theme.themesSprites[l_i] = Button("Theme" + l_number, l_themePanel, THEME_BUTTONS[l_i * 2 + 1], l_themePanel, THEME_BUTTONS[l_i * 2]);
            l_theme.playerScores[l_i] = Label("ThemeScore" + l_number, l_themePanel, null);
            l_theme.worldwideRanks[l_i] = Label("ThemeRank" + l_number, l_themePanel, null);
            l_theme.worldwideScores[l_i] = Label("ThemeBest" + l_number, l_themePanel, null);
            for (int l_j = 0; l_j < 5; ++l_j)
            {
                l_theme.medals[l_i * 5 + l_j] = Scenes.Add<UISprite>(Scenes.Make("ThemeMedal" + l_number + "_" + (l_j + 1), l_themePanel));
            }
        }
        l_theme.labelTotalTime = Label("ThemeTotalTime", l_themePanel, null).gameObject;
        // This button sends to the toolbar, not to the theme dialog, so opening the player dialog
        // goes through MainToolbarController.
        Button("ThemeEditPlayer", l_themePanel, "dialog.selecttheme.button.editPlayer", l_toolbar, "OpenChangePlayerDialog");
        l_theme.closeButton = Button("ThemeClose", l_themePanel, "dialog.button.close", l_themePanel, "CloseDialog");
        Label("ThemePlayerLabel", l_combosPanel, "dialog.selecttheme.label.player");
        // Both pop-ups sit on the combos panel but send their changes to the theme dialog. Only
        // the difficulty pop-up gets its items here.
        l_theme.popupListPlayer = Popup("ThemePlayerPopup", l_combosPanel, l_themePanel, "OnPlayerChange").gameObject;
        Label("ThemeDifficultyLabel", l_combosPanel, "dialog.selecttheme.label.difficulty");
        UIPopupList l_difficulty = Popup("ThemeDifficultyPopup", l_combosPanel, l_themePanel, "OnDifficultyChange");
        // The items are localization keys. ScreenView joins these raw strings as the choices shown
        // for typing.
        l_difficulty.items.AddRange(new[] { "dialog.combo.selectDifficutly.label.novice", "dialog.combo.selectDifficutly.label.normal", "dialog.combo.selectDifficutly.label.expert" });
        l_theme.popupListDifficulty = l_difficulty.gameObject;

        // The player's profile.
        DialogCreatePlayer l_player = Scenes.Add<DialogCreatePlayer>(l_playerPanel);
        l_player.mainToolBar = l_toolbar;
        l_player.dialogChangeTheme = l_themePanel;
        Label("PlayerTitle", l_playerPanel, "dialog.createplayer.title");
        Label("PlayerNameHeader", l_playerPanel, "dialog.createplayer.label.name");
        l_player.labelPlayerName = Label("PlayerName", l_playerPanel, null);
        Label("PlayerEmailHeader", l_playerPanel, "dialog.createplayer.label.email");
        l_player.labelPlayerEmail = Label("PlayerEmail", l_playerPanel, null);
        // The photo's texture sits under its own clipping UIPanel, and that panel is nested inside
        // the player dialog.
        GameObject l_clip = Scenes.Make("PlayerPhotoClip", l_playerPanel);
        l_player.clippingPanelForWebCam = Scenes.Add<UIPanel>(l_clip);
        l_player.uiTexture = Scenes.Add<UITexture>(Scenes.Make("PlayerPhoto", l_clip));
        l_player.buttonTakePhoto = Button("PlayerTakePhoto", l_playerPanel, "dialog.createplayer.button.takeAPhoto", l_playerPanel, "OnTakePhoto");
        // The take-photo label is the UILabel on the button object itself.
        l_player.labelTakeAPhoto = l_player.buttonTakePhoto.GetComponent<UILabel>();
        GameObject l_cancelPhoto = Button("PlayerCancelPhoto", l_playerPanel, "dialog.createplayer.button.cancelPhoto", l_playerPanel, "OnCancelPhoto");
        // A UIButton is added to the cancel-photo button object, and the dialog keeps that
        // UIButton rather than the GameObject.
        l_player.cancelPhotoButton = Scenes.Add<UIButton>(l_cancelPhoto);
        // With a null key, this button has no UILocalize. Its caption in show is its object name
        // until its label gets text.
        l_player.buttonSwitchCamera = Button("PlayerSwitchCamera", l_playerPanel, null, l_playerPanel, "UpdateSwithCameraButton");
        l_player.buttonOk = Button("PlayerOk", l_playerPanel, "dialog.button.ok", l_playerPanel, "CloseDialog");

        // Sound.
        GameObject l_soundPanel = Panel("SoundDialog");
        DialogSound l_sound = Scenes.Add<DialogSound>(l_soundPanel);
        l_sound.mainToolBar = l_toolbar;
        l_sound.fxAudioSourceArray = p_fxAudioSources;
        l_sound.musicAudioSource = p_musicAudioSource;
        Label("SoundTitle", l_soundPanel, "dialog.sound.title");
        Label("SoundFxHeader", l_soundPanel, "dialog.sound.label.fx");
        // These two sliders have a functionName set, so ScreenView lists each one with a "type
        // SoundFxSlider <0..1>" style command.
        l_sound.sliderFx = Slider("SoundFxSlider", l_soundPanel, l_soundPanel, "OnSliderFxChange").gameObject;
        l_sound.fxLabel = Label("SoundFxValue", l_soundPanel, null);
        Label("SoundMusicHeader", l_soundPanel, "dialog.sound.label.music");
        l_sound.sliderMusic = Slider("SoundMusicSlider", l_soundPanel, l_soundPanel, "OnSliderMusicChange").gameObject;
        l_sound.musicLabel = Label("SoundMusicValue", l_soundPanel, null);
        Button("SoundClose", l_soundPanel, "dialog.button.close", l_soundPanel, "CloseDialog");

        // View.
        GameObject l_viewPanel = Panel("ViewDialog", false);
        DialogView l_view = Scenes.Add<DialogView>(l_viewPanel);
        l_view.mainToolBar = l_toolbar;
        Label("ViewTitle", l_viewPanel, "dialog.view.title");
        Label("ViewLightingHeader", l_viewPanel, "dialog.view.label.lighting");
        l_view.sliderLighting = Slider("ViewLightingSlider", l_viewPanel, l_viewPanel, "OnSliderLightingChange").gameObject;
        Button("ViewOk", l_viewPanel, "dialog.button.ok", l_viewPanel, "ValidateInputs");
        Button("ViewCancel", l_viewPanel, "dialog.button.cancel", l_viewPanel, "CancelInputs");

        // Statistics.
        GameObject l_statsPanel = Panel("StatsDialog");
        // The statistics dialog's only button closes it.
        Scenes.Add<DialogScore>(l_statsPanel).mainToolBar = l_toolbar;
        Label("StatsTitle", l_statsPanel, "dialog.score.title");
        Button("StatsClose", l_statsPanel, "dialog.button.close", l_statsPanel, "CloseDialog");

        // Tutorial.
        GameObject l_tutorialPanel = Panel("TutorialDialog");
        DialogTutorial l_tutorial = Scenes.Add<DialogTutorial>(l_tutorialPanel);
        l_tutorial.mainToolBar = l_toolbar;
        Label("TutorialTitle", l_tutorialPanel, "dialog.tutorial.title");
        // The tutorial text starts on the page-one key. The dialog keeps this label and the page
        // indicator as GameObjects.
        l_tutorial.labelDescription = Label("TutorialText", l_tutorialPanel, "dialog.tutorial.page1.label").gameObject;
        l_tutorial.labelPageIndicator = Label("TutorialPage", l_tutorialPanel, null).gameObject;
        l_tutorial.buttonPrevious = Button("TutorialPrevious", l_tutorialPanel, "dialog.button.previous", l_tutorialPanel, "PrevTutorialPage");
        l_tutorial.buttonNext = Button("TutorialNext", l_tutorialPanel, "dialog.button.next", l_tutorialPanel, "NextTutorialPage");
        Button("TutorialClose", l_tutorialPanel, "dialog.button.close", l_tutorialPanel, "CloseDialog");

        // Credits and informations.
        GameObject l_creditsPanel = Panel("CreditsDialog");
        DialogInformations l_credits = Scenes.Add<DialogInformations>(l_creditsPanel);
        l_credits.mainToolBar = l_toolbar;
        l_credits.unibillScript = l_unibillScript;
        Label("CreditsTitle", l_creditsPanel, "dialog.informations.title");
        l_credits.version = Label("CreditsVersion", l_creditsPanel, null);
        l_credits.restoreButton = Button("CreditsRestore", l_creditsPanel, "dialog.informations.button.restore", l_creditsPanel, "OnRestoreItem");
        Button("CreditsSerial", l_creditsPanel, "dialog.quitgame.button.enterSerial", l_creditsPanel, "OnEnterSerial");
        // The website and social buttons send to the toolbar, not to the credits dialog.
        Button("CreditsWebsite", l_creditsPanel, "dialog.informations.button.website", l_toolbar, "ShowWebsite");
        Button("CreditsFacebook", l_creditsPanel, "dialog.informations.button.facebook", l_toolbar, "ShowFacebook");
        Button("CreditsTwitter", l_creditsPanel, "dialog.informations.button.twitter", l_toolbar, "ShowTwitter");
        l_credits.closeButton = Button("CreditsClose", l_creditsPanel, "dialog.button.close", l_creditsPanel, "CloseDialog");

        // Pause.
        GameObject l_pausePanel = Panel("PauseDialog");
        // The pause panel has no dialog component. Its only button sends OnDisablePause to the
        // toolbar.
        Label("PauseTitle", l_pausePanel, "dialog.pause.title");
        Label("PauseText", l_pausePanel, "dialog.pause.label");
        Button("PauseResume", l_pausePanel, "dialog.button.ok", l_toolbar, "OnDisablePause");

        // Quit.
        GameObject l_quitPanel = Panel("QuitDialog");
        DialogQuitGame l_quit = Scenes.Add<DialogQuitGame>(l_quitPanel);
        l_quit.mainToolBar = l_toolbar;
        Label("QuitTitle", l_quitPanel, "dialog.quitgame.title");
        Label("QuitText", l_quitPanel, "dialog.quitgame.label");
        Button("QuitChangeLayout", l_quitPanel, "dialog.quitgame.button.changeLayout", l_quitPanel, "OnChangeLayout");
        Button("QuitChangeTheme", l_quitPanel, "dialog.quitgame.button.changeTheme", l_quitPanel, "OnChangeTheme");
        Button("QuitSerial", l_quitPanel, "dialog.quitgame.button.enterSerial", l_quitPanel, "OnEnterSerial");
        // Of the quit dialog's buttons, only the exit button is kept in a field of the dialog.
        l_quit.exitButton = Button("QuitExit", l_quitPanel, "dialog.quitgame.button.quit", l_quitPanel, "OnQuitGame");
        Button("QuitCancel", l_quitPanel, "dialog.button.cancel", l_quitPanel, "CloseDialog");

        // Registration.
        GameObject l_registerPanel = Panel("RegisterDialog", false);
        DialogRegistration l_register = Scenes.Add<DialogRegistration>(l_registerPanel);
        l_register.mainToolbar = l_toolbar;
        l_register.playerStatisticsEvaluator = l_evaluatorObject;
        Label("RegisterTitle", l_registerPanel, "dialog.registration.title");
        l_register.registrationText = Label("RegisterText", l_registerPanel, null).gameObject;
        l_register.timer = Label("RegisterTimer", l_registerPanel, null).gameObject;
        Label("RegisterSerialHeader", l_registerPanel, "dialog.registration.label.serial");
        // The serial field has a UIInput and no UILabel, so show lists it as "type RegisterSerial
        // <text>".
        l_register.inputSerial = Scenes.Make("RegisterSerial", l_registerPanel);
        Scenes.Add<UIInput>(l_register.inputSerial);
        Button("RegisterValidate", l_registerPanel, "dialog.registration.button.validate", l_registerPanel, "OnButtonValidate");
        // The buy button is made with a null key, so it has no UILocalize.
        l_register.buttonBuy = Button("RegisterBuy", l_registerPanel, null, l_registerPanel, "OnButtonBuy");
        l_register.buttonLatter = Button("RegisterLater", l_registerPanel, "dialog.registration.button.latter", l_registerPanel, "OnButtonLatter");

        // Theme loading progress.
        GameObject l_loadingPanel = Panel("ThemeLoading");
        // The loading slider and its text have no receiver or key, so they only show progress.
        Slider("ThemeLoadingSlider", l_loadingPanel, null, null);
        Label("ThemeLoadingText", l_loadingPanel, null);

        // Message box.
        GameObject l_messagePanel = Panel("MessageBox");
        MessageBoxController l_messageBox = Scenes.Add<MessageBoxController>(l_messagePanel);
        l_messageBox.mainToolBar = l_toolbar;
        l_messageBox.title = Label("MessageBoxTitle", l_messagePanel, null);
        l_messageBox.body = Label("MessageBoxBody", l_messagePanel, null);
        // These four get a collider but no ButtonCommand. ScreenView lists one as a command only
        // if a UIEventListener with an onClick handler is on it, and "send MessageBoxYes OnClick"
        // then goes to that object itself.
        l_messageBox.okButton = Clickable(Label("MessageBoxYes", l_messagePanel, "dialog.button.yes").gameObject);
        l_messageBox.noButton = Clickable(Label("MessageBoxNo", l_messagePanel, "dialog.button.no").gameObject);
        l_messageBox.okButtonMiddle = Clickable(Label("MessageBoxOk", l_messagePanel, "dialog.button.ok").gameObject);
        l_messageBox.cancelButtonMiddle = Clickable(Label("MessageBoxCancel", l_messagePanel, "dialog.button.cancel").gameObject);

        // Bottom information line.
        GameObject l_bottomLine = Panel("BottomLine");
        // A UILocalize is added here with no key set. It also stops ScreenView from prefixing this
        // label with its name. AppendLabels reads this label by the name BottomLineText.
        Scenes.Add<UILocalize>(Label("BottomLineText", l_bottomLine, null).gameObject);
        Scenes.Add<BottomLineController>(l_bottomLine).progressCircleToRotate = Scenes.Add<UISprite>(Scenes.Make("BottomLineProgress", l_bottomLine));

        // The toolbar itself, last, so that its Awake hides the panels after theirs.
        GameObject l_bar = Scenes.Make("ToolbarBar", l_toolbar);
        // Each pass consumes one triple from TOOLBAR_BUTTONS. For example, l_i = 0 makes
        // ToolbarNewGame, which sends OnButtonStartNewGame.
        for (int l_i = 0; l_i < TOOLBAR_BUTTONS.Length; l_i += 3)
        {
            UILabel l_label = Label("Toolbar" + TOOLBAR_BUTTONS[l_i], l_bar, "maintoolbar.button." + TOOLBAR_BUTTONS[l_i + 1]);
            Scenes.Add<BoxCollider>(l_label.gameObject);
            // ScreenView reads the button's label field for its caption, so the field must be the
            // same UILabel that is on the object.
            ButtonMainToolbar l_button = Scenes.Add<ButtonMainToolbar>(l_label.gameObject);
            l_button.label = l_label;
            l_button.eventReceiver = l_toolbar;
            l_button.callWhenFinished = TOOLBAR_BUTTONS[l_i + 2];
        }
        // The fader has a collider so that hovering over it sends OnMouseOverToolbar to the
        // toolbar object.
        GameObject l_fader = Scenes.Make("ToolbarFader", l_toolbar);
        Scenes.Add<BoxCollider>(l_fader);
        ButtonOnHoverCommand l_hoverCommand = Scenes.Add<ButtonOnHoverCommand>(l_fader);
        l_hoverCommand.eventReceiver = l_toolbar;
        l_hoverCommand.callWhenMouseHover = "OnMouseOverToolbar";

        // These fields are assigned after AddComponent but still before Awake, because every
        // object made here stays inactive until Scenes activates the finished scene.
        MainToolbarController l_controller = Scenes.Add<MainToolbarController>(l_toolbar);
        l_controller.gameCamera = p_gameCamera;
        l_controller.winPanel = l_winPanel;
        l_controller.tutorialPanel = l_tutorialPanel;
        l_controller.messageBoxPanel = l_messagePanel;
        l_controller.soundPanel = l_soundPanel;
        l_controller.quitGamePanel = l_quitPanel;
        l_controller.selectPlayerPanel = l_playerPanel;
        l_controller.changeLayoutPanel = l_layoutPanel;
        l_controller.changeThemePanel = l_themePanel;
        l_controller.changeThemePanelCombos = l_combosPanel;
        l_controller.creditsPanel = l_creditsPanel;
        l_controller.pausePanel = l_pausePanel;
        l_controller.scorePanel = l_statsPanel;
        l_controller.themeLoadingPanel = l_loadingPanel;
        l_controller.registerPanel = l_registerPanel;
        l_controller.viewPanel = l_viewPanel;
        l_controller.bottomInformationLine = l_bottomLine;
        l_controller.barOffsetNode = l_bar;
        l_controller.faderCollider = l_fader;
        l_controller.facebookObject = l_facebook;
        l_controller.unibillObject = l_unibill;

        // The game camera's effects and projection.
        GameObject l_cameraObject = p_gameCamera.gameObject;
        // These are added to the game camera object, which already holds the Camera and
        // BackgroundImageBehaviour from Scenes.BuildScene1.
        Scenes.Add<Fisheye>(l_cameraObject);
        Scenes.Add<CameraEffects>(l_cameraObject);
        MahjongCameraProjection l_projection = Scenes.Add<MahjongCameraProjection>(l_cameraObject);
        l_projection.gameCamera = p_gameCamera;
        l_projection.mainToolBar = l_toolbar;
        // Scenes stores this object in GlobalFilesBehaviour.mainToolBar and
        // MahjongManager.mainToolBar.
        return l_toolbar;
    }

    private static GameObject Panel(string p_name, bool p_active = true)
    {
        // Every dialog is a child of the UI root and gets a UIPanel, which ScreenView's alpha
        // check needs. Passing false keeps the panel out of Scenes' activation list, so it starts
        // inactive.
        GameObject l_panel = Scenes.Make(p_name, root, p_active);
        Scenes.Add<UIPanel>(l_panel);
        return l_panel;
    }

    /// <summary>
    /// A label, localized by its key when it has one.
    /// </summary>
    private static UILabel Label(string p_name, GameObject p_parent, string p_key)
    {
        GameObject l_object = Scenes.Make(p_name, p_parent);
        UILabel l_label = Scenes.Add<UILabel>(l_object);
        if (p_key != null)
        {
            // A label gets a UILocalize only when a key is given. ScreenView relies on that
            // component to print a label without its object name.
            Scenes.Add<UILocalize>(l_object).key = p_key;
        }
        return l_label;
    }

    /// <summary>
    /// A labelled button whose click sends p_method to p_receiver.
    /// </summary>
    private static GameObject Button(string p_name, GameObject p_parent, string p_key, GameObject p_receiver, string p_method)
    {
        // The returned object carries the label, a BoxCollider and a ButtonCommand at once.
        return Command(Label(p_name, p_parent, p_key).gameObject, p_receiver, p_method);
    }

    private static GameObject Command(GameObject p_object, GameObject p_receiver, string p_method)
    {
        // ScreenView builds the send command from eventReceiver.name and callWhenFinished, so the
        // receiver must be an object made through Scenes.Make for Find to resolve it.
        ButtonCommand l_command = Scenes.Add<ButtonCommand>(Clickable(p_object));
        l_command.eventReceiver = p_receiver;
        l_command.callWhenFinished = p_method;
        return p_object;
    }

    private static GameObject Clickable(GameObject p_object)
    {
        // A collider alone makes the object clickable. ScreenView turns a disabled collider into
        // "no command".
        Scenes.Add<BoxCollider>(p_object);
        return p_object;
    }

    /// <summary>
    /// A slider that sends its value to p_function of p_receiver; with no function it only shows a value.
    /// </summary>
    private static UISlider Slider(string p_name, GameObject p_parent, GameObject p_receiver, string p_function)
    {
        // A slider with a null function shows only a value. ScreenView lists sliders for typing
        // only when functionName is not empty.
        UISlider l_slider = Scenes.Add<UISlider>(Scenes.Make(p_name, p_parent));
        l_slider.eventReceiver = p_receiver;
        l_slider.functionName = p_function;
        return l_slider;
    }

    private static UIPopupList Popup(string p_name, GameObject p_parent, GameObject p_receiver, string p_function)
    {
        // The pop-up's items start empty. ScreenView prints whatever items the list holds when
        // show runs.
        UIPopupList l_popup = Scenes.Add<UIPopupList>(Scenes.Make(p_name, p_parent));
        l_popup.eventReceiver = p_receiver;
        l_popup.functionName = p_function;
        return l_popup;
    }
}
