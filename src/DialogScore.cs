/*
 * Score dialog whose only action closes it as the top dialog of the main toolbar, which must be
 * assigned before CloseDialog is called.
 */
using UnityEngine;

public class DialogScore : MonoBehaviour 
{
    public GameObject mainToolBar;

    private MainToolbarController _mainToolBar;

    private void Awake()
    {
        if (mainToolBar != null)
        {
            _mainToolBar = mainToolBar.GetComponent<MainToolbarController>();
        }
    }

    public void CloseDialog()
    {
        _mainToolBar.CloseTopDialog(true);
    }
}
