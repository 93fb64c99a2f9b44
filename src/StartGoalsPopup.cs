/*
 * Shows the level's goals at the start of a level and then dismisses itself. Start stops the game
 * timer when the game view is active, starts the fade coroutine and plays the landing. Update
 * closes the popup once it has spent delayCloseTime on top of the popup stack. Disabling the popup
 * calls GameController.OnAnimationStartLevel and broadcasts GoalsClose.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class StartGoalsPopup : MonoBehaviour {

	LevelData levelData;

	public GameObject childForGoals;
	public GameObject goalPrefab;
    private float goalSpace = 170;

	public Sprite burn;
	public Sprite makeNmoves;
	public Sprite nPoints;
    public AudioSource startGameEffect;

	int goalCounter = 0;

	float curTime = 0;
	public float delayCloseTime = 3.5f;
	public float fadeTime = 0.5f;
	
	void Start ()
	{
		if (MainViewManager.Instance.gameView.activeSelf)
		{
			GameController.Instance.StopTimer();
		}

	    var isTutorial = false;
        if (!isTutorial)
            ShowPopup();

        PlanetEnvironment.Instance.PlayLanding();
	}

    public void ShowPopup()
    {
        // The fade starts fadeTime before the close: with the defaults it begins at 3.0 s and ends
        // at 3.5 s, when Update closes the popup.
        StartCoroutine(StartGoalsShow(delayCloseTime - fadeTime));
    }

	IEnumerator StartGoalsShow(float delay)
	{
        // This wait uses game time, but Update's counter grows only while this popup is on top, so
        // the two drift apart if another popup covers it.
        float time = Time.time + delay;

		while (Time.time < time) {
			yield return null;
		}
		TweenAlpha ta = TweenAlpha.Begin(gameObject, fadeTime, 0);
		ta.method = UITweener.Method.EaseOut;
	}
	
	void Update ()
	{
		if((gameObject == PopupStack.CurrentPopup) )
		{
			curTime += Time.deltaTime;
			if(  curTime >= delayCloseTime)
			{
				PopupStack.Instance.ClosePopup();
			}
		}
	}

    public void ScaledOut()
    {
        SoundExtensions.PlayEffect(startGameEffect, true);
    }

	public void InitializePopup(LevelData data)
	{
		this.levelData = data;
		VisualizeData();
	}

	private void VisualizeData()
	{
		if (levelData.burnNLines>0)
		{
			GameObject g = InstantiateLocal();
			g.GetComponent<StartGoal>().InitializeGoal(levelData.burnNLines,burn.name, Localization.Get("lbl_action_line_burn"));
			goalCounter++;
		}
		
		if (levelData.earnNPoints>0)
		{
			GameObject g = InstantiateLocal();
			g.GetComponent<StartGoal>().InitializeGoal(levelData.earnNPoints,nPoints.name,string.Empty);
			goalCounter++;
		}
		
		if (levelData.makeNSteps>0)
		{
			GameObject g = InstantiateLocal();
			g.GetComponent<StartGoal>().InitializeGoal(levelData.makeNSteps,makeNmoves.name,string.Empty);
			goalCounter++;
		}
		
		for (int i=0;i<levelData.objectsCondition.Count;i++)
		{
			GameObject g = InstantiateLocal();
			BaseObject baseObject = ObjectManager.Instance.GetBaseObjectByName(levelData.objectsCondition[i].name);
			// Object goals take their icon and action text from the object found by the
			// condition's name.
			g.GetComponent<StartGoal>().InitializeGoal(levelData.objectsCondition[i].amount,baseObject.iconMini.spriteName, baseObject.Action());
			goalCounter++;
		}
	}

	private GameObject InstantiateLocal()
	{
		GameObject goal = (GameObject)GameObject.Instantiate(goalPrefab);
		goal.transform.parent = childForGoals.transform;
		// Each row sits goalSpace below the one before it, at 0, -170 and -340 on y from the
		// prefab's position.
		goal.transform.localPosition = goalPrefab.transform.position + new Vector3(0, -goalSpace * goalCounter, 0);
	    goal.transform.localScale = childForGoals.transform.localScale;
		goal.transform.localRotation = Quaternion.identity;
		return goal;
	}

	public void OnDisable()
	{
		GameController.Instance.OnAnimationStartLevel();
		Messenger.Broadcast("GoalsClose");
	}
}
