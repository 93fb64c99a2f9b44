/*
 * When triggered, a bomb gathers the tiles of its pattern, sorts them by squared distance from
 * itself and switches to its fire state. BurnCoroutine then walks that same list outward ring by
 * ring, chaining into other bombs and scoring and clearing objects on the tiles it hits. The
 * shared tiles list is filled only by PerformAction, so BurnCoroutine depends on that call having
 * come first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Bomb : BaseObject {

	public FillerType type;

	/// <summary>
	/// Set before base.PerformAction so that chained bombs acting back on this one return at once
	/// instead of recursing.
	/// </summary>
	private bool wasTriggered = false;

	public float duration=0.2f;

	public ParticleSystem fireCenterParticle;
	public List<ParticleSystem> fireLineParticle= new List<ParticleSystem>();

	/// <summary>
	/// Holds the squared distance of the last ring that caused a pause. Starting at -1 makes the
	/// first tile always differ by at least 1, so it always pauses.
	/// </summary>
	private float prevDist = -1f;

	protected BombFireState fireState = new BombFireState ();

	private List<Tile> tiles = new List<Tile>();

	public override ObjectDirection Direction {
		get {
			return base.Direction;
		}
		set {
		}
	}

	protected override void Awake()
	{
		base.Awake();
	}

	public override void PerformAction (BaseObject obj) {
		if (wasTriggered)
			return;

		wasTriggered = true;

		base.PerformAction (obj);
		
		PlayParticleCenter ();

		if (type == FillerType.VERTICAL) { 
			tiles.AddRange(Board.Instance.GetColumnTiles (currentTile));	
		} else if (type == FillerType.HORIZONTAL) {
			tiles.AddRange(Board.Instance.GetRowTiles (currentTile));
		} else if (type == FillerType.CROSS) {
			tiles.AddRange(Board.Instance.GetColumnTiles (currentTile));
			tiles.AddRange(Board.Instance.GetRowTiles (currentTile));
		} else if (type == FillerType.RADIAL) {
			tiles.AddRange(Board.Instance.GetRadialTiles (currentTile));
		} else if (type == FillerType.DIAGONAL) {
			tiles.AddRange(Board.Instance.GetDiagonalTiles (currentTile));
		}

		Tile center = GetTile ();
		// Sorts nearest first. With the bomb at (2,2), tile (3,3) scores 2 and tile (2,4) scores
		// 4, so (3,3) burns earlier.
		tiles.Sort ((t1, t2) => (Mathf.Pow (t1.Y - center.Y, 2) + Mathf.Pow (t1.X - center.X, 2)).CompareTo(Mathf.Pow (t2.Y - center.Y, 2) + Mathf.Pow (t2.X - center.X, 2)));

		fireState.nextState = idleState;
		fsa.SetState (fireState);

		if(!GameController.Instance.AchievedGoalOfObjectIfPresent(GetTypeName(), 0)) {
			TransferObjectWithEffectToHUD(0.6f);
		}
	}

	public System.Collections.IEnumerator BurnCoroutine (Callback onFinishBurn) {
		Tile center = GetTile ();
		float dist = 0;

		foreach (Tile tile in tiles) {
			dist = Mathf.Pow (tile.Y - center.Y, 2) + Mathf.Pow (tile.X - center.X, 2);
			// Tiles whose squared distance matches the previous one within 0.1 burn in the same
			// frame, and each new distance waits 0.05 s. Distances 1, 1, 4 therefore give a pause,
			// two burns, a pause, then one burn.
			if (Mathf.Abs (prevDist - dist) > 0.1f) {
				prevDist = dist;
				yield return new WaitForSeconds (0.05f);
			}

			Bomb bomb = tile.GetObject <Bomb> ();
			if (bomb != null) {
				// Skips this bomb if its own tile is among the gathered tiles.
				if (bomb == this)
					continue;

				bomb.PerformAction (this);
			} else if (!tile.IsFree || type == FillerType.RADIAL) {
				PlayParticle(tile);
				GameController.Instance.currentLevelAchievments.earnNPoints += ScoreCounter.Instance.CountStep (tile,true,false,true);				
				tile.RemoveObjectsWithEffect (Player.OppositeFilter, ForceField.OppositeFilter);
			}
		}

		GetTile ().RemoveObjectsWithEffect (Player.OppositeFilter, ForceField.OppositeFilter);

		if (onFinishBurn != null)
			onFinishBurn ();
	}

	private void PlayParticleCenter()
	{
		if (type == FillerType.RADIAL && fireCenterParticle != null) {
			Play(fireCenterParticle);
		} else if (fireLineParticle.Count > 0) {
			foreach (ParticleSystem part in fireLineParticle) {
				Play(part);
			}
		}
	}

	private void PlayParticle(Tile tile)
	{
		if (tile.fireBallParticle != null) {
			Play (tile.fireBallParticle.GetComponent<ParticleSystem> ());
		}
		if (tile.crystalDestroyFireParticle != null) {
			Play (tile.crystalDestroyFireParticle.GetComponent<ParticleSystem> ());
		}
	}

	private void Play(ParticleSystem part)
	{
		// Tile particles are reparented too, so every effect ends up under the bomb's tile.
		part.transform.parent = GetTile ().transform;
		part.gameObject.SetActive (true);
		part.Play ();
	}

	public static bool Filter (BaseObject obj) {
		return obj is Bomb;
	}
	
	public static bool OppositeFilter (BaseObject obj) {
		return !Filter (obj);
	}

	public enum FillerType {
		VERTICAL = 0,
		HORIZONTAL,
		CROSS,
		RADIAL,
		DIAGONAL
	}

	public override string GetTypeName () {
		return "Bomb";
	}
	
	public override void UseObjectAchievement () {
		AchievementsManager.Instance.IncrementParameterValue (AchievementParameters.BOMB_COUNT_PASSED);
	}

	public override string Action () {
		return Localization.Get("lbl_action_bomb");
	}
}
