/*
 * Shows the end-of-game screen: a label with the stars and achievements still left, a portrait for
 * the current character, and buttons to return to the level map or share the result. A sound plays
 * when it opens from the level-complete view.
 */
using UnityEngine;

public class AllLevelsCompletedView : BaseView 
{
	
	public UILabel todoThingsLabel;
	public AudioSource allLevelCompletedAudio;
	public System.Collections.Generic.List<GameObject> characterList = new System.Collections.Generic.List<GameObject>();

    protected override void PrefillView()
    {
        base.PrefillView();
        if (MainViewManager.Instance.previousView == MainViewManager.Instance.levelCompleteView ||
            MainViewManager.Instance.currentView == MainViewManager.Instance.levelCompleteView)
        {
            allLevelCompletedAudio.PlayEffect(true);
        }
    }
	
	void OnEnable()
	{
		base.OnEnable();
        var starsRemain = LevelStateManager.Instance.StarsRemaining();
		todoThingsLabel.text = string.Format(Localization.Get("lbl_allgame_comple_gain"), starsRemain, AchievementsManager.Instance.UnachievedAchievementAmount());
		
		ShowCharacter(false);
		
		string charWorkName = PlayersController.Instance.CurrentCharacter.characterData.workName;
		
		// Picks the first digit 1 to 6 found in the character's work name, so a name containing
		// "3" activates characterList[2]; with no digit found, the first portrait is the fallback,
		// so the list needs six entries.
		for(int i = 1; i <= 6; i +=1){
			if(charWorkName.Contains(i.ToString())){
				characterList[i-1].SetActive(true);
				return;
			}
		}
		
		characterList[0].SetActive(true);
	}
	
	private void ShowCharacter(bool show){
		foreach(GameObject go in characterList){
			go.SetActive(show);
		}
	}
	
	public void OnGreatButton()
	{
		MainViewManager.Instance.OnLevelsViewEvent();
	}
	
	public void OnShareButton()
	{
        FacebookController.Instance.ShareAllLevelsCompleted(LevelStateManager.Instance.levelsAmount);
	}
}
