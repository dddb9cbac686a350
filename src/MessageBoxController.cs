/*
 * Serves as one reusable modal box. Each Show method sets a localized title from a fixed key and
 * the body from the caller's key, picks which of four buttons are visible, and stores one
 * callback. The buttons pop the toolbar's top dialog, then hand true or false to the callback and
 * clear it. MainToolbarController.ShowMessageBox opens the panel itself.
 */
using System;
using UnityEngine;

[AddComponentMenu("Game/UI/Message Box Container")]
public class MessageBoxController : MonoBehaviour {
	// Controller.
	public GameObject mainToolBar;
	/// <summary>
	/// Resolved in Awake from mainToolBar; both button handlers use it to pop the dialog stack.
	/// </summary>
	private MainToolbarController    _mainToolBar;
	
    // Public properties set from inspector.
    public UILabel               title;
    public UILabel               body;
    public GameObject            okButton;
    public GameObject            noButton;
    public GameObject            okButtonMiddle;
    public GameObject            cancelButtonMiddle;
    
    private Action<bool>         callback = null;

	private void Awake() {
		if(mainToolBar != null) {
			_mainToolBar  = mainToolBar.GetComponent<MainToolbarController>();
		}
		
		if(okButton != null) {
			// The side and middle OK buttons both answer yes, and No and middle Cancel both answer
			// no.
			UIEventListener.Get(okButton    ).onClick = OnButtonYes;
		}
		if(noButton != null) {
			UIEventListener.Get(noButton    ).onClick = OnButtonNo;
		}
		if(okButtonMiddle != null) {
			UIEventListener.Get(okButtonMiddle    ).onClick = OnButtonYes;
		}
		if(cancelButtonMiddle != null) {
			UIEventListener.Get(cancelButtonMiddle    ).onClick = OnButtonNo;
		}
	}
 
    public void ShowInfoDialog(string p_strToLocalize, Action<bool> p_callback) {
		// Info and alert show only the middle OK, question shows OK and No, and in-progress shows
		// only the middle Cancel, which answers false.
		Show("dialog.title.info", p_strToLocalize, false, false, true, false);
        this.callback = p_callback;
    }
    
    public void ShowAlertDialog(string p_strToLocalize, Action<bool> p_callback) {
        Show("dialog.title.alert", p_strToLocalize, false, false, true, false);
        this.callback = p_callback;
    }

    public void ShowQuestionDialog(string p_strToLocalize, Action<bool> p_callback) {
        Show("dialog.title.question", p_strToLocalize, true, true, false, false);
        this.callback = p_callback;
    }
	
    public void ShowInProgressDialog(string p_strToLocalize, Action<bool> p_callback) {
        Show("dialog.title.inprogress", p_strToLocalize, false, false, false, true);
        this.callback = p_callback;
    }
	
    private void OnButtonYes(GameObject go) {
		// The dialog is popped before the callback runs, so anything the callback opens lands on
		// top of the remaining stack.
		_mainToolBar.CloseTopDialog(true);
		UICamera.selectedObject = null;
        if(callback != null) {
            // The field is cleared before the call, so a callback that opens a new box keeps its
            // new callback, and a second click finds none.
            Action<bool> l_callback = callback;
            callback = null;
            l_callback(true);
        }
    }
 
    private void OnButtonNo(GameObject go) {
		_mainToolBar.CloseTopDialog(true);
		UICamera.selectedObject = null;
        if(callback != null) {
            Action<bool> l_callback = callback;
            callback = null;
            l_callback(false);
        }
    }
 
    public void Show(string titleText, string bodyText, bool isShowOk, bool isShowNo, bool isShowOkMiddle, bool isShowCancelMiddle) {
        NGUITools.SetActive(noButton, isShowNo);
        NGUITools.SetActive(okButton, isShowOk);
        NGUITools.SetActive(okButtonMiddle, isShowOkMiddle);
        NGUITools.SetActive(cancelButtonMiddle, isShowCancelMiddle);
        title.text  = Localization.instance.Get(titleText);
        body.text   = Localization.instance.Get(bodyText);
		// Clears NGUI's selected object so no button stays selected between openings.
		UICamera.selectedObject = null;
    }
}
