/*
 * Singleton player piece that jumps in knight moves across the tile board; avatar mode lets it
 * land on occupied tiles and clear crystals for a set number of moves. Movement runs through the
 * inherited state machine. MoveTo either starts the base move or enters a destroy-crystal state
 * chained to the move state, and OnMoved counts down avatar moves at each finish. RefreshView
 * binds its widgets to the top panel, or to the lower panel while shifting. Sound and particle
 * effects mark jumps, portal transfers, crystal clearing, landing and fly-out.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

public class Player : BaseObject
{
    private static Player _instance;

	public GameObject simpleSprite;
	public GameObject avatarSprite;
	public GameObject avatarSubSprite;
	public ParticleSystem teleportParticle;
    public ParticleSystem clearGlowRed;
    public ParticleSystem clearGlowWhite;
    public GameObject ray;
    public Animator trailAnimator; 
    public Transform root;
    public AudioSource avatarEffect;
    public AudioSource portalTransferEffect;
    public AudioSource clearCrystalEffect;
    public AudioSource landingEffect;
    public AudioSource flayAwayEffect;

    /// <summary>
    /// Reused for every crystal clear; its destination and next state are set before each entry.
    /// </summary>
    private PlayerDestroyCrystalState destroyCrystalState = new PlayerDestroyCrystalState();

    public static Callback PlayerMovingCallback;
    public static Callback PlayerMovedCallback;
    public static Callback PlayerShowScoreCallback;

	private bool _avatar;

	/// <summary>
	/// Goes down once per finished move; avatar mode ends when it reaches zero.
	/// </summary>
	private int movesToEndOfAvatarMode;

    public static Player Instance
    {
        get { return _instance; }
    }


    /// <summary>
    /// Top player panel and nearest parent UIPanel, captured in Awake and chosen between by the
    /// panel functions.
    /// </summary>
    private UIPanel topPanel;
    private UIPanel lowerPanel;

    public override ObjectDirection Direction
    {
        get { return base.Direction;}
        // Assignments through this property are ignored.
        set { }
    }

    public override bool CanTriggerObjects
    {
        get { return true; }
    }

    #region Properties
    public bool AvatarMode
    {
        get { return _avatar; }
        private set
        {
            _avatar = value;
            SetAvatarSprite(_avatar);
        }
    }

    public bool IsMoving
    {
		// Also true while clearing a crystal, which comes before the move in avatar mode.
		get { return fsa.curState == moveState || fsa.curState == destroyCrystalState; }
    }

	public bool IsAnimationFinished
	{
		get { return (moveState as PlayerMoveState) == null || (moveState as PlayerMoveState).IsFinished;}
	}
	
	public Tile Destination 
	{
		get
        {
            if (fsa.curState is BaseMoveState)
            {
                return (fsa.curState as BaseMoveState).destination;
            }
            else if (fsa.curState is PlayerDestroyCrystalState)
            {
                return (fsa.curState as PlayerDestroyCrystalState).destination;
            }
            else
            {
                return null;
            }
        }
    }

    public bool AlmostMoved { get; set; }
    #endregion

    protected override void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else
            Destroy(gameObject);
        base.Awake();
       
        // The panels are captured before RefreshView uses them, and moveState becomes a
        // PlayerMoveState so IsAnimationFinished can read its flag.
        topPanel = GameController.Instance.playerTopPanel;
        lowerPanel = NGUITools.FindInParents<UIPanel>(gameObject);
        moveState = new PlayerMoveState();
        RefreshView();
    }

    void Start()
    {
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();
        // While shifting, the clone view is held at the negated clone offset every frame.
        if (cloneView != null && fsa.curState == shiftState)
        {
            cloneView.transform.localPosition = -shiftState.cloneOffset;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (_instance == this)
        {
            _instance = null;
        }
    }

    public override bool CanMoveTo(Tile tile)
    {
        // Checks run in order. Both tiles must exist, and the destination must not be void, must
        // not be the current tile and must hold no force field. A ghost tile passes on a knight
        // jump even when occupied, while other occupied tiles need avatar mode. A portal-to-portal
        // move passes at any distance; otherwise only knight jumps pass.
        if (GetTile() == null || tile == null)
        {
            return false;
        }
        if (tile.State == TileState.VOID)
        {
            return false;
        }
		if (tile == GetTile())
		{
			return false;
		}
        if (tile.HasObject(ForceField.Filter))
        {
            return false;
        }

        int dx = Math.Abs(GetTile().X - tile.X);
        int dy = Math.Abs(GetTile().Y - tile.Y);

        if (tile.HasObject(Ghost.Filter))
        {
            if ((dx == 2 && dy == 1)||(dx == 1 && dy == 2))
            {
                return true;
            }
        }

        if (!AvatarMode && tile.IsOccupied)
        {
            return false;
        }

        if ((GetTile().HasObject(Portal.Filter))&&(tile.HasObject(Portal.Filter)))
        {
            return true;
        }

        // From (3,3), tile (5,4) gives dx 2 and dy 1 and passes, while (5,5) gives 2 and 2 and
        // fails.
        return (dx == 2 && dy == 1)||(dx == 1 && dy == 2);
    }

	public override void MoveTo(Tile destination)
	{
		// Ignored while moving or clearing a crystal.
		if (IsMoving)
			return;

        // Portal-to-portal plays the transfer sound and flags the destination portal; other moves
        // play the base effect.
        if ((Instance.GetTile().HasObject(Portal.Filter))&&(destination.HasObject(Portal.Filter)))
        {
            portalTransferEffect.PlayEffect(true);
            destination.GetObject<Portal>().playEffect = true;
        }
        else effect.PlayEffect(true);
		SetAvatarSprite(false);
		moveState.Finished = OnMoved;
		// In avatar mode onto a crystal, crystal clearing runs first, then the move, then idle;
		// OnMoved is the finish callback either way.
		if(AvatarMode && destination.HasObject(Crystal.Filter)) 
		{
			moveState.destination = destination;
			moveState.nextState = idleState;
			destroyCrystalState.destination = destination;
			destroyCrystalState.nextState = moveState;
			fsa.SetState(destroyCrystalState);
		}
		else
			base.MoveTo(destination);
	}

	public void DestroyCrystal(Tile dest)
	{
		// Enters the destroy-crystal state directly; moveState keeps whatever destination the last
		// MoveTo set.
		destroyCrystalState.destination = dest;
		destroyCrystalState.nextState = moveState;
		fsa.SetState(destroyCrystalState);
	}

	private void OnMoved()
	{
		if(AvatarMode)
		{
			// After SetAvatarModeOnMoves(2), two finished moves bring the count to 0 and turn
			// avatar mode off.
			movesToEndOfAvatarMode--;
			if(movesToEndOfAvatarMode < 1)
				AvatarMode = false;
		}

	}

	public void SetAvatarModeOnMoves(int movesCount)
	{
		// Adds to any remaining count: adding 3 when 1 is left gives 4.
		movesToEndOfAvatarMode += movesCount;
		AvatarMode = true;
	}

	private void SetAvatarSprite(bool avatar)
	{
        avatarEffect.PlayEffect(avatar);
		avatarSprite.SetActive(avatar);
	}

    public void SwitchAvatarEffect(bool turnOn)
    {
        if (AvatarMode)
        {
            avatarEffect.PlayEffect(turnOn);
        }
    }

    public void RefreshPosition()
    {
        Tile t = GetTile();
        currentTile = null;
        SetTile(t);
    }

    public static bool Filter(BaseObject obj)
    {
        return obj is Player;
    }

    public static bool Filter(Tile tile)
    {
        return tile.HasObject(Filter);
    }

    public static bool OppositeFilter(BaseObject obj)
    {
        return !Filter(obj);
    }

    public static bool OppositeFilter(Tile tile)
    {
        return !Filter(tile);
    }

    public bool CanMoveFromTo(Tile from, Tile to)
    {
        // Checks any pair of tiles, ignoring ghosts and avatar mode. An occupied target passes
        // only from a Megajump tile; then force fields block, portal pairs pass, and otherwise
        // only knight jumps pass.
        if (from == null || to == null)
        {
            return false;
        }
        if (to.State == TileState.VOID)
        {
            return false;
        }
        if (to == from)
        {
            return false;
        }
        if (to.IsOccupied && !from.HasObject(Megajump.Filter))
        {
            return false;
        }
        if (to.HasObject(ForceField.Filter))
        {
            return false;
        }


        if ((from.HasObject(Portal.Filter)) && (to.HasObject(Portal.Filter)))
        {
            return true;
        }


        int dx = Math.Abs(from.X - to.X);
        int dy = Math.Abs(from.Y - to.Y);
        return (dx == 2 && dy == 1) || (dx == 1 && dy == 2);
    }
	
	/// <summary>
	/// Empty, so burnFinished is never invoked for the player.
	/// </summary>
	public override void Burn(float delay, Callback burnFinished)
	{
	}

    private UIPanel CreatePanelFunction(UIWidget widget)
    {
        // Lower panel while shifting, top panel otherwise; the widget argument is unused.
        return (fsa.curState is ObjectShiftState) ? lowerPanel : topPanel;
    }

    private UIPanel CreateLowerPanelFunction(UIWidget widget)
    {
        return lowerPanel;
    }

    public void RefreshView(bool toLowerPanel = false)
    {
        // Every child widget leaves its panel and creates a new one through the chosen function;
        // passing true pins all of them to the lower panel.
        foreach (var widget in GetComponentsInChildren<UIWidget>())
        {
            if (toLowerPanel)
            {
                widget.CreatePanelFunction = CreateLowerPanelFunction;
            }
            else
            {
                widget.CreatePanelFunction = CreatePanelFunction;
            }
            widget.RemoveFromPanel();
            widget.CreatePanel();
        }
    }

    public override string GetTypeName()
    {
        return "Player";
    }

	#region Animations

    public void ShowAnimation(Tile destination)
    {
        clearCrystalEffect.PlayEffect(true);
        ray.transform.parent = GameController.Instance.transferingPanel.transform;
        ParentChanged(ray, 20);
		ShowRay(destination);
        ShowGlowParticl(destination);
    }

    private void ShowRay(Tile destination)
    {
        if (destination == null)
        {
            return;
        }
        EnableRay(true);
        Vector3 point = destination.transform.localPosition;
        Vector3 p1 = GetTile().transform.localPosition;
        // Scale x is a quarter of the tile distance, so a distance of 200 gives 50. Vector3.Angle
        // is unsigned, so the sign of the rotation depends on whether the destination lies below.
        float distance = (p1 - point).magnitude;
        ray.transform.localScale = new Vector3(distance/4, 1, 1);
        ray.transform.localRotation = Quaternion.identity;
        if (p1.y > point.y)
            ray.transform.Rotate(Vector3.forward, -Vector3.Angle(Vector3.right, point - p1));
        else
            ray.transform.Rotate(Vector3.forward, Vector3.Angle(Vector3.right, point - p1));
    }

    private void ShowGlowParticl(Tile destination)
    {
        // Without both glow systems, even the tile's particle is skipped.
        if (clearGlowRed == null || clearGlowWhite == null)
        {
            return;
        }

        destination.DestroyCrystalParticlePlay();

        clearGlowRed.gameObject.SetActive(true);
        clearGlowRed.transform.position = destination.transform.position;
        clearGlowRed.transform.parent = GetTile().transform;
        clearGlowRed.Play();
        clearGlowWhite.gameObject.SetActive(true);
        clearGlowWhite.transform.position = destination.transform.position;
        clearGlowWhite.transform.parent = GetTile().transform;
        clearGlowWhite.Play();

    }

    public void EnableRay(bool enable)
    {
        ray.transform.position = transform.position;
        ray.transform.localRotation = Quaternion.identity;
        ray.SetActive(enable);

    }

    public void PlayTeleport()
	{
		if(teleportParticle != null)
		{
			teleportParticle.gameObject.SetActive(true);
			teleportParticle.Play();
		}
	}

    public void PlayIdle()
    {
        PlayAnimation("Idle");
    }

    public void PlayLanding()
    {
        landingEffect.PlayEffect(true);
        PlayAnimation("Char_Landing");
    }

    public void PlayFlyOut()
    {
        flayAwayEffect.PlayEffect(true);
        PlayAnimation("Char_FlyOut");
    }
	#endregion

}
