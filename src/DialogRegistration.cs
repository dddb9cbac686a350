/*
 * Registration dialog. On enable it localizes its texts, opens the registration URL and runs a
 * countdown before the 'later' button fades in. A serial is accepted when its characters, each
 * counted as its code minus '0', sum to 40. Acceptance marks the app as registered with a server
 * notification pending, sends a device-only create/update request, and the request's callback
 * clears that pending flag. ShowRegistrationDialog either forces the dialog open for unregistered
 * users or retries a pending notification.
 */
using UnityEngine;
using System.Collections;

public class DialogRegistration : MonoBehaviour
{
    public GameObject timer;
    public GameObject registrationText;
    public GameObject inputSerial;
    public GameObject mainToolbar;
    public GameObject buttonBuy;
    public GameObject buttonLatter;
    public GameObject playerStatisticsEvaluator;

    private int countOfWrongCodes = 0;
    private WebServerStatsCREATE_UPDATE_PLAYER _createUpdatePlayer;

    /// <summary>
    /// A retry is made only when this instance has not yet created a request object.
    /// </summary>
    private void ShowRegistrationDialog()
    {
        if (!UserPreferences.IsRegistered())
        {
            ForceShowing();
        }
        else if (UserPreferences.IsNeedToSendRegistration()  && _createUpdatePlayer == null)
        {
            // Retry our best in case we failed to tell the WS about the registrations
            Debug.Log("Try again to let the server know about registration");
            // Null player ID, definition and photo, so only device data is sent.
            _createUpdatePlayer = new WebServerStatsCREATE_UPDATE_PLAYER(null, null, null, OnCreateUpdatePlayerDone);
            _createUpdatePlayer.UpdateFromServer_DeviceOnly();
        }
    }

    public void ForceShowing()
    {
        mainToolbar.GetComponent<MainToolbarController>().OpenRegisterDialog();
    }

    public void OnEnable()
    {
        registrationText.GetComponent<UILabel>().text = Localization.instance.Get("dialog.registration.description");
        string textKey = "dialog.registration.description_Desktop";
        buttonBuy.GetComponentInChildren<UILabel>().text = Localization.instance.Get(textKey);

        Application.OpenURL(GlobalUtils.PAYPAL_REGISTRATION_URL);

        StartCoroutine(DelayTimer());
    }

    private void OnDisable()
    {

    }

    // Wait few seconds before letting the player access the serial indicator field
    private IEnumerator DelayTimer()
    {
        // Hidden until the countdown ends.
        buttonLatter.SetActive(false);

        UILabel l_timer = timer.GetComponentInChildren<UILabel>();
        // The time starts at 2 and the loop ends when it falls to 1, so for about one second the
        // label shows only '1' (e.g. 1.98 truncates to 1) before being cleared.
        float l_timeToWait = 2.0f;
        int l_lastShown = 0;

        while (true)
        {
            l_timeToWait -= Time.deltaTime;
            if (l_timeToWait > 1.0f)
            {
                int l_currentShown = (int)l_timeToWait;
                if (l_currentShown != l_lastShown)
                {
                    l_lastShown = l_currentShown;
                    l_timer.text = l_currentShown.ToString();
                }
            }
            else
            {
                l_timer.text = string.Empty;
                break;
            }

            yield return 0;
        }

        buttonLatter.SetActive(true);
        TweenAlpha.Begin(buttonLatter, 0.3f, 1);
    }

    public bool IsSerialValid()
    {
        bool done = false;

        string serial = inputSerial.GetComponent<UIInput>().text;
        if (serial != null)
        {
            int length = serial.Length;
            // Only lengths from 2 to 39 are checked.
            if (length > 1 && length < 40)
            {
                char minusZero = '0';
                int result = 0;
                // Digits add their face value, while other characters add their code offset from
                // '0', which can be larger or negative. For example, '99994' gives 9+9+9+9+4 = 40
                // and is accepted.
                for (int i = 0, imax = serial.Length; i < imax; ++i)
                    result += (serial[i] - minusZero);

                if (result == 40)
                {
                    // IsSerialValid has side effects: a passing check persists the registration
                    // immediately.
                    UserPreferences.SetIsRegistered();
                    UserPreferences.SetNeedToSendRegistration(true); // It will redy to send it to the server at the opening of the application
                    done = true;
                }
            }
        }

        return done;
    }

    public void OnButtonValidate()
    {
        MainToolbarController l_MainToolbarController = mainToolbar.GetComponent<MainToolbarController>();

        if (!IsSerialValid())
        {
            // Post-increment: the first two failures show an alert and the third closes the
            // dialog. The counter is not reset while this instance exists.
            if (countOfWrongCodes++ < 2)
            {
                l_MainToolbarController.ShowMessageBox(MainToolbarController.MessageBoxType.TYPE_ALERT, "dialog.registration.wrongCode", null);
            }
            else
            {
                CloseWindow();
            }
        }
        else if (UserPreferences.IsRegistered())
        {
            // Notifies the server and shows the thanks alert at once; the alert's close handler
            // checks whether the server call has finished yet.
            _createUpdatePlayer = new WebServerStatsCREATE_UPDATE_PLAYER(null, null, null, OnCreateUpdatePlayerDone);
            _createUpdatePlayer.UpdateFromServer_DeviceOnly();
            l_MainToolbarController.ShowMessageBox(MainToolbarController.MessageBoxType.TYPE_ALERT, "dialog.registration.thanks", OnMessageBoxThanksClosed);
        }
    }

    public void OnButtonBuy()
    {
        Application.OpenURL(GlobalUtils.PAYPAL_REGISTRATION_URL);
    }

    public void OnButtonLatter()
    {
        CloseWindow();
    }

    /// <summary>
    /// Clears the pending flag whether or not the request succeeded.
    /// </summary>
    private void OnCreateUpdatePlayerDone(bool p_isOk, string p_playerID, PlayerDefinition p_playerDefinition)
    {
        UserPreferences.SetNeedToSendRegistration(false);
    }
    
    /// <summary>
    /// If the server callback has not yet cleared the pending flag, the dialog waits 2 seconds
    /// before closing; otherwise it closes at once.
    /// </summary>
    private void OnMessageBoxThanksClosed(bool value)
    {
        if (UserPreferences.IsNeedToSendRegistration())
        {
            StartCoroutine(DelayQuit(2));
        }
        else
        {
            CloseWindow();
        }
    }

    private IEnumerator DelayQuit(int p_seconds)
    {
        yield return new WaitForSeconds(p_seconds);
        CloseWindow();
    }

    private void CloseWindow()
    {
        MainToolbarController l_MainToolbarController = mainToolbar.GetComponent<MainToolbarController>();
        l_MainToolbarController.CloseTopDialog(true);
    }
}
