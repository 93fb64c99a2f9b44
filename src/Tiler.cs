/*
 * When acted on, plays the shared tiler effect and enters a spawn state that returns to idle. Glow
 * particles are then flown one at a time from this piece's tile to target tiles along a curved
 * path, and each target is marked occupied when its glow lands. The piece's direction cannot be
 * changed, and uses are counted for achievements.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Tiler : BaseObject
{
	public List<ParticleSystem> listOfGlows = new List<ParticleSystem>();
	int amountSpawned = 0;
	//animator & states
	protected TilerSpawnState tilerState = new TilerSpawnState();
	//public methods
	public override ObjectDirection Direction
	{
		get
		{
			return base.Direction;
		}
		// Assignments are ignored, so a tiler always reports the base direction.
		set
		{
		}
	}

	public override void PerformAction(BaseObject obj)
	{
		base.PerformAction(obj);
		GameController.Instance.tilerEffect.PlayEffect();
		tilerState.nextState = idleState;
		fsa.SetState(tilerState);
	}

	public void TriggerButterflyes(Tile destination, int index, Callback onFinished)
	{		
        // An index past the end of listOfGlows flies nothing and calls onFinished at once, so at
        // most listOfGlows.Count glows can fly. Each glow is reparented to the current tile and
        // starts at its centre.
        if (index + 1 > listOfGlows.Count)
		{
			if (onFinished != null)
				onFinished();
			return;
		}
		listOfGlows[index].gameObject.SetActive(true);

		listOfGlows[index].transform.parent = GetTile().transform;
		listOfGlows[index].transform.localPosition = Vector3.zero;

		listOfGlows[index].Play();
		StartCoroutine(Fly(destination,index,onFinished));
	}

	private float maxH = 0.15f;
	/// <summary>
	/// Moves the glow in N=6 steps 0.02 s apart, each covering a sixth of the straight distance
	/// plus a sideways offset along the normal. The offsets are differences of h(p)=1-(2p-1)^2, so
	/// they sum to zero. For example, step 1 adds 1-4/9=5/9 of maxH. The glow peaks at maxH at step
	/// 3 and lands on the straight line.
	/// </summary>
	IEnumerator Fly(Tile destination, int index, Callback onFinished)
	{
		int N = 6;
		float distance = (GetTile().transform.position - destination.transform.position).magnitude;
		Vector3 direction = destination.transform.position - GetTile().transform.position;
		Vector3 normal = Vector3.Cross(Vector3.forward, direction);
		normal = normal.normalized;
        // Even and odd indexes bend to opposite sides, so consecutive glows arc apart.
        if (index % 2 == 0)
		{
			normal *= -1;
		}
		for (int i = 1; i < N + 1; i++)
		{
			float part = (float)i / N;
			float deltaH = -Mathf.Pow((part * 2 - 1), 2) + Mathf.Pow((float)(i - 1) / N * 2 - 1, 2);
			listOfGlows[index].transform.Translate(direction.normalized / N * distance);
			listOfGlows[index].transform.Translate(normal * deltaH * maxH);
			yield return new WaitForSeconds(0.02f);
		}
		// The tile is marked occupied only after the last step, before onFinished runs and the
		// glow is destroyed.
		destination.State = TileState.OCCUPIED;
		if (onFinished != null)
			onFinished();
		Destroy(listOfGlows[index].gameObject);
	}

	public override string GetTypeName()
	{
		return "Tiler";
	}

    public override void UseObjectAchievement()
    {
        AchievementsManager.Instance.IncrementParameterValue(AchievementParameters.USE_TILER, 1);
    }

	public override string Action()
	{
		return Localization.Get("lbl_action_tiler");
	}
}
