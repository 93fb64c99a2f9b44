/*
 * Reports a failed level by listing each goal the level set beside the player's progress, stacking
 * the goal widgets vertically under a container. It then offers either a retry, which costs the
 * level's energy, or a return to the level list. InitializePopup stores both LevelData objects and
 * builds the list, and it must run before any handler.
 */
using UnityEngine;
using System;

public class LevelFailedPopup : MonoBehaviour
{
    private LevelData levelData;
    private LevelData levelAchivments;
    public UILabel levelLabel;
    public UILabel energyLabel;

    public GameObject childForGoals;

    public GameObject goalPrefab;

    public Sprite burn;
    public Sprite makeNmoves;
    public Sprite underNSteps;
    public Sprite time;
    public Sprite nPoints;

    float goalSpace = 180f;
    /// <summary>
    /// Counts the goal widgets placed so far. InstantiateLocal uses it for the vertical offset, so
    /// each creation must be followed by an increment.
    /// </summary>
    int goalCounter = 0;
    public void InitializePopup(LevelData data, LevelData achivments)
    {
        levelData = data;
        levelAchivments = achivments;
        VisualizeData();
    }

    void VisualizeData()
    {
        levelLabel.text = String.Format(Localization.Get("lbl_failed_level"), levelData.id);
        energyLabel.text = levelData.energy.ToString();

        if (levelData.burnNLines > 0)
        {
            GameObject obj = InstantiateLocal();
            obj.GetComponent<GoalVisualize>().InitializeGoal(levelAchivments.burnNLines, levelData.burnNLines, burn.name, false);
            goalCounter++;
        }
        if (levelData.earnNPoints > 0)
        {
            GameObject obj = InstantiateLocal();
            obj.GetComponent<GoalVisualize>().InitializeGoal(levelAchivments.earnNPoints, levelData.earnNPoints, nPoints.name, false);
            goalCounter++;
        }
        if (levelData.makeNSteps > 0)
        {
            GameObject obj = InstantiateLocal();
            obj.GetComponent<GoalVisualize>().InitializeGoal(levelAchivments.makeNSteps, levelData.makeNSteps, makeNmoves.name, false);
            goalCounter++;
        }

        // Entries are matched by index, so the achievements list needs at least as many
        // objectsCondition entries as the level has. The icon is looked up by the achieved entry's
        // name.
        for (int i = 0; i < levelData.objectsCondition.Count; i++)
        {
            GameObject obj = InstantiateLocal();
            BaseObject bObj = ObjectManager.Instance.GetBaseObjectByName(levelAchivments.objectsCondition[i].name);
            obj.GetComponent<GoalVisualize>().InitializeGoal(levelAchivments.objectsCondition[i].amount, levelData.objectsCondition[i].amount, bObj.iconMini.spriteName, false);
            goalCounter++;
        }
    }

    GameObject InstantiateLocal()
    {
        GameObject obj = (GameObject)Instantiate(goalPrefab);
        obj.transform.parent = childForGoals.transform;
        // Moves down from the prefab's position by goalSpace for each earlier goal, so the third
        // goal (counter 2) sits 360 units lower.
        obj.transform.localPosition = goalPrefab.transform.position - new Vector3(0, goalSpace * goalCounter, 0);
        obj.transform.localScale = childForGoals.transform.localScale;

        return obj;
    }

    public void OnReloadEvent()
    {
        // A retry needs energy at least equal to the level's cost. With 3 energy and a cost of 5,
        // the refill popup opens instead.
        if (EnergySystem.Instance.currentEnergy - levelData.energy < 0)
        {
            EnergySystem.Instance.ShowRefillPopup();
        }
        else
        {
            PopupStack.Instance.ClosePopup();
            GameController.Instance.LoadLevel(levelData.id);
            EnergySystem.Instance.currentEnergy -= levelData.energy;
        }
    }

    public void OnMenuLoadEvent()
    { 
        PopupStack.Instance.ClosePopup();
        MainViewManager.Instance.OnLevelsViewEvent();
    }
}
