/*
 * Shows one level node on the NGUI level map. It loads the level's state and points when it first
 * comes near the map camera or when level states change. It then colours its circle, fills up to
 * three stars and, for a level not yet passed, spawns the character or ship model that unlocks at
 * that level. That model's root stays at zero scale and is tweened in only while the node is close
 * to the camera. Camera data is static and shared by all nodes. Clicks go to a static callback,
 * and drags are forwarded to the map camera at half size.
 */
using UnityEngine;

public class LevelMapNode : MonoBehaviour 
{
	public int levelNumber;
	public int starsCount;

	public NodeState State = NodeState.LOCKED;

	public UILabel levelNumberLabel;
	public UISprite circleSprite;

	public GameObject starsRoot;
	public UISprite starSprite1;
	public UISprite starSprite2;
	public UISprite starSprite3;
	/// <summary>
	/// Sprite names that Load swaps onto the three star sprites.
	/// </summary>
	string fullSpriteName = "star_small_full";
	string notFullSpriteName = "star_small_notfull";

	public GameObject avatarRoot;
	public UISprite avatarFrameSprite;
	public UITexture avatarTexture;

	public GameObject characterOrShipRoot;
	public UISprite charOrShipFrame;
	public GameObject playerContainer;
	public GameObject shipContainer;

	/// <summary>
	/// Node of the previous level; if this node lies to its right, Start mirrors the character or
	/// ship frame and the avatar.
	/// </summary>
	public Transform previousLevelNodeTransform;

	public Color colorLocked = new Color32(52, 80, 119, 255);		
	public Color colorPassed= new Color32(79, 189, 255, 255);
	public Color colorOpened = new Color32 (60, 205, 156, 255);

	private Transform cachedTransform;
	/// <summary>
	/// Shared by every node and set once by the first node whose Start finds no camera transform,
	/// using that node's own widget bounds.
	/// </summary>
	private static float boundsRadius;
	private static float cameraRadius;
	private static Transform nodeCameraTransform = null;

	/// <summary>
	/// Called with the clicked node when it is open, or when level states can't be used.
	/// </summary>
	public static Callback<LevelMapNode> LevelMapNodeClickCallback;

	/// <summary>
	/// False until Load succeeds; reset on enable so the node loads again each time it is shown.
	/// </summary>
	private bool _isLoaded = false;

	private PlayerCharacter player = null;
	private Ship ship = null;

	/// <summary>
	/// Rises to 1.2 at 80% of the tween and then settles at 1, so the tweened scale overshoots its
	/// target before landing.
	/// </summary>
	private AnimationCurve curve = new AnimationCurve(new Keyframe(0,0),new Keyframe(0.8f,1.2f),new Keyframe(1,1));

	/// <summary>
	/// Set while a scale tween runs and cleared by FinishTweenScale, so no new tween starts
	/// halfway.
	/// </summary>
	private bool isProcess = false;
	private TweenScale ts;

	private void OnEnable()
	{
		_isLoaded = false;
		starsRoot.SetActive(false);
		// Each subscription made here is removed in OnDisable; the handlers reload or refresh this
		// node.
		LevelStateManager.Instance.onLevelStatesUpdated += onLevelStatesUpdated;
		Messenger.AddListener<bool>("OnAuthentication", OnAuthentication);
		Messenger.AddListener("UpdatePlayerShipPrefs", UpdateCharacterInformation);

		if(!FacebookController.IsAuthenticated)
		{
			avatarRoot.SetActive(false);
		}
	}

	private void OnDisable()
	{
		LevelStateManager.Instance.onLevelStatesUpdated -= onLevelStatesUpdated;
		Messenger.RemoveListener<bool>("OnAuthentication", OnAuthentication);
		Messenger.RemoveListener("UpdatePlayerShipPrefs", UpdateCharacterInformation);
	}

	void UpdateCharacterInformation()
	{
		ActivateCharacterOrShip();
		UpdateView();
	}

	private void OnAuthentication(bool authenticated)
	{
		if(!authenticated)
		{
			avatarRoot.SetActive(false);
		}
	}

	// Use this for initialization
	void Start () 
	{		
		cachedTransform = transform;


		// Only the first node to start fills the shared camera data.
		if (nodeCameraTransform == null)
		{
			Camera mapCamera = NGUITools.FindCameraForLayer(gameObject.layer);
			nodeCameraTransform = mapCamera.transform;
			cameraRadius = mapCamera.orthographicSize;
			Vector3 dimensions = NGUIMath.CalculateAbsoluteWidgetBounds(transform).size;
			// The largest dimension of this node's widgets serves as its radius.
			boundsRadius = Mathf.Max(dimensions.x, Mathf.Max(dimensions.y, dimensions.z));		
		}

		// When this node is to the right of the previous one, the frames are mirrored and moved to
		// the opposite side of the node.
		if(previousLevelNodeTransform) //Flip
		{
			if(cachedTransform.localPosition.x > previousLevelNodeTransform.localPosition.x)
			{
				charOrShipFrame.transform.localScale = new Vector3(-1, 1, 1);
				shipContainer.transform.localScale = new Vector3(-1, 1, 1);

				Vector3 pos = charOrShipFrame.transform.localPosition;
				pos.x = -pos.x;
				charOrShipFrame.transform.localPosition = pos;

				avatarFrameSprite.flip = UIBasicSprite.Flip.Horizontally;

				Vector3 avatarPos = avatarRoot.transform.localPosition;
				avatarPos.x = -avatarPos.x;
				avatarRoot.transform.localPosition = avatarPos;
			}
		}

	}

	// Update is called once per frame
	void Update () 
	{
		// Within range, the node copies the camera rotation and loads once.
		if (nodeCameraTransform)
		{
			if ((cachedTransform.position - nodeCameraTransform.position).sqrMagnitude <=
			    (boundsRadius + cameraRadius) * 1.2f)
			{
				cachedTransform.rotation = nodeCameraTransform.rotation;			
				
				if (!_isLoaded)
				{
					Load();
				}
			}
		}

		// This range is tighter than the one above: inside it the model pops in, outside it
		// shrinks away. The exact zero or one scale checks only start a tween once the last one
		// has finished.
		if (nodeCameraTransform &&
		    (cachedTransform.position - nodeCameraTransform.position).sqrMagnitude <=
		    (boundsRadius + cameraRadius) * 0.4f)
		{
			if(ship != null || player != null)
			{
				if(characterOrShipRoot.transform.localScale == Vector3.zero)
				{
					SetActiveOrDeactiveRoot(true);
				}
			}
		}
		else
		{
			if(ship != null || player != null)
			{
				if(characterOrShipRoot.transform.localScale == Vector3.one)
				{
					SetActiveOrDeactiveRoot(false);
				}
			}
		}		
	}
	
	void OnClick()
	{	
		// The button sound is chosen by whether the node is unlocked.
		MusicController.Instance.ButtonSoundPlay(State != NodeState.LOCKED);
		// Locked nodes still respond when the level state manager reports that states can't be
		// used.
		if (State != NodeState.LOCKED || !LevelStateManager.Instance.CanUseStates())
		{

			if (LevelMapNodeClickCallback != null)
			{
				LevelMapNodeClickCallback(this);
			}		
		}
	}

	void OnDrag(Vector2 offset)
	{
		if (LevelMapCamera.OnDragCallback != null)
		{
			// The drag offset is halved before it reaches the map camera.
			LevelMapCamera.OnDragCallback(offset / 2);
		}
	}

	private void onLevelStatesUpdated()
	{
		Load();
	}

	private void Load()
	{
		// A level number LevelManager doesn't know leaves _isLoaded false, so Update keeps
		// retrying.
		LevelData level = LevelManager.Instance.GetLevel(levelNumber);
	
		if (level == null) return;

		State = LevelStateManager.Instance.GetLevelState(levelNumber);
		int levelPoints = LevelStateManager.Instance.GetLevelPoints(levelNumber);

		ActivateCharacterOrShip();

		// Stars show only once points exist: the first needs above zero, the second score2 and the
		// third score3. With score2 100 and score3 200, 150 points fill the first two stars and
		// leave the third empty.
		starsRoot.SetActive(levelPoints > 0);
		starsCount = 0;

		if (levelPoints > 0) 
		{
			starSprite1.spriteName = fullSpriteName;
			starsCount++;
		}

		if (levelPoints >= level.score2) 
		{
			starSprite2.spriteName = fullSpriteName;				
			starsCount++;
		} 
		else 
		{
			starSprite2.spriteName = notFullSpriteName;
		}

		if (levelPoints >= level.score3) 
		{
			starSprite3.spriteName = fullSpriteName;				
			starsCount++;
		} 
		else 
		{
			starSprite3.spriteName = notFullSpriteName;
		}

		UpdateView();
		
		_isLoaded = true;
	}

	/// <summary>
	/// Colours the circle by state. Once the unlockable character or ship is bought or shown, it
	/// hides the model and drops the reference so Update stops tweening it.
	/// </summary>
	public void UpdateView()
	{
		if (levelNumberLabel != null)
		{
			levelNumberLabel.text = levelNumber.ToString();
		}

		if(State == NodeState.LOCKED) circleSprite.color = colorLocked;
		else if(State == NodeState.PASSED) circleSprite.color = colorPassed;
		else if(State == NodeState.OPEN) circleSprite.color = colorOpened;

		if(ship != null)
		{
			if(ship.isBought == 1 || ship.isShow == 1)
			{
				characterOrShipRoot.SetActive(false);
				ship = null;
			}
		}
		if(player != null)
		{
			if(player.isBouth == 1 || player.isShow == 1)
			{
				characterOrShipRoot.SetActive(false);
				player = null;
			}
		}
	}

	/// <summary>
	/// Passed levels and level one never show a model. Otherwise it returns early if either
	/// container already has a child, so each node spawns at most once. A matching character and a
	/// matching ship are looked up, and each is spawned at zero scale for Update to pop in. When
	/// both match, the ship is set up last and takes the avatar.
	/// </summary>
	public void ActivateCharacterOrShip()
	{
		if (State == NodeState.PASSED || levelNumber == 1) 
		{
			if(characterOrShipRoot != null)
			{
				characterOrShipRoot.SetActive(false);
			}
		} 
		else 
		{			
			if(characterOrShipRoot == null || playerContainer == null || playerContainer.transform.childCount > 0 ||
			   shipContainer == null || shipContainer.transform.childCount > 0)
			   return;

			player = PlayersController.Instance.playerCharacterList.Find(p => p.characterData.levelAvailable == levelNumber &&
			                                                             p.isBouth == 0 && p.isShow == 0);

			if(player != null)
			{
				characterOrShipRoot.SetActive(true);
				characterOrShipRoot.transform.localScale = Vector3.zero;
				CharShipAvatar av = charOrShipFrame.GetComponent<CharShipAvatar>();
				if(av != null)
				{
					av.SetOwner(null, player);
				}
				GameObject playerObj = NGUITools.AddChild(playerContainer, PlayersController.Instance.ReturnPlayerCog(player));
				playerObj.transform.localPosition = Vector3.zero;
				// The character model is shown at half its prefab scale.
				playerObj.transform.localScale = playerObj.transform.localScale / 2;
			}

			ship = ShipsController.Instance.shipList.Find(p => p.shipData.levelAvailable == levelNumber &&
			                                              p.isBought == 0 && p.isShow == 0);
			
			if(ship != null)
			{
				characterOrShipRoot.SetActive(true);
				characterOrShipRoot.transform.localScale = Vector3.zero;
				CharShipAvatar av = charOrShipFrame.GetComponent<CharShipAvatar>();
				if(av != null)
				{
					av.SetOwner(ship, null);
				}
				// The ship prefab is loaded from Resources by its workName.
				GameObject prefab = (GameObject)Resources.Load(ship.shipData.workName);
				GameObject shipObj = (GameObject)Instantiate(prefab);
				// The prefab scale is saved before parenting so the halving starts from the prefab
				// value.
				Vector3 scale = shipObj.transform.localScale;
				shipObj.transform.parent = shipContainer.transform;
				shipObj.transform.localRotation = Quaternion.identity;
				// The ship is tilted 20 degrees about the container's position and placed 100
				// units back along local z.
				shipObj.transform.RotateAround(shipContainer.transform.position, Vector3.left, 20);
				shipObj.transform.localPosition = new Vector3(0, 0, -100);
				shipObj.transform.localScale = scale * 0.5f;
			}
		}
	}

	/// <summary>
	/// Ignores requests while a tween runs. It snaps to the start scale and tweens over 0.2 s with
	/// the bounce curve; a one-shot onFinished handler then clears isProcess.
	/// </summary>
	private void SetActiveOrDeactiveRoot(bool active)
	{
		if(isProcess) return;
		if(ts != null && ts.enabled) return;

		isProcess = true;

		if(active)
		{
			characterOrShipRoot.transform.localScale = Vector3.zero;
			ts = TweenScale.Begin(characterOrShipRoot.gameObject, 0.2f,Vector3.one);
			ts.animationCurve = this.curve;
		}
		else
		{
			characterOrShipRoot.transform.localScale = Vector3.one;
			ts = TweenScale.Begin(characterOrShipRoot.gameObject, 0.2f,Vector3.zero);
			ts.animationCurve = this.curve;
		}

		EventDelegate.Add(ts.onFinished, FinishTweenScale, true);

	}

	private void FinishTweenScale()
	{
		isProcess = false;
	}
}
