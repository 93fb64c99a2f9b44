/*
 * A board object that fires once. The first PerformAction runs the base handling and switches the
 * state machine to a clear state whose follow-on state is idle. Later triggers only flag the
 * incoming object as moved. ShowAnimation takes a target tile and an index into three parallel
 * lists: the ray objects and the red and white glow particle systems. It stretches and rotates
 * that ray toward the tile and plays both glows at the tile. The Direction setter discards
 * assignments, so the facing stays whatever the base class holds.
 */
using UnityEngine;
using System.Collections.Generic;

public class Cleaner : BaseObject {
	
	public override ObjectDirection Direction {
		get { return base.Direction; }
		set { }
	}
	
	public GameObject tilePrefab;
	public Material rayMaterial;
	/// <summary>
	/// Latch set on the first activation and never cleared here.
	/// </summary>
	bool wasActivated = false;
	public List<GameObject> rays = new List<GameObject>();
	public List<ParticleSystem> clearGlowRedList = new List<ParticleSystem>();
	public List<ParticleSystem> clearGlowWhiteList = new List<ParticleSystem>();
	
	protected CleanerClearState clearState = new CleanerClearState();
	
	public override void PerformAction (BaseObject obj) {
		if (wasActivated) {
			obj.HasMoved = true;
			return;
		}
		
		base.PerformAction (obj);
		
		wasActivated = true;
		// The follow-on state is assigned before SetState, so the clear state already knows to
		// return to idle when it is entered.
		clearState.nextState = idleState;
		
		fsa.SetState(clearState);
	}

	public void	DeleteRays() {
		foreach (var item in rays) {
			Destroy(item);
		}
	}

	public	void	ShowAnimation(Tile destination, int index) {
		ShowRay(destination, index);
		ShowGlowParticl(destination, index);
	}

	void	ShowRay(Tile destination, int index) {
		// There is no ray for an index at or past the list count. For example, index 3 with three
		// rays returns here.
		if (index + 1 > rays.Count) {
			return;
		}
		if (destination == null) {
			return;
		}
		GameObject ray = rays[index];
		if (ray == null) {
			return;
		}
		Vector3 destTranslate = destination.transform.localPosition;
		Vector3 selfTranslate = GetTile().transform.localPosition;
		// This is the distance between the two tiles' local positions. The x scale is length / 4,
		// so tiles 8 units apart give a scale of 2.
		float	lenght = (selfTranslate - destTranslate).magnitude;

		ray.transform.localScale = new Vector3(lenght / 4.0f, 1.0f, 1.0f);
		ray.transform.localRotation = Quaternion.identity;
		// Vector3.Angle is unsigned (0 to 180 degrees), so the sign comes from height. A target
		// below the cleaner gets a negative rotation about Z, and any other target gets a positive
		// one.
		if (selfTranslate.y > destTranslate.y) {
			ray.transform.Rotate(Vector3.forward, -Vector3.Angle (Vector3.right, destTranslate - selfTranslate));
		}
		else {
			ray.transform.Rotate(Vector3.forward, Vector3.Angle (Vector3.right, destTranslate - selfTranslate));
		}
	}

	void ShowGlowParticl(Tile destination, int index) {
		// Both glow lists need an entry at index, otherwise no glow plays.
		if (index + 1 > clearGlowRedList.Count || index + 1 > clearGlowWhiteList.Count) {
			return;
		}
		if (destination == null) {
			return;
		}
		destination.DestroyCrystalParticlePlay();
		clearGlowRedList[index].gameObject.SetActive(true);
		clearGlowRedList[index].transform.position = destination.transform.position;
		// The glows are first placed at the destination's world position and then reparented to
		// the cleaner's tile. Assigning transform.parent keeps their world position.
		clearGlowRedList[index].transform.parent = GetTile().transform;
		clearGlowRedList[index].Play();
		
		clearGlowWhiteList[index].gameObject.SetActive(true);
		clearGlowWhiteList[index].transform.position = destination.transform.position;
		clearGlowWhiteList[index].transform.parent = GetTile().transform;
		clearGlowWhiteList[index].Play();
	}
		
	public override string GetTypeName() {
		return "Cleaner";
	}
	
	public override void UseObjectAchievement () 
	{
		AchievementsManager.Instance.IncrementParameterValue(AchievementParameters.DESTROYED_ON_CLEANER, 1);
	}
    public override string Action()
    {
        return Localization.Get("lbl_action_cleaner");
    }
}
