using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ShopScratch
{
    readonly ITestOutputHelper output;
    public ShopScratch(ITestOutputHelper output) { this.output = output; }

    [Fact]
    public void Scratch()
    {
        using (Play play = new Play())
        {

            for (int l = 1; l < 9; l++) LevelStateManager.Instance.SetState(l, NodeState.PASSED);
            LevelStateManager.Instance.SetState(9, NodeState.OPEN);
            PlayerPrefs.Save();
            play.Start();
            play.Do("call MainScreenView.OnPlayEvent");
            output.WriteLine("tap:" + play.Do("tap Node 9"));
            GameObject n = GameConsole.Find("Node 9");
            output.WriteLine(n.GetComponent<LevelMapNode>().State + " " + n.activeInHierarchy + " " + LevelStateManager.Instance.GetLevelState(9));
            output.WriteLine(play.Do("show"));
            play.Do("call LevelStartPopup.OnClickButton");
            play.Do("wait 3");
            output.WriteLine(play.Do("show"));
            for (int i = 0; i < 25 && GameObject.Find("saveMePopupPrefab(Clone)") == null; i++)
            {
                var tiles = Board.Instance.GetAvailableTiles();
                output.WriteLine(i + " avail " + tiles.Count + " " + GameController.Instance.currentLevelAchievments.finishLevelUnderNSteps);
                if (tiles.Count == 0) { play.Do("wait 1"); continue; }
                UICamera.Tap(tiles[0].gameObject);
                play.Do("wait 1");
            }
            output.WriteLine(play.Do("show"));
        }
    }
}
