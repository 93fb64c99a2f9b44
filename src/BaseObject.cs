/*
 * Base component for objects on the board: it holds each object's tile, facing, power and view,
 * and drives its behaviour through a finite state automaton that steps once per frame. Awake
 * builds the states and starts the object in spawn or idle. Movement, burning, shifting and
 * removal each switch the automaton to a state whose next state is idle, and IsBusy reports any
 * state other than idle. SetTile moves tile subscriptions and membership from the old tile to the
 * new one, and tile events then drive scoring, collection and removal when the player arrives or
 * leaves. A static list of enabled objects lets turn logic ask for busy objects, the next unmoved
 * movable object, or an object with an action pending after a burn move, while first-time tutorial
 * records persist in PlayerPrefs as JSON.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BaseObject : MonoBehaviour
{
	/// <summary>
	/// GetTileOnDirection treats NORTH as +Y, SOUTH as -Y, EAST as +X and WEST as -X.
	/// </summary>
	public enum ObjectDirection
	{
		NORTH = 0,
		EAST = 1,
		SOUTH = 2,
		WEST = 3
	}

	public GameObject view;
	public UILabel powerLabel;
	public UISprite iconMini;
	public GameObject infoPopup;
	public AudioSource effect;

	ObjectDirection _direction = ObjectDirection.NORTH;
	int _power = 0; // points final 
	public int stepScore; // points when passing an object
	public int burnScore; // points when hit lava method
	public bool removeOnPlayerEnterTile = false; // Remove object when player enters the tile (collect resource)
	public bool removeOnPlayerLeaveTile = false; // Remove object when player leaves the tile
	public bool IsActive = false;
	public bool IsObstacle = false; // Is the object an obstacle
	public bool IsMovable = false; // Is the object movable
	public bool IsKiller = false; // Is the object can kill
	public Animator animator;			// Animator Component
	public GameObject trailFly;
	public float moveDuration = 1f;

	// stores all the objects
	private static List<BaseObject> allObjects = new List<BaseObject>();

	// Callback on tile changes
	public Callback<BaseObject> TileChangedCallback = null;
	/// <summary>
	/// Raised for every object after its tile changes, following the per-instance
	/// TileChangedCallback.
	/// </summary>
	public static Callback<BaseObject> ObjectTileChangedCallback = null;
	public static Callback<BaseObject> IdleCallback;
	public static Callback<BaseObject> StateFinishedCallback;
	public static Callback RemovedCallback;

	/// <summary>
	/// Changed only through SetTile, so the tile's callback subscriptions always match the tile
	/// stored here.
	/// </summary>
	protected Tile currentTile = null; // On which tile object is placed
	protected FiniteStateAutomaton fsa; // FSA to handle object behaviours (move, burn, spawn, etc).
	protected BaseState idleState;
	protected BaseMoveState moveState;
	protected ObjectBurnMoveState burnMoveState;
	protected BaseState spawnState;
	protected BaseState dieState;
	protected ObjectBurnState burnState;
	protected BaseState removeSelfState;
	protected ObjectShiftState shiftState;
	/// <summary>
	/// Second copy of the view made by CloneView; the rotation, position and animation helpers
	/// apply to it as well as to the main view.
	/// </summary>
	protected GameObject cloneView;

	private GoalWithoutCheckVisualize goalInHud;

	public virtual bool CanTriggerObjects
	{
		get { return false; }
	}

	public virtual bool CanRotate
	{
		get { return true; }
	}

	/// <summary>
	/// Setting the current value again does nothing, while the Power setter refreshes the view on
	/// every assignment.
	/// </summary>
	public virtual ObjectDirection Direction
	{
		get { return _direction; }
		set
		{
			if(_direction != value)
			{
				_direction = value;
				UpdateView();
			}
		}
	}

	public int Power
	{
		get { return _power; }
		set
		{
			_power = value;
			UpdateView();
		}
	}

	public virtual GameObject CurrentView
	{
		get { return view; }
	}

	public virtual Vector3 CurrentViewRotation
	{
		set
		{
			if(CurrentView != null)
			{
				CurrentView.transform.localEulerAngles = value;
			}

			if(cloneView != null)
			{
				cloneView.transform.localEulerAngles = value;
			}
		}
	}

	/// <summary>
	/// Length of the first clip playing on animator layer 0, or 0 when no animator is assigned.
	/// </summary>
	public float CurrentAnimationLength
	{
		get
		{
			if(animator != null)
			{
				return animator.GetCurrentAnimationClipState(0)[0].clip.length;
			}

			return 0f;
		}
	}

	public bool HasMoved { get; set; }

	protected virtual void Awake()
	{
		// Starting as already moved keeps a new object out of GetNextMovableObject until
		// ClearMovingFlags resets it.
		HasMoved = true;
		fsa = new FiniteStateAutomaton(this);

		UpdateView();

		idleState = new ObjectIdleState();
		spawnState = new ObjectSpawnState();
		moveState = new ObjectMoveState();
		burnMoveState = new ObjectBurnMoveState();
		burnState = new ObjectBurnState();
		removeSelfState = new ObjectRemoveSelfState();
		shiftState = new ObjectShiftState();

		// While a level is loading or a row or column is burning, objects skip the spawn state and
		// start idle.
		if(GameController.Instance.IsLoadingLevel || Board.Instance.IsRowOrColumnBurning)
		{
			fsa.SetState(idleState);
		}
		else
		{
			spawnState.nextState = idleState;
			fsa.SetState(spawnState);
		}
	}

	protected virtual void OnEnable()
	{
		GameController.Instance.PlayerActionCallback += OnPlayerAction;
		Messenger.AddListener("GoalsClose", ShowTutorial);
		// Membership in allObjects follows enable/disable, so the static queries only ever see
		// enabled objects.
		allObjects.Add(this);
	}

	protected virtual void OnDisable()
	{
		GameController.Instance.PlayerActionCallback -= OnPlayerAction;
		Messenger.RemoveListener("GoalsClose", ShowTutorial);
		allObjects.Remove(this);
		// Disabling also detaches the object from its tile, dropping its tile subscriptions and
		// firing the tile-changed callbacks with a null tile.
		SetTile(null);
		if(RemovedCallback != null)
			RemovedCallback();
	}

	protected virtual void OnDestroy()
	{

	}

	// Update is called once per frame
	protected virtual void Update()
	{
		fsa.Step(); // one step per frame
	}

	protected virtual void LateUpdate()
	{
		fsa.LateStep(); // one step per frame
	}

	public void Load(ObjectData objectData)
	{
		Direction = objectData.direction;
		Power = objectData.power;

		UpdateView();
	}

	/** Get tile where object is placed */
	public Tile GetTile()
	{
		return currentTile;
	}

	/** Set tile where object is placed */
	public void SetTile(Tile tile)
	{
		// Reassigning the same tile returns early, so handlers are not subscribed twice and no
		// callbacks fire.
		if(tile == currentTile)
		{
			return;
		}

		Tile previousTile = currentTile;

		// Player objects listen only for objects entering; other objects also subscribe to the
		// player entering and leaving.
		if(currentTile != null)
		{
			currentTile.ObjectEnterCallback -= OnObjectEnterTile;
			if(!(this is Player))
			{
				currentTile.PlayerEnterCallback -= OnPlayerEnterTile;
				currentTile.PlayerExitCallback -= OnPlayerExitTile;
			}

			currentTile.RemoveObject(this);
		}

		if(tile != null)
		{
			tile.ObjectEnterCallback += OnObjectEnterTile;
			if(!(this is Player))
			{
				tile.PlayerEnterCallback += OnPlayerEnterTile;
				tile.PlayerExitCallback += OnPlayerExitTile;
			}

			tile.AddObject(this);
		}

		// The field is updated before TileChanged and the callbacks, so handlers calling GetTile
		// see the new tile.
		currentTile = tile;
		TileChanged(previousTile, currentTile);

		if(TileChangedCallback != null)
		{
			TileChangedCallback(this);
		}

		if(ObjectTileChangedCallback != null)
		{
			ObjectTileChangedCallback(this);
		}
	}

	/// <summary>
	/// Needs a current tile; for example, an object on (3,4) facing WEST asks the board for (2,4).
	/// </summary>
	public Tile GetTileOnDirection()
	{
		int tileX = GetTile().X;
		int tileY = GetTile().Y;

		if(this.Direction == ObjectDirection.NORTH)
		{
			tileY++;
		}
		else if(this.Direction == ObjectDirection.SOUTH)
		{
			tileY--;
		}
		else if(this.Direction == ObjectDirection.WEST)
		{
			tileX--;
		}
		else if(this.Direction == ObjectDirection.EAST)
		{
			tileX++;
		}

		return Board.Instance.GetTile(tileX, tileY);
	}

	public void ChangeDirectionToOpposite()
	{
		if(this.Direction == ObjectDirection.NORTH)
		{
			this.Direction = ObjectDirection.SOUTH;
		}
		else if(this.Direction == ObjectDirection.SOUTH)
		{
			this.Direction = ObjectDirection.NORTH;
		}
		else if(this.Direction == ObjectDirection.WEST)
		{
			this.Direction = ObjectDirection.EAST;
		}
		else if(this.Direction == ObjectDirection.EAST)
		{
			this.Direction = ObjectDirection.WEST;
		}
	}

	/// <summary>
	/// Z rotation per facing: NORTH 0, WEST 90, SOUTH 180, EAST -90 degrees.
	/// </summary>
	public Vector3 GetRotationByDirection(ObjectDirection direction)
	{
		int rotationDegree = 0;

		if(direction == BaseObject.ObjectDirection.NORTH)
		{
			rotationDegree = 0;
		}
		else if(direction == BaseObject.ObjectDirection.SOUTH)
		{
			rotationDegree = 180;
		}
		else if(direction == BaseObject.ObjectDirection.WEST)
		{
			rotationDegree = 90;
		}
		else if(direction == BaseObject.ObjectDirection.EAST)
		{
			rotationDegree = -90;
		}

		return new Vector3(0, 0, rotationDegree);
	}

	public void ChangeTile(Tile tile)
	{
		SetTile(tile);
	}

	public virtual bool CanMoveTo(Tile tile)
	{
		return false;
	}

	/** Place object on another tile with transition effect */
	public virtual void MoveTo(Tile tile)
	{
		// Destination and follow-up state are filled in before SetState, so the move state has
		// them when it becomes current.
		moveState.destination = tile;
		moveState.nextState = idleState;

		fsa.SetState(moveState);
	}

	/** isMoving is busy state  */
	public bool IsBurnMoving()
	{
		return fsa.curState == burnMoveState;
	}

	/** Place object on another tile with transition effect */
	public virtual void BurnMoveTo(Tile tile)
	{
		// A request made during a burn move is logged and then ignored, keeping the destination
		// already in progress.
		if(fsa.curState == burnMoveState)
		{
			Debug.Log(tile.ToString());
		}

		if(fsa.curState == burnMoveState)
		{
			return;
		}

		burnMoveState.destination = tile;
		burnMoveState.nextState = idleState;
		// When the burn move finishes, _needAction is set so PerformNeededAction can later act on
		// objects sharing the new tile.
		burnMoveState.Finishing = _burnMoveFinishing;
   
		fsa.SetState(burnMoveState);
	}

	/** Move object from one point to another one through cloning */
	public virtual void ShiftLocation(Vector3 cloneOffset)
	{
		shiftState.cloneOffset = cloneOffset;
		shiftState.nextState = idleState;

		fsa.SetState(shiftState);
	}

	public void RemoveSelf()
	{
		// Unity's overloaded equality makes this false once the object is destroyed, so a repeated
		// call skips Destroy.
		if(this != null)
		{
			Destroy(gameObject);
		}
	}

	/** Get name of action strategy */
	public virtual string Action()
	{
		return Localization.Get("lbl_action_pad");
	}

	//Transfer Obj
	public void TransferObjectWithEffectToHUD(float duration = 0.6f)
	{
		// The HUD goal is matched by type name; with no matching goal, the flight is skipped and
		// the object is finished and removed at once.
		var goalObject = HUD.Instance.goals.Find(obj => obj.GetComponent<GoalWithoutCheckVisualize>().Name == this.GetTypeName());
		if(goalObject == null)
		{
			OnTransferedToHUD();
			return;
		}

		goalInHud = goalObject.GetComponent<GoalWithoutCheckVisualize>();
		// Reparenting to the transfer panel and adding 20 to widget depth makes the object draw
		// above the board while it shrinks to half size and flies to the ship's world position.
		this.gameObject.transform.parent = GameController.Instance.transferingPanel.transform;
		ParentChanged(this.gameObject, 20);
		CreateTrail();

		TweenScale.Begin(this.gameObject, duration, Vector3.one * 0.5f);
		TweenPosition tweenPos = TweenPosition.Begin(this.gameObject, duration, SpaceShip.Instance.transform.position, true);
		tweenPos.AddOnFinished(OnTransferedToHUD);
	}

	private void OnTransferedToHUD()
	{
		if(GameController.RefreshHUD != null)
		{
			GameController.RefreshHUD();
		}

		if(goalInHud != null)
		{
			// When the goal counter is at 1 or less and the level is complete, it is forced to 0
			// before the label is ticked and checked.
			if(goalInHud.Value <= 1 && HUD.Instance.IsLevelComplete)
			{
				goalInHud.Value = 0;
			}

			goalInHud.TickLabelAndCheck();
		}

		// The tutorial check and achievement run before the object destroys itself.
		this.ShowTutorialAtFirstTime();
		UseObjectAchievement();
		RemoveSelf();
	}

	protected void CreateTrail()
	{
		if(trailFly != null)
		{
			trailFly.SetActive(true);
		}
	}

	/** Remove object with effect */
	public void RemoveSelfWithEffect()
	{
		// A removal already under way is not restarted; the immediate flag picks instant removal
		// or removal with an effect.
		if(fsa.curState == removeSelfState)
		{
			return;
		}

		((ObjectRemoveSelfState)removeSelfState).immediate = false;
		fsa.SetState(removeSelfState);
	}

	/** Remove object immediately */
	public void RemoveSelfImmediately()
	{
		if(fsa.curState == removeSelfState)
		{
			return;
		}

		((ObjectRemoveSelfState)removeSelfState).immediate = true;
		fsa.SetState(removeSelfState);
	}

	public virtual void OnPlayerAction()
	{

	}

	/** Animation has played */
	public virtual void OnAnimationPlayed()
	{

	}

	private void TileChanged(Tile previousTile, Tile currentTile)
	{
		// Leaving the board triggers nothing; otherwise the new tile is marked as a burn source.
		if(currentTile == null)
		{
			return;
		}

		GameController.Instance.MarkBurnSourseTile(currentTile);

		// A non-player object landing on the tile where the player stands still gets the same
		// handling as if the player had entered.
		if(!(this is Player) && currentTile.HasObject(Player.Filter) && !Player.Instance.IsMoving)
		{
			OnPlayerEnterTile();
		}
	}

	/// <summary>
	/// Pending-action flag set when a burn move finishes and cleared by PerformNeededAction or
	/// PerformAction.
	/// </summary>
	bool _needAction = false;

	private void _burnMoveFinishing()
	{
		_needAction = true;
	}

	public bool PerformNeededAction()
	{
		// Returns false with no pending action or no tile, and otherwise clears the flag before
		// acting, so each burn move leads to at most one pass.
		if(!_needAction || currentTile == null)
		{
			return false;
		}

		bool performed = false;
		_needAction = false;

		// Acts on every other object on the tile that CanActOnObjectEnterTile accepts, and reports
		// whether any was acted on.
		foreach(BaseObject other in currentTile.GetObjects())
		{
			if(this == other)
			{
				continue;
			}

			if(CanActOnObjectEnterTile(other))
			{
				performed = true;
				PerformAction(other);
			}
		}

		return performed;
	}

	protected virtual bool CanActOnObjectEnterTile(BaseObject obj)
	{
		// By default only non-movable objects react, and never to a ForceField.
		return !IsMovable && !(obj is ForceField);
	}

	/** Reaction representation steps 
	 1) Test: Can we react to it? 
	 2) If yes, then: does it able to react? 
	 3) PerformAction 
	*/
	protected virtual void OnObjectEnterTile(BaseObject obj)
	{
		// Entries are ignored while this object is in any state other than idle.
		if(obj == this || IsBusy())
		{
			return; // Do not react on self enter tile
		}

		if(CanActOnObjectEnterTile(obj))
		{
			PerformAction(obj);
		}
	}

	public virtual void UpdateView()
	{
		if(view == null)
		{
			return;
		}

		if(CanRotate)
		{
			// Sets world angles, while CurrentViewRotation sets local angles on the view and its
			// clone.
			view.transform.eulerAngles = GetRotationByDirection(Direction);
		}

		if(powerLabel != null)
		{
			powerLabel.text = Power.ToString();
		}
	}

	protected virtual void OnPlayerEnterTile()
	{
		// Crystals get no destroy effect here, and scoring is skipped while a level loads.
		if(!(this is Crystal))
			ObjectManager.Instance.PlayDestroyEffect(this.GetTypeName());

		if(!GameController.Instance.IsLoadingLevel)
			GameController.Instance.CountObjectToScore(this);

		if(removeOnPlayerEnterTile)
		{
			// When the goal check for this type with count 1 returns true, the object is simply
			// removed; otherwise a copy made under the same parent flies to the HUD while the
			// original is removed.
			if(GameController.Instance.AchievedGoalOfObjectIfPresent(this.GetTypeName(), 1))
			{
				RemoveSelfWithEffect();
			}
			else
			{
				GameObject goalObj = NGUITools.AddChild(this.gameObject.transform.parent.gameObject, this.gameObject);
				goalObj.GetComponent<BaseObject>().TransferObjectWithEffectToHUD();
				RemoveSelfWithEffect();
			}
		}
	}

	protected virtual void OnPlayerExitTile()
	{
		if(removeOnPlayerLeaveTile)
		{
			RemoveSelfWithEffect();
		}
	}

	public virtual string GetTypeName()
	{
		return string.Empty;
	}

	/** Get current object name by Localization key */
	public virtual string GetName()
	{
		// The key uses the lowercased type name; a type named "Rock" looks up "const_rock_name".
		return Localization.Get(string.Format("const_{0}_name", this.GetTypeName().ToLower()));
	}

	/** Get current object info by Localization key */
	public virtual string GetInfo()
	{
		return Localization.Get(string.Format("const_{0}_info", this.GetTypeName().ToLower()));
	}

	public virtual void UseObjectAchievement()
	{

	}

	public void ShowTutorial()
	{
		// Subscribed to the "GoalsClose" message; the coroutine waits one second before the
		// first-time check.
		StartCoroutine(ShowTutorialPopup());
	}

	IEnumerator ShowTutorialPopup()
	{
		yield return new WaitForSeconds(1f);
		ShowTutorialAtFirstTime();
	}

	public virtual bool ShowTutorialAtFirstTime(StartGoalsPopup startGoalsPopup = null)
	{
		// The first call for a type name records it with value 0 and saves it before opening the
		// popup; only that call returns true.
		var allObjectsInfo = GetAllTutorialInfo();
		if(!allObjectsInfo.ContainsKey(this.GetTypeName()))
		{
			allObjectsInfo.Add(this.GetTypeName(), 0);
			SetAllTutorialInfo(allObjectsInfo);
			InstantiateInfoPopup(startGoalsPopup);
			return true;
		}

		return false;
	}

	static public Dictionary<string, int> GetAllTutorialInfo()
	{
		var jsonStr = PlayerPrefs.GetString("tutorialInfo");
		// An empty stored string is treated as no data: an empty record is saved and returned.
		if(jsonStr == string.Empty)
		{
			var tutorialInfo = new Dictionary<string, int>();
			SetAllTutorialInfo(tutorialInfo);
			return tutorialInfo;
		}

		// Stored values are strings and are parsed back to integers; int.Parse throws on any
		// non-numeric value.
		var saveData = jsonStr.hashtableFromJson().HashtableToDictionary<string, string>();
		return ToIntDictionary(saveData);
	}

	static void SetAllTutorialInfo(Dictionary<string, int> tutorialInfo)
	{
		// Values are stored as strings and saved at once, so the record survives a restart.
		PlayerPrefs.SetString("tutorialInfo", MiniJSON.jsonEncode(ToStringDictionary(tutorialInfo)));
		PlayerPrefs.Save();
	}

	static Dictionary<string, int> ToIntDictionary(Dictionary<string, string> allInfo)
	{
		Dictionary<string, int> tutorialInfo = new Dictionary<string, int>();
		foreach(KeyValuePair<string, string> info in allInfo)
		{
			tutorialInfo.Add(info.Key, int.Parse(info.Value));
		}

		return tutorialInfo;
	}

	static Dictionary<string, string> ToStringDictionary(Dictionary<string, int> allInfo)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();

		foreach(KeyValuePair<string, int> info in allInfo)
		{
			data.Add(info.Key, info.Value.ToString());
		}

		return data;
	}

	public UISprite GetFirstViewUISprite()
	{
		UISprite ui = view.GetComponent<UISprite>();

		if(ui == null)
		{
			// With no sprite on the view itself, the first UISprite among its children, inactive
			// ones included, is used; at least one must exist.
			ui = view.GetComponentsInChildren<UISprite>(true)[0];
		}

		return ui;
	}

	/** Only for tests! */
	public static void RefreshPopupPrefs()
	{
		// After this reset, GetAllTutorialInfo starts from an empty record, so every type's popup
		// can show again.
		PlayerPrefs.SetString("tutorialInfo", string.Empty);
		PlayerPrefs.Save();
	}

	protected void InstantiateInfoPopup(StartGoalsPopup startGoalsPopup)
	{	
		if(this is Alien)
		{
			// Aliens whose name contains either listed variant get no popup; other objects get one
			// only when Player.OppositeFilter accepts them.
			if(this.name.Contains("Alien_3") || this.name.Contains("Alien_1"))
			{
				Debug.LogWarning("Find Alliance - 3");
				return;
			}
		}
		if(Player.OppositeFilter(this))
		{
			TutorialController.Instance.OpenTutorialPopupAfterLanding(this, new Vector3(0, 580, 0));
		}
	}

	public void ParentChanged(GameObject obj, int depth)
	{
		// Includes widgets on obj itself, but only active ones, since inactive objects are not
		// included here.
		var widgets = obj.GetComponentsInChildren<UIWidget>();

		foreach(var widget in widgets)
		{
			widget.ParentHasChanged();
			widget.depth += depth;
		}
	}

	protected Tile GenerateFakeTile(Tile placeTile, GameObject tilePrefab)
	{
		// Create a fake tile
		GameObject fakeTileObj = (GameObject)Instantiate(tilePrefab);
		// The fake tile sits under this object's parent at placeTile's position, is named "Fake"
		// and is marked OCCUPIED.
		fakeTileObj.transform.parent = this.gameObject.transform.parent;

		fakeTileObj.transform.position = placeTile.transform.position;
		fakeTileObj.transform.localScale = Vector3.one;
		fakeTileObj.name = "Fake";

		Tile tile = fakeTileObj.AddMissingComponent<Tile>();
		tile.State = TileState.OCCUPIED;

		return tile;
	}

	public virtual void PerformMove()
	{
		effect.PlayEffect(true);
	}

	public virtual void PerformAction(BaseObject obj)
	{
		// Clearing the flag here keeps PerformNeededAction from repeating an action already done.
		_needAction = false;
		effect.PlayEffect(true);
	}

	/** Play animation */
	public void PlayAnimation(string animationName)
	{
		// Plays on both the main animator and the clone's animator, so the two copies stay in
		// step.
		if(animator != null)
		{
			animator.Play(animationName);
		}

		if(cloneView != null)
		{
			Animator cloneAnimator = cloneView.GetComponentInChildren<Animator>();
			if(cloneAnimator != null)
			{
				cloneAnimator.Play(animationName);
			}
		}
	}

	/** Is busy state  */
	public bool IsBusy()
	{
		// A null current state counts as not busy.
		return fsa.curState != null && fsa.curState != idleState;
	}

	public bool IsBurning()
	{
		return fsa.curState == burnState;
	}

	/** Burn the object with delay */
	public virtual void Burn(float delay, Callback burnFinished)
	{
		// While already burning, new calls are ignored, so the first delay and callback are kept.
		if(!IsBurning())
		{
			burnState.delay = delay;
			burnState.Finished = burnFinished;
			fsa.SetState(burnState);
		}
	}


	public void CloneView(Vector3 cloneOffset)
	{
		GameObject currentView = CurrentView;

		// The clone is made once, only when a view exists and the offset is non-zero; Player and
		// Ghost roots are zeroed first so the copy starts from the view's origin.
		if(cloneView == null && currentView != null && cloneOffset != Vector3.zero)
		{
			if(this is Player)
			{
				((Player)this).root.localPosition = Vector3.zero;
			}

			if(this is Ghost)
			{
				((Ghost)this).root.localPosition = Vector3.zero;
			}

			cloneView = (GameObject)Instantiate(currentView);
			cloneView.transform.parent = currentView.transform.parent;
			cloneView.transform.position = currentView.transform.position;
			cloneView.transform.rotation = currentView.transform.rotation;
			cloneView.transform.localScale = Vector3.one;
		}

		if(cloneView != null)
		{
			// Each call adds the offset again, so CloneView((10,0,0)) twice leaves the clone 20
			// units right of the view.
			cloneView.transform.localPosition += cloneOffset;
		}
	}

	public void MoveViewLocal(Vector3 pos)
	{
		// Requires CurrentView to be non-null.
		CurrentView.transform.localPosition = pos;

		if(cloneView != null)
		{
			cloneView.transform.localPosition = pos;
		}
	}
		
	public void MoveViewToWorldPos(Vector3 pos)
	{
		CurrentView.transform.position = pos;

		if(cloneView != null)
		{
			cloneView.transform.position = pos;
		}
	}

	public void RemoveClone()
	{
		if(cloneView != null)
		{
			Destroy(cloneView);
			cloneView = null;
		}
	}

	public static bool IsBusyObjects()
	{
		foreach(BaseObject obj in allObjects)
		{
			if(obj.IsBusy())
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Returns the first match in enable order, or null once every movable object has moved.
	/// </summary>
	public static BaseObject GetNextMovableObject()
	{
		foreach(BaseObject obj in allObjects)
		{
			if(obj.IsMovable && !obj.HasMoved)
			{
				return obj;
			}
		}

		return null;
	}

	/// <summary>
	/// First enabled object with a pending action, or null when there is none.
	/// </summary>
	public static BaseObject GetNextObjectNeedAction()
	{
		foreach(BaseObject obj in allObjects)
		{
			if(obj._needAction)
			{
				return obj;
			}
		}

		return null;
	}

	public static void ClearMovingFlags()
	{
		foreach(BaseObject obj in allObjects)
		{
			if(obj.IsMovable)
			{
				// Only movable objects are reset; the others keep HasMoved true from Awake.
				obj.HasMoved = false;
			}
		}
	}
}
