/*
 * Runs the planet ship sequence as a singleton. The ship object is placed at a terrain section's
 * start, and the root animator plays that section's run clips. Between runs, coroutines fade a
 * weighted idle layer in and out. Update advances the sequence whenever looping, a one-shot
 * request, a pending idle or a queued step is set and the current clip is within idleFadeTime of
 * its end. Sounds come from the ShipRoot, and _isBlockedBoard stays set after each run until
 * RemoveBlocker is called, as ShipRoot and ShipController do.
 */
using UnityEngine;
using System.Collections;

public class PlanetEnvironment : MonoBehaviour
{
	public PlanetSectionManager sectionManager;
	public GameObject shipObject;
	public Animator shipRootAnimator;
	public Animator shipAnimator;
	public GameObject shipRoot;

	public Transform cameraPlanet;
	public Transform rootMarker;
	public Transform rootCamera;

	public bool loopAnimation;
	public ShipRoot ship;

	private PlanetSection currentSection;
	private bool playAnimationOnce = false;

	private static PlanetEnvironment _instance;
	
	public static PlanetEnvironment Instance
	{
		get
		{
			return _instance;
		}
	}
	
	/// <summary>
	/// Local positions of the ship object's children, captured in Start.
	/// </summary>
	private Vector3[] childPositions;
	private bool playIdle = false;
	/// <summary>
	/// Seconds to fade the idle layer fully in or out; it is also how early before a clip ends the
	/// next step may start.
	/// </summary>
	public float idleFadeTime = .1f;
	public bool QueueNextAnimation {get;set;}

	// Use this for initialization
	void Awake()
	{
		// A second instance destroys its own game object.
		if (_instance == null)
		{
			_instance = this;
		}
		else
		{
			Destroy(gameObject);
		}
	}

	void Start ()
	{
		QueueNextAnimation = false;
		if (childPositions == null || childPositions.Length != shipObject.transform.childCount)
			childPositions = new Vector3[shipObject.transform.childCount];
	
		for (int i=0;i<shipObject.transform.childCount;i++)
			childPositions[i] = shipObject.transform.GetChild(i).localPosition;
	}

	void Update()
	{
		if(loopAnimation || playAnimationOnce || playIdle || QueueNextAnimation)
		{
			if(!IsPlayingRealAnimation())
			{
				PlayNextAnimation();
				QueueNextAnimation = false;
			}
		}
		// The one-shot request lasts a single frame.
		playAnimationOnce = false;
	}
	
	private bool _isBlockedBoard = false;
	public bool IsPlayingAnimation()
	{
		return _isBlockedBoard;
	}

	private bool IsPlayingRealAnimation()
	{
		if(shipRootAnimator == null) return false;

		AnimatorStateInfo animationState = shipRootAnimator.GetCurrentAnimatorStateInfo(0);		
		
		// True while more than idleFadeTime of the base-layer state remains. A 2 s clip at
		// normalizedTime 0.96 has 0.08 s left, so with a 0.1 fade it counts as done.
		return animationState.length * animationState.normalizedTime + idleFadeTime < animationState.length;
	}

	public void PlayNextAnimation()
	{
		// Steps alternate: a run clip sets playIdle, so the following call fades idle in instead.
		if(playIdle)
		{
			PlayIdle();
			playIdle = false;
			return;
		}

		playIdle = true;
		ship.flyEffect.PlayEffect(true);

		// A section with a second clip plays that clip before moving on. Otherwise the ship is
		// reparented to the next section's start and that section's first clip plays.
		if (currentSection != null && currentSection.CurAnimation == currentSection.animationName1 && 
		    !string.IsNullOrEmpty(currentSection.animationName2))
		{
			currentSection.CurAnimation = currentSection.animationName2;
			PlayRunAnimation(currentSection.animationName2);
		}
		else
		{
			currentSection = sectionManager.GetNextSection(currentSection);
			shipObject.transform.parent = currentSection.sectionStart.transform;
			shipObject.transform.position = currentSection.sectionStart.transform.position;
			shipObject.transform.rotation = currentSection.sectionStart.transform.rotation;
			
			currentSection.CurAnimation = currentSection.animationName1;
			PlayRunAnimation(currentSection.animationName1);
			// The marker is placed at the end of the frame, after the new placement.
			StartCoroutine(RootMarkerSet());
		}
		_isBlockedBoard = true;
	}

	IEnumerator RootMarkerSet()
	{
		yield return new WaitForEndOfFrame();
		rootMarker.position = shipObject.transform.position;
	}

	public void RemoveBlocker()
	{
		_isBlockedBoard = false;
	}

	void PlayRunAnimation(string animationName)
	{
		shipRootAnimator.Play(animationName, 0, 0f);
		// Stopping coroutines cancels any idle fade-in before the idle layer is faded out.
		StopAllCoroutines();
		StartCoroutine(FadeOutIdle());
	}
	
	IEnumerator FadeInIdle()
	{
		shipRootAnimator.Play("Idle_Layer.Idle", 1, 0f);
		float weight = shipRootAnimator.GetLayerWeight(1);
		while(weight < 1f)
		{
			weight += Time.deltaTime / idleFadeTime;
			weight = Mathf.Clamp01(weight);
			shipRootAnimator.SetLayerWeight(1, weight);
			yield return null;
		}
	}
	
	IEnumerator FadeOutIdle()
	{
		float weight = shipRootAnimator.GetLayerWeight(1);
		while(weight > 0f)
		{
			weight -= Time.deltaTime / idleFadeTime;
			weight = Mathf.Clamp01(weight);
			shipRootAnimator.SetLayerWeight(1, weight);
			yield return null;
		}
	}
	
	public void PlayAnimationOnce()
	{
		loopAnimation = false;
		playAnimationOnce = true;
	}

	public void PlayIdle()
	{
		StopAllCoroutines();
		StartCoroutine(FadeInIdle());
	}

	public void PlayLanding()
	{
		// When no clip is still playing, the ship is first reset to the start section.
		if(!IsPlayingRealAnimation())
		{
			SetShipAtStart();
		}
		MoveToStartShip();
		ship.landingEffect.PlayEffect(true);
		PlayRunAnimation("Ship_Fly_In");
		playIdle = true;
	}

	public void PlayFlyAway()
	{
		ship.flyAwayEffect.PlayEffect(true);
		StartCoroutine(FlyAfterFrame());
	}

	IEnumerator FlyAfterFrame()
	{
		yield return new WaitForEndOfFrame();

		// Only the vertical offset between the marker and the ship root is kept; the camera and
		// ship root are then recentred horizontally before the fly-out clip.
		Vector3 delta = rootMarker.position - shipRoot.transform.position;		
		shipObject.transform.position = shipRoot.transform.position + new Vector3(0, delta.y, 0);
		shipObject.transform.rotation = shipRoot.transform.rotation;

		rootCamera.localPosition = new Vector3(0, rootCamera.localPosition.y, -2);
		shipRoot.transform.localPosition = new Vector3(0, shipRoot.transform.localPosition.y, 0);
		
		PlayRunAnimation("Ship_fly_Out");
	}

	public void MoveAwayShip()
	{
		shipRoot.SetActive(false);
	}

	public void MoveToStartShip()
	{
		shipRoot.SetActive(true);
	}

	public void StopAllCoroutin()
	{
		StopAllCoroutines();
	}

	public void SetShipAtSection(PlanetSection section)
	{
		currentSection = sectionManager.GetPreviousSection(section);
		shipObject.transform.parent = section.sectionStart.transform;
		shipObject.transform.position = section.sectionStart.transform.position;
		shipObject.transform.rotation = section.sectionStart.transform.rotation;
		rootMarker.position = shipObject.transform.position;
	}
	
	public void SetShipAtStart()
	{
		// The ship starts at the second section. SetShipAtSection records the first section as
		// current, so the next step moves on to the second again.
		SetShipAtSection(sectionManager.GetNextSection(sectionManager.GetNextSection(null)));
	}

	void OnEnable()
	{
		Messenger.AddListener("DisableCallbackForTutorial", StopAllCoroutin);
	}

	void OnDisable()
	{
		// Fog is switched off whenever this component is disabled.
		RenderSettings.fog = false;
		Messenger.RemoveListener("DisableCallbackForTutorial", StopAllCoroutin);
	}
}
