/*
 * Each time the level map opens, shows an interstitial ad unless a scene is loading, then
 * broadcasts LevelViewOpen.
 */
using UnityEngine;

public class LevelsView : BaseView
{
    protected override void OnEnable()
    {
        base.OnEnable();
        
        if (!Application.isLoadingLevel)
        {
            ChartboostManager.Instance.ShowInterstitial();
        }
        Messenger.Broadcast("LevelViewOpen");
    }
}
