/*
 * Five-page tutorial. SetCurrentPage clamps the index to 0..4, fades the previous and next
 * buttons, and switches the description's localization key. Index 2 asks the game to highlight
 * border tiles, and index 1 runs a coroutine that triggers the toolbar's advice every 2 seconds.
 * Leaving those pages, or closing the dialog, undoes both.
 */
using UnityEngine;
using System.Collections;

public class DialogTutorial : MonoBehaviour 
{
	public GameObject mainToolBar;

	private MainToolbarController _mainToolBar;

	public GameObject labelDescription;
	public GameObject labelPageIndicator;

	public GameObject buttonPrevious;
	public GameObject buttonNext;

	private int currentPage = 0;
	
	public void Awake()
	{
		if (mainToolBar != null)
		{
			_mainToolBar = mainToolBar.GetComponent<MainToolbarController>();
		}
	}

	public void OnDialogOpening()
	{
		SetCurrentPage(0);
	}

	private void SetCurrentPage(int index)
	{
		// Out-of-range requests stick at the ends, so pressing next on the last page just
		// redisplays it.
		if(index > 4) index = 4;
		if(index < 0) index = 0;
		
		currentPage = index;
		
		// The button is reactivated before fading so one hidden at an end page can fade back in;
		// at page 0 the fade to 0 finishes by deactivating it through DisableButtonPrevious.
		buttonPrevious.SetActive(true);
		TweenAlpha previousTween = TweenAlpha.Begin(buttonPrevious, 0.3f, currentPage > 0 ? 1 : 0);
		if(currentPage == 0)
		{
			previousTween.eventReceiver = gameObject;
			previousTween.callWhenFinished = "DisableButtonPrevious";
		}
		
		buttonNext.SetActive(true);
		TweenAlpha nextTween = TweenAlpha.Begin(buttonNext, 0.3f, currentPage < 4 ? 1 : 0);
		if(currentPage == 4)
		{
			nextTween.eventReceiver = gameObject;
			nextTween.callWhenFinished = "DisableButtonNext";
		}
		
		UpdateLabels();
	}

	private void DisableButtonPrevious()
	{
		buttonPrevious.SetActive(false);
	}

	private void DisableButtonNext()
	{
		buttonNext.SetActive(false);
	}

	public void NextTutorialPage()
	{
		SetCurrentPage(currentPage + 1);
	}

	public void PrevTutorialPage()
	{
		SetCurrentPage(currentPage - 1);
	}

	public void UpdateLabels()
	{
		// Shows the page as 1-based out of five, e.g. index 2 shows '3/5'.
		labelPageIndicator.GetComponent<UILabel>().text = (currentPage + 1) + "/5";

		UILocalize L = labelDescription.GetComponent<UILocalize>();
		switch (currentPage)
		{
		case 0: L.key = "dialog.tutorial.page1.label"; break;
		case 1: L.key = "dialog.tutorial.page2.label"; break;
		case 2: L.key = "dialog.tutorial.page3.label"; break;
		case 3: L.key = "dialog.tutorial.page4.label"; break;
		case 4: L.key = "dialog.tutorial.page5.label"; break;
		}
		L.Localize();

		if (currentPage == 2)
		{
			MessageDispatcher.Instance.postMessage(MessageMahjongGameHighlightBorderTiles.Create(true));
		}
		else
		{
			MessageDispatcher.Instance.postMessage(MessageMahjongGameHighlightBorderTiles.Create(false));
		}

		if (currentPage == 1)
		{
			// Stopping before starting means repeated visits to index 1 never run two loops; the
			// string form is needed for StopCoroutine by name to stop it.
			StopCoroutine("ShowAdvices");
			StartCoroutine("ShowAdvices");
		}
		else
		{
			StopCoroutine("ShowAdvices");
		}
	}

	/// <summary>
	/// Loops until it is stopped by name.
	/// </summary>
	private IEnumerator ShowAdvices()
	{
		while (true)
		{
			_mainToolBar.OnButtonAdvice();
			yield return new WaitForSeconds(2.0f);
		}
	}
	
	public void CloseDialog()
	{
		StopCoroutine("ShowAdvices");
		MessageDispatcher.Instance.postMessage(MessageMahjongGameHighlightBorderTiles.Create(false));
		_mainToolBar.CloseTopDialog(true);
	}
}
