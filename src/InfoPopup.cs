/*
 * Shows info for a board object and pauses the game timer if opened during play. On close it
 * resumes the timer when this is the last open popup, rechecks burning during play, and closes.
 */
using UnityEngine;

public class InfoPopup : MonoBehaviour 
{
	public InfoBlock info;
	
	void Start()
	{
		if (MainViewManager.Instance.gameView.activeSelf)
			GameController.Instance.StopTimer();
	}
	
    public void InitializePopup(BaseObject obj)
    {
        info.InitializeInfoBlock(obj.GetName(), obj, obj.GetInfo());
    }
	
	public void OnCloseEvent()
	{
		if (MainViewManager.Instance.gameView.activeSelf && PopupStack.PopupsOpenCount() <= 1)
			GameController.Instance.StartTimer();
			
		if (MainViewManager.Instance.gameView.activeSelf)
			GameController.Instance.CheckBurn();
		
		PopupStack.Instance.ClosePopup();
	}
}
