/*
 * Tabbed info popup with three views, one shown at a time. It pauses the game timer if opened
 * during play. On close it resumes the timer only when this is the last open popup, then shows the
 * linked start-goals popup if one was set.
 */
using UnityEngine;

public class InfoPlayerPopup : MonoBehaviour 
{
	public GameObject view1;
	public GameObject view2;
	public GameObject view3;
	
	StartGoalsPopup startGoalsPopup;
	
	void Start()
	{
		if (MainViewManager.Instance.gameView.activeSelf)
			GameController.Instance.StopTimer();
	}
	
	public void Initialize(StartGoalsPopup startPopup)
	{
		startGoalsPopup = startPopup;
	}
	
	void CloseAllViews()
	{
		view1.SetActive(false);
		view2.SetActive(false);
		view3.SetActive(false);
	}
	
	public void OnFirstViewEvent()
	{
		CloseAllViews();
		view1.SetActive(true);
	}
	
	public void OnSecondViewEvent()
	{
		CloseAllViews();
		view2.SetActive(true);
	}
	
	public void OnThirdViewEvent()
	{
		CloseAllViews();
		view3.SetActive(true);
	}
	
	public void OnCloseEvent()
	{
		if (MainViewManager.Instance.gameView.activeSelf && PopupStack.PopupsOpenCount() <= 1)
			GameController.Instance.StartTimer();
		
		if(startGoalsPopup != null)
			startGoalsPopup.ShowPopup();
		
		PopupStack.Instance.ClosePopup();
	}
}
