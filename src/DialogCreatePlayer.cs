/*
 * Lets the user edit the current player's name, email and photo. On enable it reads the stored
 * player definition and loads the saved photo file through the message dispatcher, and every frame
 * it tints the name and email labels red while they fail validation. The photo button toggles
 * between starting a webcam preview, through a short coroutine, and capturing a square crop from
 * that preview to the player's photo path, which is then reloaded from disk. CloseDialog stops the
 * camera and saves the player when IsWorkingPlayerNeedToBeSaved finds a valid change or a new
 * photo, possibly sending an update whose callback clears isWaitingResultFromServer. It then
 * refreshes the theme dialog's player list and closes itself through the main toolbar.
 */
using UnityEngine;
using System.Collections;

public class DialogCreatePlayer : MonoBehaviour
{
    public GameObject mainToolBar;
    /// <summary>
    /// Cached in Awake and null when mainToolBar is unassigned; the photo coroutine,
    /// SaveWorkingPlayer and CloseDialog call it directly, so mainToolBar must be assigned.
    /// </summary>
    private MainToolbarController _mainToolBar;
    public GameObject dialogChangeTheme;
    private DialogChangeTheme _dialogChangeTheme;

    public UITexture uiTexture;
    public UIPanel clippingPanelForWebCam;
    public UIButton cancelPhotoButton;
    public UILabel labelTakeAPhoto;
    public UILabel labelPlayerName;
    public UILabel labelPlayerEmail;
    public GameObject buttonOk;
    public GameObject buttonSwitchCamera;
    public GameObject buttonTakePhoto;

    /// <summary>
    /// Side length in pixels of the square PNG written for a captured photo.
    /// </summary>
    static readonly int PHOTO_SIZE = 256;
    /// <summary>
    /// Requested webcam resolution, and the base size of the preview clip range and quad.
    /// </summary>
    static readonly int WEBCAM_SIZE = 256;

    private WebCamTexture webCamTexture;
    private WebCamDevice[] _webCams;
    /// <summary>
    /// Height of the preview clip area in UI units. It starts at 1 and StartWebCam sets it to
    /// WEBCAM_SIZE scaled by the camera's height/width ratio, e.g. 256 * 480 / 640 = 192 for a
    /// 640x480 feed.
    /// </summary>
    private float webCamClippingRect = 1.0f;
    /// <summary>
    /// Index into _webCams of the camera in use; see StartWebCam for how the first camera is
    /// chosen.
    /// </summary>
    private int _currentCameraIndex = 1;

    private string workingPlayerId;
    private WebServerStatsCREATE_UPDATE_PLAYER webServerCreateUpdatePlayer;
    /// <summary>
    /// Set when a capture is written to disk. It forces a save and an upload in CloseDialog, and
    /// SaveWorkingPlayer clears it when it finishes.
    /// </summary>
    private bool isANewWebCamPhotoTaken = false;
    /// <summary>
    /// False while OnEnable fills the labels, so IsWorkingPlayerNeedToBeSaved reports nothing to
    /// save until initialization has finished.
    /// </summary>
    private bool isInitialized = false;
    /// <summary>
    /// True from the moment a create/update request is sent until OnPlayerCreatedOrUpdated runs.
    /// </summary>
    private bool isWaitingResultFromServer = false;
    /// <summary>
    /// These flags remember the red tint, so Update writes a label color only when the validity
    /// state flips.
    /// </summary>
    private bool _isEmailColorInvalid = false;
    private bool _isPlayerInvalid = false;

    /// <summary>
    /// Lets other code check whether a player upload is still pending.
    /// </summary>
    public bool IsWaitingResultFromServer()
    {
        return isWaitingResultFromServer;
    }
    
    void Awake()
    {
        if (mainToolBar != null)
        {
            _mainToolBar = mainToolBar.GetComponent<MainToolbarController>();
        }
        if (dialogChangeTheme != null)
        {
            _dialogChangeTheme = dialogChangeTheme.GetComponent<DialogChangeTheme>();
        }
    }

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// Runs each time the dialog opens. It resets the UI to the no-camera state and reloads the
    /// current player's name, email and photo; when no definition exists, the labels keep their
    /// previous text.
    /// </summary>
    void OnEnable()
    {
        isInitialized = false;
        workingPlayerId = UserPreferences.GetCurrentPlayerID();
        ShowButtonCancelPhoto(false);
        buttonSwitchCamera.SetActive(false);
        ShowGlobalButtonsOk(true);
        LoadSavedPlayerPhoto();

        PlayerDefinition pd = UserPreferences.GetPlayerDefinition(workingPlayerId);
        if (pd != null)
        {
            labelPlayerName.text = pd.GetName();
            labelPlayerEmail.text = pd.GetEmail();
        }

        isInitialized = true;
    }
    
    // Update is called once per frame
    void Update()
    {
        // We don t autorize not regular name
        string currentName = labelPlayerName.text;
        // Names of one character or fewer are not checked, so an empty or single-letter field is
        // never tinted.
        if (currentName.Length > 1)
        {
            // Validation runs on the name as it would be stored, with spaces turned into
            // underscores and '|' removed; the label text itself is left unchanged.
            string validName = currentName.Replace(" ", "_").Replace("|", string.Empty);
            if (!PlayerDefinition.IsPlayerNameValid(validName))
            {
                _isPlayerInvalid = true;
                labelPlayerName.color = new Color(0.8f,0.0f,0.0f, 1.0f);
            }
            else if (_isPlayerInvalid)
            {
                _isPlayerInvalid = false;
                labelPlayerName.color = new Color(1f, 1f, 1f, 1.0f);
            }
        }

        // The email is flagged only when it is non-empty and invalid; clearing the field restores
        // the white color.
        if (labelPlayerEmail != null && labelPlayerEmail.text.Length > 0 && !PlayerDefinition.IsEmailValid(labelPlayerEmail.text))
        {
            if (!_isEmailColorInvalid)
            {
                _isEmailColorInvalid = true;
                labelPlayerEmail.color = new Color(0.8f, 0.0f, 0.0f, 1.0f);
            }   
        }
        else if (_isEmailColorInvalid)
        {
            _isEmailColorInvalid = false;
            labelPlayerEmail.color = new Color(1f, 1f, 1f, 1.0f);
        }
    }

    /// <summary>
    /// Stores the newly selected language in user preferences whenever localization changes.
    /// </summary>
    void OnLocalize(Localization loc)
    {
        UserPreferences.SetCurrentLanguage(loc.currentLanguage);
    }

    /// <summary>
    /// One button both starts and captures. With a running preview it saves the current frame,
    /// restores the idle UI, stops the camera and reloads the saved file so the new photo is shown;
    /// otherwise it starts the preview coroutine.
    /// </summary>
    public void OnTakePhoto()
    {
        if (webCamTexture != null && webCamTexture.isPlaying)
        {
            // Save current photo
            SaveCurrentWebCamPhoto();

            // Hide things
            ShowButtonCancelPhoto(false);
            buttonSwitchCamera.SetActive(false);
            ChangeTakeAPhotoLabel(false);
            // The capture above must happen before StopWebCam, because SaveCurrentWebCamPhoto
            // reads pixels from the playing texture.
            ShowGlobalButtonsOk(true);

            // Stop current webcam
            StopWebCam();

            // Load saved photo
            LoadSavedPlayerPhoto();
        }
        else
        {
            StartCoroutine(connectingWebCam());
        }
    }

    /// <summary>
    /// Shows a connecting message for up to 10 seconds and waits 0.4 s before starting the camera.
    /// It switches the UI into capture mode only if StartWebCam returns true, and hides the message
    /// in either case.
    /// </summary>
    private IEnumerator connectingWebCam()
    {
        _mainToolBar.ShowBottomInformation(gameObject, "dialog.createPlayer.bottomLine.connetingWebCam", 10.0f, false);
        
        yield return new WaitForSeconds(0.4f);

        // Start current webcam
        if (StartWebCam())
        {
            // Display appropriate information
            ChangeTakeAPhotoLabel(true);
            ShowButtonCancelPhoto(true);
            ShowGlobalButtonsOk(false);
        }

        _mainToolBar.HideBottomInformation(gameObject);
    }

    /// <summary>
    /// Leaves capture mode without writing anything and shows the photo already on disk.
    /// </summary>
    public void OnCancelPhoto()
    {
        // Stop webcam
        StopWebCam();

        // Hide things
        ShowButtonCancelPhoto(false);
        buttonSwitchCamera.SetActive(false);
        ChangeTakeAPhotoLabel(false);
        ShowGlobalButtonsOk(true);

        // Load saved photo
        LoadSavedPlayerPhoto();
    }

    /// <summary>
    /// Order matters here. The camera is stopped and released before saving, the save reads the
    /// label values, and only then is the theme dialog's player combo rebuilt so it shows the new
    /// name and photo. If closing the top dialog leaves the toolbar's closing stack empty, the
    /// theme dialog is reopened.
    /// </summary>
    public void CloseDialog()
    {
        // Stop webcam if not stopped
        StopWebCam();
        // Dropping the texture makes the next StartWebCam create a new one.
        webCamTexture = null;

        if (IsWorkingPlayerNeedToBeSaved())
        {
            // Save player name, email and photo
            SaveWorkingPlayer();
        }

        // Update player name and photo in theme dialog
        _dialogChangeTheme.InitializePlayerCombo();
        _mainToolBar.CloseTopDialog(true);
        if (_mainToolBar.GetClosingStackSize() == 0)
        {
            _mainToolBar.OpenChangeThemeDialog();
        }
    }

    /// <summary>
    /// Writes the label values into the stored PlayerDefinition and decides whether to upload. A
    /// name equal to one of the four default player identifiers gets '_' plus a number from
    /// GlobalUtils.GetRandom(0, 1000) appended, unless that identifier is this player's own ID.
    /// </summary>
    private void SaveWorkingPlayer()
    {
        string playerName = labelPlayerName.text;
        string playerEmail = labelPlayerEmail.text;


        // Append random string for default named player to avoid having two player with same name
        if (playerName == UserPreferences.IDENTIFIER_PLAYER_0 && workingPlayerId != UserPreferences.IDENTIFIER_PLAYER_0)
        {
            playerName += "_" + GlobalUtils.GetRandom(0, 1000);
        }
        if (playerName == UserPreferences.IDENTIFIER_PLAYER_1 && workingPlayerId != UserPreferences.IDENTIFIER_PLAYER_1)
        {
            playerName += "_" + GlobalUtils.GetRandom(0, 1000);
        }
        if (playerName == UserPreferences.IDENTIFIER_PLAYER_2 && workingPlayerId != UserPreferences.IDENTIFIER_PLAYER_2)
        {
            playerName += "_" + GlobalUtils.GetRandom(0, 1000);
        }
        if (playerName == UserPreferences.IDENTIFIER_PLAYER_3 && workingPlayerId != UserPreferences.IDENTIFIER_PLAYER_3)
        {
            playerName += "_" + GlobalUtils.GetRandom(0, 1000);
        }

        byte[] bytes = null;

        // pd is modified in place, and a definition must exist for workingPlayerId.
        PlayerDefinition pd = UserPreferences.GetPlayerDefinition(workingPlayerId);
        string prevName = pd.GetName();
        string prevEmail = pd.GetEmail();
        pd.SetName(playerName.Replace(" ", "_"));
        pd.SetEmail(playerEmail);
        // The country field is filled from the name of the system language enum value, cut to at
        // most 20 characters.
        string country = Application.systemLanguage.ToString();
        if (country != null)
        {
            if (country.Length > 20)
            {
                country = country.Substring(0, 20);
            }
            pd.SetCountry(country);
        }

        // The comparison runs after the new values are applied, so the stored, underscored form is
        // what counts. Typing 'Ann Lee' over a stored 'Ann_Lee' stores 'Ann_Lee' again and counts
        // as no change.
        bool isChanged = (prevName != pd.GetName() || prevEmail != pd.GetEmail());
        
        // Only a change or a new photo marks the definition as not on the server and persists it.
        // The displayed texture is attached as PNG bytes only when a photo file exists at the
        // player's path; otherwise bytes stays null.
        if (isANewWebCamPhotoTaken || isChanged)
        {
            pd.SetIsUpdatedOnServer(false);
            UserPreferences.UpdatePlayerDefinition(workingPlayerId, pd);

            // If photo have been taken, include it
            string path = GlobalUtils.GetPlayerPhotoPath(workingPlayerId);
            if (path != null && path.Length > 0 && uiTexture.mainTexture != null && FilesUtils.IsFileExists(path))
            {
                // The cast requires the displayed texture to be a Texture2D.
                Texture2D tex = (Texture2D)uiTexture.mainTexture;
                bytes = tex.EncodeToPNG();                
            }
        }

        // A new photo is always sent. A name or email change is sent only when the player's keys
        // are defined. The result comes back through OnPlayerCreatedOrUpdated.
        if (isANewWebCamPhotoTaken || (pd.IsKeysDefined() && isChanged))
        {            
            _mainToolBar.ShowBottomInformation(gameObject, "bottomLine.tryToTransmitDataToServer", 10.0f, false);
            webServerCreateUpdatePlayer = new WebServerStatsCREATE_UPDATE_PLAYER(workingPlayerId, pd, bytes, OnPlayerCreatedOrUpdated);
            webServerCreateUpdatePlayer.UpdateFromServer();
            isWaitingResultFromServer = true;
        }

        // Cleared so that a later close does not resend the same photo.
        isANewWebCamPhotoTaken = false;
    }

    /// <summary>
    /// Replaces the transmitting message with a 2-second success or failure message and ends the
    /// waiting state; the returned ID and definition are not used.
    /// </summary>
    private void OnPlayerCreatedOrUpdated(bool p_isOK, string p_playerID, PlayerDefinition p_pd)
    {        
        _mainToolBar.HideBottomInformation(gameObject);
        if (p_isOK)
        {
            _mainToolBar.ShowBottomInformation(gameObject, "bottomLine.dataSuccessfullyTransmitted", 2.0f, false);
        }
        else
        {
            _mainToolBar.ShowBottomInformation(gameObject, "bottomLine.applicationFailedToConnectToServer", 2.0f, false);
        }

        isWaitingResultFromServer = false;
    }

    /// <summary>
    /// Fades the OK button over 0.2 s. Fading out deactivates it only when the tween finishes,
    /// through DisableGlobalOk; fading in activates it at once so the fade can be seen.
    /// </summary>
    private void ShowGlobalButtonsOk(bool p_isShow)
    {
        if (buttonOk != null)
        {
            float finalValue = p_isShow ? 1.0f : 0.0f;
            UITweener uiTweener = TweenAlpha.Begin(buttonOk,  0.2f, finalValue);
            if (finalValue <= 0.01f)
            {
                uiTweener.eventReceiver = gameObject;
                uiTweener.callWhenFinished = "DisableGlobalOk";
            }
            else
            {
                buttonOk.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Public because the tween calls it by name as its finish callback.
    /// </summary>
    public void DisableGlobalOk()
    {
        buttonOk.SetActive(false);
    }

    /// <summary>
    /// Copies the current webcam frame into a temporary texture, crops a centered rectangle, scales
    /// it to PHOTO_SIZE square, writes it as a PNG to the player's photo path and destroys both
    /// temporary textures.
    /// </summary>
    private void SaveCurrentWebCamPhoto()
    {
        if (webCamTexture != null)
        {
            Color32[] originalPixels;
            originalPixels = webCamTexture.GetPixels32();

            float xSize = webCamTexture.width;
            float ySize = webCamTexture.height;
            // With the ratio from StartWebCam, the crop width equals the frame height. For
            // 640x480, 640 * 192 / 256 = 480, giving a 480x480 square at x = 320 - 240 = 80, y =
            // 0.
            float rectSize = xSize * webCamClippingRect / (float)WEBCAM_SIZE;
            float rectHeight = ySize;
            float x = Mathf.Clamp(xSize / 2.0f - rectSize / 2.0f, 0, xSize);
            float y = Mathf.Clamp(ySize / 2.0f - rectHeight / 2.0f, 0, ySize);

            Rect rect = new Rect(x, y, rectSize, rectHeight);

            Texture2D texture = new Texture2D(webCamTexture.width, webCamTexture.height, TextureFormat.ARGB32, false);
            texture.SetPixels32(originalPixels);
            texture.Apply();
            Texture2D resizedTexture = GlobalUtils.ExtractSubRectFromTexture(texture, rect, PHOTO_SIZE, PHOTO_SIZE);
            byte[] bytes = resizedTexture.EncodeToPNG();
            Destroy(texture);
            Destroy(resizedTexture);
            string path = GlobalUtils.GetPlayerPhotoPath(workingPlayerId);
            FilesUtils.WriteBytesToFile(bytes, path);

            isANewWebCamPhotoTaken = true;
        }
    }

    /// <summary>
    /// Clears the displayed texture, then asks the message dispatcher to load the photo from its
    /// absolute path; the result arrives in OnPhotoSucceedLoading or OnPhotoFailedLoading.
    /// </summary>
    private void LoadSavedPlayerPhoto()
    {
        UpdateUITexture(null);

        string path = GlobalUtils.GetPlayerPhotoPath(workingPlayerId);
        MessageDispatcher.Instance.postMessage(MessageDownloadFile.Create(new WWWIP(WWWIP.Type.TypeLocalMachineAbsolutePath, path, null), OnPhotoSucceedLoading, OnPhotoFailedLoading));
    }

    /// <summary>
    /// Starts from an empty RGB24 texture that TexturesUtils fills with the loaded content.
    /// </summary>
    protected void OnPhotoSucceedLoading(WWWIP p_wwwip)
    {
        Texture2D photoImg = new Texture2D(0, 0, TextureFormat.RGB24, false);
        photoImg.name = "player photo";
        TexturesUtils.loadContentIntoTexture(p_wwwip, photoImg);
        UpdateUITexture(photoImg);
    }

    /// <summary>
    /// When the photo cannot be loaded, the theme's default avatar is shown, or the theme's error
    /// texture if no avatar is set.
    /// </summary>
    protected void OnPhotoFailedLoading(WWWIP p_wwwip)
    {
        ThemeManager tm = ThemeManager.Instance;
        Texture finalTexture = tm.playerDefaultAvatarTexture;
        if (finalTexture == null)
        {
            finalTexture = tm.errorLoadingTexture;
        }
        UpdateUITexture(finalTexture);
    }

    private void DeleteCurrentPlayerSavedPhoto()
    {
        string path = GlobalUtils.GetPlayerPhotoPath(workingPlayerId);
        FilesUtils.DeleteFile(path);
        Debug.Log("Player photo has been deleted");
    }

    /// <summary>
    /// True shows the localized 'save photo' caption used while the preview runs; false shows the
    /// 'take a photo' caption.
    /// </summary>
    private void ChangeTakeAPhotoLabel(bool p_isDisplaySavePhoto)
    {
        if (labelTakeAPhoto != null)
        {
            if (p_isDisplaySavePhoto)
            {
                labelTakeAPhoto.text = Localization.instance.Get("dialog.createplayer.button.savePhoto");
            }
            else
            {
                labelTakeAPhoto.text = Localization.instance.Get("dialog.createplayer.button.takeAPhoto");
            }
        }
    }

    private void ShowButtonCancelPhoto(bool p_isShow)
    {
        if (cancelPhotoButton != null)
        {
            cancelPhotoButton.gameObject.SetActive(p_isShow);
        }
    }

    /// <summary>
    /// Stops a running camera and resets the clip range to WEBCAM_SIZE square and the preview quad
    /// to half that size, 128, which are the idle values.
    /// </summary>
    private void StopWebCam()
    {
        if (webCamTexture != null)
        {
            webCamTexture.Stop();
            clippingPanelForWebCam.clipRange = new Vector4(0, 0, WEBCAM_SIZE, WEBCAM_SIZE);
            uiTexture.gameObject.transform.localScale = new Vector3(WEBCAM_SIZE / 2, WEBCAM_SIZE / 2, 1);
        }
    }

    /// <summary>
    /// Advances to the next camera with wrap-around. The switch button appears, with a counter such
    /// as '1/3', only when more than one camera exists, and a playing texture is restarted on the
    /// newly selected device. With 3 cameras at index 2, the next index is 0 and the label reads
    /// '1/3'.
    /// </summary>
    private void UpdateSwithCameraButton()
    {
        if (_webCams != null)
        {
            _currentCameraIndex++;
            if (_currentCameraIndex >= _webCams.Length)
            {
                _currentCameraIndex = 0;
            }

            if (_webCams.Length > 1)
            {
                buttonSwitchCamera.SetActive(true);
                buttonSwitchCamera.GetComponentInChildren<UILabel>().text = (_currentCameraIndex + 1).ToString() + "/" + _webCams.Length;
            }
        }

        if (webCamTexture != null && webCamTexture.isPlaying)
        {
            webCamTexture.Stop();
            webCamTexture.deviceName = _webCams[_currentCameraIndex].name;
            webCamTexture.Play();
        }
    }

    /// <summary>
    /// Enumerates cameras once, creates the texture on first use and starts it. It returns true
    /// only when the texture was not already playing and uiTexture is assigned. With no cameras it
    /// shows the localized no-webcam caption and clears the list, so the next call enumerates
    /// again.
    /// </summary>
    private bool StartWebCam()
    {
        bool resultDone = false;

        if (_webCams == null)
        {
            _webCams = WebCamTexture.devices;
        }

        if (_webCams != null && _webCams.Length > 0)
        {
            // Length - 2, plus the increment in UpdateSwithCameraButton, selects the last device;
            // with a single device, -1 becomes 0.
            _currentCameraIndex = _webCams.Length - 2;
            UpdateSwithCameraButton();

            if (webCamTexture == null)
            {
                webCamTexture = new WebCamTexture(_webCams[_currentCameraIndex].name, WEBCAM_SIZE, WEBCAM_SIZE, 30);
            }

            if (!webCamTexture.isPlaying)
            {
                webCamTexture.Play();
                if (uiTexture != null)
                {
                    // The ratio is known only once the camera is playing; otherwise the previous
                    // webCamClippingRect is kept.
                    if (webCamTexture.isPlaying)
                    {
                        webCamClippingRect = (float)WEBCAM_SIZE * (float)webCamTexture.height / (float)webCamTexture.width;
                    }

                    // The clip area and quad become WEBCAM_SIZE wide and webCamClippingRect tall,
                    // keeping the camera's aspect ratio, e.g. 256 by 192 for a 640x480 feed.
                    clippingPanelForWebCam.clipRange = new Vector4(0, 0, webCamClippingRect, webCamClippingRect);
                    uiTexture.gameObject.transform.localScale = new Vector3(WEBCAM_SIZE, webCamClippingRect, 1);
                    UpdateUITexture(webCamTexture);
                    resultDone = true;
                }
            }
        }
        else
        {
            labelTakeAPhoto.text = Localization.instance.Get("dialog.createplayer.button.takeAPhoto.nowebcam");
            _webCams = null;
        }

        return resultDone;
    }

    private void UpdateUITexture(Texture p_tex)
    {
        if (uiTexture != null)
        {
            uiTexture.mainTexture = p_tex;
        }
    }

    /// <summary>
    /// Reports a save needed in three cases: the underscored name is non-empty, differs from both
    /// the stored name and the player ID, and is valid; the email is non-empty, changed and valid;
    /// or a new photo was taken. An invalid edit alone is therefore dropped on close.
    /// </summary>
    private bool IsWorkingPlayerNeedToBeSaved()
    {
        bool result = false;

        if (workingPlayerId != null && isInitialized)
        {
            PlayerDefinition pd = UserPreferences.GetPlayerDefinition(workingPlayerId);

            // Name or email have been modified
            string optionalName = labelPlayerName.text.Replace(" ", "_");
            string optionalEmail = labelPlayerEmail.text;
            if ((optionalName.Length > 0 && optionalName != pd.GetName() && optionalName != workingPlayerId && PlayerDefinition.IsPlayerNameValid(optionalName))
                || (optionalEmail.Length > 0 && optionalEmail != pd.GetEmail() && PlayerDefinition.IsEmailValid(optionalEmail))
                || isANewWebCamPhotoTaken)
            {
                // When a save is needed but the name label is empty, the label is filled with the
                // player ID minus its underscores, so SaveWorkingPlayer has a name to store.
                if (labelPlayerName.text == null || labelPlayerName.text == string.Empty)
                {
                    labelPlayerName.text = workingPlayerId.Replace("_", string.Empty);
                }

                result = true;
            }
        }

        return result;
    }
}
