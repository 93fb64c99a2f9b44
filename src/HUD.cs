/*
 * Drives the in-level heads-up display: the energy counter, a column of goal widgets, and the time
 * or moves limit. GameController's RefreshHUD event calls OnRefreshHUD, which rebuilds the goal
 * widgets when the level id changes and otherwise only updates their remaining counts. It reads
 * targets from levelData and progress from currentLevelAchievments. When the level ends,
 * OnLevelComplete starts a coroutine that counts the remaining time or moves down on screen and
 * sets isLevelComplete, which freezes further refreshes until the HUD is enabled again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HUD: MonoBehaviour {
	private int goalCounter;
	private int lastLevel;
	public UILabel energyLabel;
	public GameObject energyFlyTo;
	public List<GameObject> goals;
	public GameObject childForGoals;
	public GameObject goalPrefab;
	public GameObject quitLevelPrefab;
	public UILabel time_movesStringLabel;
	public UILabel time_movesResultLabel;
	public Sprite burn;
	public Sprite makeNmoves;
	public Sprite nPoints;
	private float goalSpace;
	private bool isLevelComplete;
	private bool isTime;
	private Color32 redColor;
	private Color32 greenColor;
	private Color32 yellowColor;
	private float koefScale;
	private float toScale;
	private float speedScaleUp;
	private float speedScaleDown;
	private int delta;
	private float time;
	private IEnumerator movesTick;
	private static HUD _instance;

	/// <summary>
	/// goalSpace is the vertical gap between goal widgets; toScale and the two speeds shape the
	/// moves label pulse, and time feeds the time countdown's step size.
	/// </summary>
	public HUD() {
		this.redColor = new Color32(219, 41, 96, 255);
		this.greenColor = new Color32(150, 255, 204, 255);
		this.yellowColor = new Color32(232, 223, 127, 255);
		this.goalSpace = 125f;
		this.goals = new List<GameObject>();
		this.koefScale = 1f;
		this.toScale = 1.3f;
		this.speedScaleUp = 0.06f;
		this.speedScaleDown = 0.09f;
		this.delta = 1;
		this.time = 0.5f;
	}

	public static HUD Instance {
		get {
			return HUD._instance;
		}
	}

	public bool IsLevelComplete {
		get {
			return this.isLevelComplete;
		}
	}

	/// <summary>
	/// The first HUD to wake becomes the static Instance, and any later one destroys its own
	/// GameObject.
	/// </summary>
	private void Awake() {
		if(HUD._instance == null) {
			HUD._instance = this;
		} else {
			UnityEngine.Object.Destroy(this.gameObject);
		}
	}

	/// <summary>
	/// isLevelComplete is reset here so a re-enabled HUD accepts refreshes again; the energy label
	/// is drawn once immediately instead of waiting for an event.
	/// </summary>
	private void OnEnable() {
		this.isLevelComplete = false;
		GameController.RefreshHUD += new Callback(this.OnRefreshHUD);
		if(EnergySystem.Instance != null) {
			EnergySystem.Instance.energyChangedEvent += new Callback<int>(this.RefreshEnergyLabel);
		}
		this.RefreshEnergyLabel();
	}

	private void OnDisable() {
		GameController.RefreshHUD -= new Callback(this.OnRefreshHUD);
		if(EnergySystem.Instance != null) {
			EnergySystem.Instance.energyChangedEvent -= new Callback<int>(this.RefreshEnergyLabel);
		}
		if(this.movesTick != null) {
			this.StopCoroutine(this.movesTick);
		}
	}

	private void OnRefreshHUD() {
		if(this.isLevelComplete) {
			return;
		}
		LevelData levelData = GameController.Instance.levelData;
		LevelData achievements = GameController.Instance.currentLevelAchievments;
		// A new level id triggers a full rebuild. goalCounter restarts at 0 because
		// InstantiateLocal uses it to place each widget, so each InstantiateLocal call must come
		// before its matching increment.
		if(this.lastLevel != levelData.id) {
			this.goalCounter = 0;
			this.lastLevel = levelData.id;
			this.ClearGoals();
			if(levelData.burnNLines > 0) {
				GameObject goal = this.InstantiateLocal();
				GoalWithoutCheckVisualize component = goal.GetComponent<GoalWithoutCheckVisualize>();
				// Each goal shows what is left, clamped between 0 and the target: with burnNLines
				// 10 and 3 lines burned it shows 7, and with 12 burned it shows 0.
				component.InitializeGoal(Mathf.Clamp(levelData.burnNLines - achievements.burnNLines, 0, levelData.burnNLines), this.burn.name);
				component.Name = "Lines";
				this.goals.Add(goal);
				this.goalCounter++;
			}
			if(levelData.earnNPoints > 0) {
				GameObject goal = this.InstantiateLocal();
				goal.GetComponent<GoalWithoutCheckVisualize>().InitializeGoal(Mathf.Clamp(levelData.earnNPoints - achievements.earnNPoints, 0, levelData.earnNPoints), this.nPoints.name);
				this.goals.Add(goal);
				this.goalCounter++;
			}
			if(levelData.makeNSteps > 0) {
				GameObject goal = this.InstantiateLocal();
				goal.GetComponent<GoalWithoutCheckVisualize>().InitializeGoal(Mathf.Clamp(levelData.makeNSteps - achievements.makeNSteps, 0, levelData.makeNSteps), this.makeNmoves.name);
				this.goals.Add(goal);
				this.goalCounter++;
			}
			// Object goals are matched by index, so levelData.objectsCondition and the
			// achievements list must share order and the achievements list must be at least as
			// long.
			for(int i = 0; i < levelData.objectsCondition.Count; i++) {
				GameObject goal = this.InstantiateLocal();
				BaseObject baseObject = ObjectManager.Instance.GetBaseObjectByName(achievements.objectsCondition[i].name);
				GoalWithoutCheckVisualize component = goal.GetComponent<GoalWithoutCheckVisualize>();
				component.InitializeGoal(Mathf.Clamp(levelData.objectsCondition[i].amount - achievements.objectsCondition[i].amount, 0, levelData.objectsCondition[i].amount), baseObject.iconMini.spriteName);
				component.Name = achievements.objectsCondition[i].name;
				this.goals.Add(goal);
				this.goalCounter++;
			}
		} else {
			// On the same level, existing widgets are identified by their sprite name, and only
			// their Value is rewritten.
			foreach(GameObject goal in this.goals) {
				GoalWithoutCheckVisualize component = goal.GetComponent<GoalWithoutCheckVisualize>();
				if(component.sprite.spriteName == this.burn.name) {
					component.Value = levelData.burnNLines - achievements.burnNLines;
				} else if(component.sprite.spriteName == this.nPoints.name) {
					component.Value = levelData.earnNPoints - achievements.earnNPoints;
				} else if(component.sprite.spriteName == this.makeNmoves.name) {
					component.Value = levelData.makeNSteps - achievements.makeNSteps;
				}
				for(int i = 0; i < achievements.objectsCondition.Count; i++) {
					BaseObject baseObject = ObjectManager.Instance.GetBaseObjectByName(achievements.objectsCondition[i].name);
					if(component.sprite.spriteName == baseObject.iconMini.spriteName) {
						component.Value = levelData.objectsCondition[i].amount - achievements.objectsCondition[i].amount;
					}
				}
			}
		}
		// A time limit takes precedence over a move limit for display. Remaining seconds are
		// capped at twice the limit, and the label is yellow at 6 to 10, red at 5 or fewer, and
		// green otherwise; a 60-second limit with 50 used shows 10 in yellow.
		if(levelData.finishLevelUnderNSeconds > 0) {
			this.time_movesStringLabel.text = Localization.Get("lbl_time");
			int seconds = Mathf.Clamp(levelData.finishLevelUnderNSeconds - achievements.finishLevelUnderNSeconds, 0, levelData.finishLevelUnderNSeconds * 2);
			this.time_movesResultLabel.text = seconds.ToString();
			if(seconds <= 10 && seconds > 5) {
				this.ChangeRestrictionColor(this.yellowColor);
			} else if(seconds <= 5) {
				this.ChangeRestrictionColor(this.redColor);
			} else {
				this.ChangeRestrictionColor(this.greenColor);
			}
		} else if(levelData.finishLevelUnderNSteps > 0) {
			// Moves use tighter bands: yellow at 4 or 5 left, red at 3 or fewer.
			this.time_movesStringLabel.text = Localization.Get("lbl_moves");
			int steps = Mathf.Clamp(levelData.finishLevelUnderNSteps - achievements.finishLevelUnderNSteps, 0, levelData.finishLevelUnderNSteps * 2);
			this.time_movesResultLabel.text = steps.ToString();
			if(steps <= 5 && steps > 3) {
				this.ChangeRestrictionColor(this.yellowColor);
			} else if(steps <= 3) {
				this.ChangeRestrictionColor(this.redColor);
			} else {
				this.ChangeRestrictionColor(this.greenColor);
			}
		}
	}

	private void ChangeRestrictionColor(Color32 color) {
		this.time_movesStringLabel.color = color;
		this.time_movesResultLabel.color = color;
	}

	private void RefreshEnergyLabel(int value) {
		this.energyLabel.text = string.Format("{0}/{1}", value, EnergySystem.GetMaxEnergy());
	}

	private void RefreshEnergyLabel() {
		if(this.energyLabel != null && EnergySystem.Instance != null) {
			this.energyLabel.text = string.Format("{0}/{1}", EnergySystem.Instance.currentEnergy, EnergySystem.GetMaxEnergy());
		}
	}

	/// <summary>
	/// Widgets stack downward from y 145 in steps of goalSpace, offset by the prefab's own
	/// position: counters 0, 1 and 2 give 145, 20 and -105.
	/// </summary>
	private GameObject InstantiateLocal() {
		GameObject obj = (GameObject)UnityEngine.Object.Instantiate(this.goalPrefab);
		obj.transform.parent = this.childForGoals.transform;
		obj.transform.localPosition = this.goalPrefab.transform.position + new Vector3(-23f, 145f - this.goalSpace * this.goalCounter, 0f);
		obj.transform.localScale = this.childForGoals.transform.localScale;
		obj.transform.localRotation = Quaternion.identity;
		return obj;
	}

	private void ClearGoals() {
		foreach(GameObject goal in this.goals) {
			UnityEngine.Object.Destroy(goal);
		}
		this.goals.Clear();
	}

	/// <summary>
	/// Nothing happens while the tutorial forbids pausing; otherwise the level timer stops before
	/// the pause popup opens with the current level data and progress.
	/// </summary>
	public void OnQuitLevelEvent() {
		if(!TutorialController.Instance.AllowShowPause()) {
			return;
		}
		GameController.Instance.StopTimer();
		GameObject obj = NGUITools.AddChild(this.gameObject.transform.parent.gameObject, this.quitLevelPrefab);
		obj.GetComponent<PauseLevelPopup>().InitializePopup(GameController.Instance.levelData, GameController.Instance.currentLevelAchievments);
		PopupStack.Instance.OpenPopup(obj, null);
	}

	/// <summary>
	/// left holds the remaining seconds or moves, clamped as in OnRefreshHUD. With nothing left, no
	/// countdown runs and isLevelComplete stays false.
	/// </summary>
	public void OnLevelComplete(int spawn) {
		this.isTime = false;
		LevelData levelData = GameController.Instance.levelData;
		LevelData achievements = GameController.Instance.currentLevelAchievments;
		int left = 0;
		if(levelData.finishLevelUnderNSeconds > 0) {
			left = Mathf.Clamp(levelData.finishLevelUnderNSeconds - achievements.finishLevelUnderNSeconds, 0, levelData.finishLevelUnderNSeconds * 2);
			this.isTime = true;
		}
		if(levelData.finishLevelUnderNSteps > 0) {
			left = Mathf.Clamp(levelData.finishLevelUnderNSteps - achievements.finishLevelUnderNSteps, 0, levelData.finishLevelUnderNSteps * 2);
		}
		if(left > 0) {
			this.StartCoroutine(this.movesTick = this.Time_MovesTick(left, this.isTime));
		}
	}

	/// <summary>
	/// For time, the per-frame step is deltaTime / time × tick, truncated and clamped to 1 to 10:
	/// at deltaTime 0.016 and 300 seconds left that is 9.6, so 9; with 60 left it is 1.92, so 1.
	/// </summary>
	private IEnumerator Time_MovesTick(int tick = 0, bool isTime = false) {
		this.isLevelComplete = true;
		if(isTime) {
			this.delta = Mathf.Clamp((int)(Time.deltaTime / this.time * tick), 1, 10);
		}
		while(tick > 0) {
			// For moves, each step decrements the label, then pulses it up to toScale by
			// speedScaleUp per frame and back to 1 by speedScaleDown; the last move exits before
			// pulsing.
			if(!isTime) {
				tick--;
				this.time_movesResultLabel.text = tick.ToString();
				if(tick <= 0) {
					break;
				}
				while(this.koefScale < this.toScale) {
					yield return null;
					this.koefScale += this.speedScaleUp;
					this.time_movesResultLabel.transform.localScale = Vector3.one * this.koefScale;
				}
				while(this.koefScale > 1f) {
					yield return null;
					this.koefScale -= this.speedScaleDown;
					this.time_movesResultLabel.transform.localScale = Vector3.one * this.koefScale;
				}
			} else {
				yield return null;
				tick -= this.delta;
				// Time drops by delta each frame, and the shown value is clamped to 0 to 999, so
				// an overshoot below zero displays 0.
				this.time_movesResultLabel.text = Mathf.Clamp(tick, 0, 999).ToString();
			}
		}
	}
}
