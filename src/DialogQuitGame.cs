/*
 * Pause menu whose buttons close it through the main toolbar, then either open the layout or theme
 * dialog by message or quit the application. Escape also closes it.
 */
using UnityEngine;

public class DialogQuitGame : MonoBehaviour 
{
    public GameObject mainToolBar;
    public GameObject exitButton;

    private MainToolbarController _mainToolBar;

    private void Awake()
    {
        if (mainToolBar != null)
        {
            _mainToolBar = mainToolBar.GetComponent<MainToolbarController>();
        }
    }

    public void OnChangeLayout()
    {
        CloseDialog();
        CallFunc("OpenChangeLayoutDialog");
    }

    public void OnChangeTheme()
    {
        CloseDialog();
        CallFunc("OpenChangeThemeDialog");
    }

    public void OnQuitGame()
    {
        CloseDialog();
        Application.Quit();
    }

    /// <summary>
    /// Escape closes the dialog only once its fade-in has reached full alpha.
    /// </summary>
    public void FixedUpdate()
    {
        TweenAlpha tweenAlpha = GetComponent<TweenAlpha>();        
        if (tweenAlpha != null && tweenAlpha.alpha >= 1.0f && Input.GetKey(KeyCode.Escape))
        {
            CloseDialog();
        }
    }

    public void OnEnterSerial()
    {
        _mainToolBar.OpenRegisterDialog();
    }

    public void CloseDialog()
    {
        _mainToolBar.CloseTopDialog(true);
    }

    /// <summary>
    /// Invokes the named toolbar method with the argument false; a missing receiver is ignored, and
    /// nothing happens when the toolbar is not cached.
    /// </summary>
    private void CallFunc(string p_str)
    {
        if (_mainToolBar != null)
        {
            _mainToolBar.SendMessage(p_str, false, SendMessageOptions.DontRequireReceiver);
        }
    }
}
