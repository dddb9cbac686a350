/*
 * Information dialog that shows the game title with the version from UserPreferences and opens the
 * registration dialog. It offers a restore button only while the UnibillScript object is active in
 * the hierarchy, and that button's caption then reports whether the restore succeeded.
 */
using UnityEngine;

public class DialogInformations : MonoBehaviour 
{
    public GameObject mainToolBar;
    public UILabel version;
    public GameObject closeButton;
    public GameObject restoreButton;
    public UnibillScript unibillScript;

    private MainToolbarController _mainToolBar;

    void Awake()
    {
        if (mainToolBar != null)
        {
            _mainToolBar = mainToolBar.GetComponent<MainToolbarController>();
        }

        version.text = "Mahjong In Poculis v" + UserPreferences.GetVersion();
        restoreButton.SetActive(false);
    }

    public void OnEnterSerial()
    {
        _mainToolBar.OpenRegisterDialog();
    }

    public void CloseDialog()
    {
        // Hidden on close and shown again in OnEnable.
        closeButton.SetActive(false);
        _mainToolBar.CloseTopDialog(true);
    }

    public void OnEnable()
    {
        closeButton.SetActive(true);
        restoreButton.SetActive(unibillScript.gameObject.activeInHierarchy);
    }

    public void OnRestoreItem()
    {
        unibillScript.Restore(OnRestoreItemCallback);
    }

    void OnRestoreItemCallback(bool p_isRestored)
    {
        restoreButton.GetComponentInChildren<UILabel>().text = p_isRestored ? "Restore successful" : "Restore failed";
    }
}
