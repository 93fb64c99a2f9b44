/*
 * Scrolls the level map by changing one progress value, percentage, along the camera path. Drags
 * and wheel input build momentum that Update spends over frames. Every change seeks the path
 * animators, copies the camera pose to the background, and freezes the map animators at that point
 * of their clip. While dragging, percentage may overshoot the padding range by springOffset. After
 * release, Update springs it back to the nearest padding bound. A static drag callback lets other
 * widgets forward their drags here.
 */
using UnityEngine;

public class LevelMapCamera : MonoBehaviour
{
	public CameraPath cameraPath;
	public float scrollWheelFactor;
	public Transform cameraTransform;
	public Transform backgroundTransform;
	public CameraPathAnimator[] cameraPathAnimators;
	public Animator[] animators;

	/// <summary>
	/// Each enabled instance subscribes its OnDrag, so components such as avatars scroll the map by
	/// invoking this.
	/// </summary>
	public static Callback<Vector2> OnDragCallback;

	/// <summary>
	/// How far percentage may overshoot the padding while dragging before the spring pulls it back.
	/// </summary>
	public float springOffset = 0.004f;

	/// <summary>
	/// Resting bounds for percentage. MoveTo stays inside them, and the spring returns to them.
	/// </summary>
	public float paddingTop = 0.783f;
	public float paddingBottom = 0.008f;

	public float scale = 1f;

	Vector2 mMomentum = Vector2.zero;
	float mScroll = 0f;

	public UIDragObject.DragEffect dragEffect = UIDragObject.DragEffect.MomentumAndSpring;

	public bool smoothDragStart = true;

	public float momentumAmount = 35f;

	bool mPressed = false;

	bool mDragStarted = false;

	UIRoot mRoot;

	private bool springMovement = false;
	private float targetPercentage;
	private float percentage;
	/// <summary>
	/// Once percentage is this close to the spring target, it snaps there and the spring stops.
	/// </summary>
	private float springThreshold = 0.00001f;

	private static LevelMapCamera _instance;

	public static LevelMapCamera Instance { get { return _instance; } }

	/// <summary>
	/// The first instance becomes Instance and survives scene loads. Later instances are not
	/// registered.
	/// </summary>
	void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	private void OnEnable()
	{
		OnDragCallback += OnDrag;
	}

	private void OnDisable()
	{
		OnDragCallback -= OnDrag;
	}

	void Start()
	{
		mRoot = NGUITools.FindInParents<UIRoot>(gameObject);
	}

	public bool ConstrainToBounds(bool immediate)
	{
		return false;
	}

	void OnPress(bool isPressed)
	{
		if (enabled && NGUITools.GetActive(gameObject))
		{
			Press(isPressed);
		}
	}

	void OnDrag(Vector2 delta)
	{
		if (enabled && NGUITools.GetActive(gameObject))
		{
			Drag(delta);
		}
	}

	void OnScroll(float delta)
	{
		if (enabled && NGUITools.GetActive(gameObject))
		{
			Scroll(delta);
		}
	}

	public void Press(bool isPressed)
	{
		if (isPressed)
		{
			mDragStarted = false;
		}

		mPressed = isPressed;

		if (isPressed)
		{
			// Remove all momentum on press
			mMomentum = Vector2.zero;
			mScroll = 0f;
			springMovement = false;
		}
		else if (dragEffect == UIDragObject.DragEffect.MomentumAndSpring)
		{
			ConstrainToBounds(false);
		}
	}

	public void Drag(Vector2 delta)
	{
		// With smoothDragStart, the first drag event after each press is dropped.
		if (smoothDragStart && !mDragStarted)
		{
			mDragStarted = true;
			return;
		}

		// Tells NGUI to decide whether the touch still counts as a click from how far it moved.
		UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;
		if (mRoot != null) delta *= mRoot.pixelSizeAdjustment;

		// Only the y part scrolls the map. Momentum moves 67% of the way toward adding
		// momentumAmount*0.01 of the delta, which is 0.35 with the default.
		var newDelta = Vector2.Scale(delta, Vector2.one * scale);

		Move(newDelta.y);
		mMomentum = Vector2.Lerp(mMomentum, mMomentum + newDelta * (0.01f * momentumAmount), 0.67f);

		if (dragEffect != UIDragObject.DragEffect.MomentumAndSpring && ConstrainToBounds(true))
		{
			mMomentum = Vector2.zero;
			mScroll = 0f;
		}
	}

	public void Scroll(float delta)
	{
		if (enabled && NGUITools.GetActive(gameObject))
		{
			// Reversing the wheel direction discards scroll built up the other way.
			if (Mathf.Sign(mScroll) != Mathf.Sign(delta)) mScroll = 0f;
			mScroll += delta * scrollWheelFactor;
		}
	}


	/// <summary>
	/// Released and out of bounds: percentage springs toward the target at strength 13 and snaps
	/// within springThreshold. Released: wheel scroll turns into momentum and decays, and momentum
	/// above 0.01 moves the map by its dampened y. Pressed: wheel scroll and spring are cancelled
	/// and only the bounds check runs.
	/// </summary>
	void Update()
	{
		var delta = RealTime.deltaTime;
		if (!mPressed && springMovement)
		{
			// Remove all motion as we're now working with a percentage instead
			mScroll = 0;
			mMomentum = Vector2.zero;
			percentage = NGUIMath.SpringLerp(percentage, targetPercentage, 13f, Time.deltaTime);

			if (springThreshold >= Mathf.Abs(targetPercentage - percentage))
			{
				this.percentage = this.targetPercentage;
				springMovement = false;
			}

			Move(0f);
		}

		if (mPressed)
		{
			springMovement = false;
			mScroll = 0;
			CheckNeedSpringMovement();
		}
		else
		{
			// Each frame's scroll is added to momentum on both axes, times 20, while mScroll
			// springs back toward zero.
			mMomentum += Vector2.one * scale * (mScroll * 20f);
			mScroll = NGUIMath.SpringLerp(mScroll, 0f, 20f, delta);

			if (mMomentum.magnitude > 0.01f)
			{
				// Returning here skips the trailing dampen, because SpringDampen has already
				// dampened the momentum this frame.
				Move(NGUIMath.SpringDampen(ref mMomentum, 9f, delta).y);
				return;
			}
			mScroll = 0f;
		}
		// Dampen the momentum
		NGUIMath.SpringDampen(ref mMomentum, 9f, delta);
	}

	/// <summary>
	/// Turns an offset in map units into a fraction of Distance. With Distance 1000, an offset of
	/// 50 moves percentage by 0.05. The result is held within the padding widened by springOffset,
	/// 0.004 to 0.787 with the defaults, and the bounds check then queues a spring if needed.
	/// </summary>
	public void Move(float offset)
	{
		if (cameraPath != null)
		{
			float pathLength = LevelMapLevels.Instance.Distance;
			percentage = Mathf.Clamp01(percentage + offset / pathLength);

			percentage = Mathf.Clamp(percentage, paddingBottom - springOffset, paddingTop + springOffset);
			percentage = Mathf.Clamp01(percentage);

			if (cameraPathAnimators != null)
			{
				for (int i = 0; i < cameraPathAnimators.Length; i++)
				{
					if (cameraPathAnimators[i] != null)
					{
						cameraPathAnimators[i].Seek(percentage);
					}
				}
			}
			if (cameraTransform != null)
			{
				// The background copies the camera's pose after the path animators have sought, so
				// both show the same spot.
				backgroundTransform.position = cameraTransform.position;
				backgroundTransform.rotation = cameraTransform.rotation;
			}
			if (animators != null)
			{
				for (int i = 0; i < animators.Length; i++)
				{
					if (animators[i] != null)
					{
						// Playing at normalized time percentage with speed 0 pins each clip to the
						// scroll position instead of letting it run.
						animators[i].Play("LevelMapAnimation", -1, percentage);
						animators[i].speed = 0;
					}
				}
			}

			CheckNeedSpringMovement();

		}
	}

	/// <summary>
	/// Jumps to an absolute distance along the map, clamped to the strict padding range with no
	/// overshoot, so no spring is needed. For example, pos 400 with Distance 1000 gives 0.4.
	/// Momentum is left as it was.
	/// </summary>
	public void MoveTo(float pos)
	{
		if (cameraPath != null)
		{
			float pathLength = LevelMapLevels.Instance.Distance;
			percentage = Mathf.Clamp01(pos / pathLength);

			percentage = Mathf.Clamp(percentage, paddingBottom, paddingTop);

			if (cameraPathAnimators != null)
			{
				for (int i = 0; i < cameraPathAnimators.Length; i++)
				{
					if (cameraPathAnimators[i] != null)
					{
						cameraPathAnimators[i].Seek(percentage);
					}
				}
			}

			if (cameraTransform != null)
			{
				backgroundTransform.position = cameraTransform.position;
				backgroundTransform.rotation = cameraTransform.rotation;
			}
			if (animators != null)
			{
				for (int i = 0; i < animators.Length; i++)
				{
					if (animators[i] != null)
					{
						animators[i].Play("LevelMapAnimation", -1, percentage);
						animators[i].speed = 0;
					}
				}
			}
		}
	}

	/// <summary>
	/// The violated bound becomes the spring target. Inside the bounds, any pending spring is
	/// cancelled.
	/// </summary>
	private void CheckNeedSpringMovement()
	{

		if (percentage < paddingBottom)
		{
			targetPercentage = paddingBottom;
			springMovement = true;
		}
		else
		if (percentage > paddingTop)
		{
			targetPercentage = paddingTop;
			springMovement = true;
		}
		else
		{
			springMovement = false;
		}

	}
}
