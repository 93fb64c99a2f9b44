/*
 * Turns state names into Animator triggers, resetting the previous trigger first so only one stays
 * pending. Landing also clears the planet board blocker, and FlyOut schedules the game
 * controller's popup after 0.1 s.
 */
using UnityEngine;

public class ShipController : MonoBehaviour 
{
	private Animator animator;
	private string lastState = string.Empty;

	void Awake()
	{
		animator = GetComponent<Animator>();
	}

	public void GotoAnimState(string s)
	{
		if (s == "Landing")
		{
			PlanetEnvironment.Instance.RemoveBlocker();
		}

		if(s == "FlyOut")
		{
			StartCoroutine(GameController.Instance.PopupDelayCompleted(0.1f));
		}
		
		if (lastState != string.Empty)
		{
			animator.ResetTrigger(Animator.StringToHash(lastState));
		}
		
		animator.SetTrigger(Animator.StringToHash(s));
		lastState = s;
	}
}
