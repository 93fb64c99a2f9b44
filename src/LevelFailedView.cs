/*
 * Shows the level-failed screen. Initialize stores the level's targets and the player's results
 * and builds one goal widget for each goal type, laid out in a row under childForGoals; the
 * buttons reopen the level's start popup or return to the map. Goal widgets stay until ClearGoals,
 * which runs on the GameStarted message or the menu button, so goalCounter and the goals list
 * reset only there.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelFailedView : BaseView
{
    public UILabel levelLabel;
    public UILabel energyLabel;
    public GameObject childForGoals;
    public UILabel time_movesStringLabel;
    public UILabel time_movesResultLabel;
    public GameObject goalPrefab;
    public Sprite burn;
    public Sprite makeNmoves;
    public Sprite nPoints;
    public AudioSource startEffect;
    public GameObject levelStartPopup;

    private LevelData levelData;
    private LevelData levelAchivments;
    private float goalSpace = 180;
    private int goalCounter = 0;
    private List<GameObject> goals = new List<GameObject>();

    protected override void OnEnable()
    {
        base.OnEnable();
        Messenger.AddListener("GameStarted", OnClearGoals);
        var uiTable = childForGoals.GetComponent<UITable>();
        if (uiTable != null)
        {
            uiTable.Reposition();
        }
        // The first enable can come before Initialize, so the analytics failure event, with the
        // points earned, is sent only once level data and results both exist.
        if (levelData == null || GameController.Instance.currentLevelAchievments == null)
        {
            return;
        }
        GameAnalyticsManager.Instance.SubmitProgressEvent(levelData.id, GameAnalyticsSDK.GA_Progression.GAProgressionStatus.GAProgressionStatusFail,
            GameController.Instance.currentLevelAchievments.earnNPoints);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener("GameStarted", OnClearGoals);
    }

    private void OnClearGoals()
    {
        ClearGoals();
    }

    public void Initialize(LevelData data, LevelData achivments)
    {
        levelData = data;
        levelAchivments = achivments;
        VisualizeData();
		
		RateUsAlertManager.Instance.CheckRateUs(levelData.id);
    }

    private void VisualizeData()
    {
        levelLabel.text = string.Format(Localization.Get("lbl_failed_level"), levelData.id);

        // Goal widgets are created in a fixed order (burned lines, points, moves, then each object
        // condition), and each shows what was left: a 500-point target with 320 earned shows 180,
        // clamped between 0 and the target.
        if (levelData.burnNLines > 0)
        {
            GameObject goal = InstantiateLocal();
            goal.GetComponent<GoalWithoutCheckVisualize>().InitializeGoal(Mathf.Clamp(levelData.burnNLines - levelAchivments.burnNLines, 0,
                levelData.burnNLines),
                burn.name);
            goalCounter++;
        }
        if (levelData.earnNPoints > 0)
        {
            GameObject goal = InstantiateLocal();
            goal.GetComponent<GoalWithoutCheckVisualize>().InitializeGoal(Mathf.Clamp(levelData.earnNPoints - levelAchivments.earnNPoints, 0,
                levelData.earnNPoints), nPoints.name);            
            goalCounter++;
        }
        if (levelData.makeNSteps > 0)
        {
            GameObject goal = InstantiateLocal();
            goal.GetComponent<GoalWithoutCheckVisualize>().InitializeGoal(Mathf.Clamp(levelData.makeNSteps - levelAchivments.makeNSteps, 0,
                levelData.makeNSteps), makeNmoves.name);            
            goalCounter++;
        }

        // Object conditions are read by index from both the level data and the results, so both
        // lists need matching order and length.
        for (int i = 0; i < levelData.objectsCondition.Count; i++)
        {
            GameObject goal = InstantiateLocal();
			BaseObject obj = ObjectManager.Instance.GetBaseObjectByName(levelAchivments.objectsCondition[i].name);
            goal.GetComponent<GoalWithoutCheckVisualize>().InitializeGoal(Mathf.Clamp(levelData.objectsCondition[i].amount - levelAchivments.objectsCondition[i].amount, 0, levelData.objectsCondition[i].amount),
                obj.iconMini.spriteName);
            goalCounter++;
        }

        // A time limit takes precedence over a move limit; with neither, the labels keep their
        // previous text.
        if (levelData.finishLevelUnderNSeconds > 0)
        {
            time_movesStringLabel.text = Localization.Get("lbl_failed_time");
            time_movesResultLabel.text = levelData.finishLevelUnderNSeconds.ToString();
        }
        else if (levelData.finishLevelUnderNSteps > 0)
        {
            time_movesStringLabel.text = Localization.Get("lbl_failed_moves");
            time_movesResultLabel.text = levelData.finishLevelUnderNSteps.ToString();
        }

    }

    private GameObject InstantiateLocal()
    {
        GameObject newObject = (GameObject)Instantiate(goalPrefab);
        newObject.transform.parent = childForGoals.transform;
		// Each new widget sits 180 units right of the last, offset by the prefab's position: the
		// first four go at x -170, 10, 190 and 370 plus that offset, since goalCounter is raised
		// only after creation.
		newObject.transform.localPosition = goalPrefab.transform.position + new Vector3(-170 + goalSpace * goalCounter, 50, 0);
        newObject.transform.localScale = childForGoals.transform.localScale;
        newObject.transform.localRotation = Quaternion.identity;
        goals.Add(newObject);
        return newObject;
    }

    public void OnReloadEvent()
    {
        // Reopens the start popup for this view's level, but only when the game controller still
        // holds level data and the popup reference is set.
        if (GameController.Instance.levelData != null)
        {
            if (levelStartPopup != null)
            {
                PopupStack.Instance.OpenLevelStartPopup(levelData);
            }
        }
    }

    public void OnMenuLoadEvent()
    {
        MainViewManager.Instance.OnLevelsViewEvent();
        // Unlike the completed screen, the map is centred on the failed level itself.
        MainViewManager.Instance.LevelMapPosition(levelData.id);
        ClearGoals();
    }

    private void ClearGoals()
    {
        // Resetting goalCounter puts the next layout back at the first slot.
        goalCounter = 0;
        foreach (var g in goals)
        {
            DestroyImmediate(g);
        }
        goals.Clear();
    }

    protected override void PrefillView()
    {
        base.PrefillView();
        if (MainViewManager.Instance.previousView == MainViewManager.Instance.gameView ||
            MainViewManager.Instance.currentView == MainViewManager.Instance.gameView)
        {
            startEffect.PlayEffect(true);
        }
    }
}
