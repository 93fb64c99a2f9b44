/*
 * A one-shot object. When triggered, it gathers tiles in a pattern chosen by type: column, row,
 * both, radial or diagonal. It sorts them by squared distance from itself and fills them ring by
 * ring in a coroutine. Free, non-void tiles that pass the force-field check become OCCUPIED, and
 * any other Filler reached is triggered in turn, which chains reactions. At the end its own tile
 * is occupied unless the player is there, and it removes itself with an effect. Each new distance
 * ring also sends a glow from the center to a tile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Filler : BaseObject {
	
	public enum FillerType {
		VERTICAL,
		HORIZONTAL,
		CROSS,
		RADIAL,
		DIAGONAL
	}
	
	public FillerType type;
	/// <summary>
	/// Re-entry guard, so a chained Filler that triggers this one again returns at once.
	/// </summary>
	bool done = false;

	public	List<ParticleSystem> listOfGlows = new List<ParticleSystem>();
	/// <summary>
	/// Squared distance of the last ring that paused. It starts at -1, so the first tile always
	/// pauses.
	/// </summary>
	float	prevDist = -1.0f;
	
	public override BaseObject.ObjectDirection Direction {
		get { return base.Direction; }
		set { }
	}
	
	public override void PerformAction (BaseObject obj) {
		if (done) {
			return;
		}
		
		done = true;
		
		base.PerformAction (obj);

		List<Tile> targetTiles = new List<Tile>();
		
		if (type == FillerType.VERTICAL) {
			targetTiles.AddRange(Board.Instance.GetColumnTiles(currentTile));
		}
		else if (type == FillerType.HORIZONTAL) {
			targetTiles.AddRange(Board.Instance.GetRowTiles(currentTile));
		}
		else if (type == FillerType.CROSS) {
			targetTiles.AddRange(Board.Instance.GetColumnTiles(currentTile));
			// A tile returned by both the column and the row call is listed, and visited, twice.
			targetTiles.AddRange(Board.Instance.GetRowTiles(currentTile));
		}
		else if (type == FillerType.RADIAL) {
			targetTiles.AddRange(Board.Instance.GetRadialTiles(currentTile));
		}
		else if (type == FillerType.DIAGONAL) {
			targetTiles.AddRange(Board.Instance.GetDiagonalTiles(currentTile));
		}

		Tile center = GetTile();
		// Sorting is by squared distance. With the center at (2,2), tile (2,3) scores 1, (3,3)
		// scores 2 and (2,4) scores 4, so nearer tiles come first.
		targetTiles.Sort((t1, t2) => (Mathf.Pow(t1.Y - center.Y, 2) + Mathf.Pow(t1.X - center.X, 2)).CompareTo(Mathf.Pow(t2.Y - center.Y, 2) + Mathf.Pow(t2.X - center.X, 2)));
				
		StartCoroutine(FillCoroutine(targetTiles));
	
		// A copy flies to the HUD only when the goal check returns false and the trigger was not
		// another Filler.
		if (!GameController.Instance.AchievedGoalOfObjectIfPresent (GetTypeName (), 0) && !(obj is Filler))
		{
			GameObject go = NGUITools.AddChild(gameObject.transform.parent.gameObject, this.gameObject);
			go.GetComponent<BaseObject>().TransferObjectWithEffectToHUD(0.6f);
		}
	}
	
	IEnumerator FillCoroutine(List<Tile> tiles) {
		// The state machine is set to an empty state while the coroutine runs.
		fsa.SetState(new EmptyState());
		
		Tile center = GetTile();
		float dist = 0.0f;
		int index = 0;
		
		foreach (var tile in tiles) {
			dist = Mathf.Pow(tile.Y - center.Y, 2) + Mathf.Pow(tile.X - center.X, 2);
			// It pauses 0.05 s only when the distance differs from the previous ring by more than
			// 0.1. Distances 1, 1, 4 therefore pause twice, and tiles at the same distance fill
			// together.
			if(Mathf.Abs(prevDist - dist) > 0.1f ) {
				prevDist = dist;
				yield return new WaitForSeconds(0.05f);

				TriggerButterflyes (tile, index);
				
			}
			// index counts every tile, not rings, so a glow is chosen by the tile's place in the
			// sorted list. Tiles past the glow count get none.
			index ++;
			Filler filler = tile.GetObject<Filler>();
			if (filler == this) 
			{
				
			} else if (!tile.IsVoid && !tile.IsOccupied && !tile.HasObject (ForceField.OppositeFilter)) {
				tile.State = TileState.OCCUPIED;
			}
			else if (filler != null) {
				// A Filler on a tile that cannot be filled is triggered, starting its own fill.
				filler.PerformAction(this);	
			}
		}
		
		if (Player.Instance.GetTile() != GetTile()) {
			GetTile().State = TileState.OCCUPIED;
		}
		RemoveSelfWithEffect();
	}

	void TriggerButterflyes(Tile destination, int index) {
		if (index + 1 > listOfGlows.Count) {
			return;
		}
		listOfGlows[index].gameObject.SetActive(true);
		listOfGlows[index].transform.parent = GetTile().transform;
		listOfGlows[index].transform.localPosition = Vector3.zero;
		listOfGlows[index].Play();
		// NGUI binds the delegate by method name and passes the glow object as its argument. The
		// final true makes it fire once.
		EventDelegate del = new EventDelegate(this, "OnFinishButterfly");
		del.parameters[0].value = listOfGlows[index].gameObject;
		EventDelegate.Add(TweenPosition.Begin(listOfGlows[index].gameObject, 0.1f, destination.transform.position, true).onFinished, del, true);
	}

	void OnFinishButterfly(GameObject obj) {
		// The glow object is destroyed once its tween finishes.
		Destroy(obj);
	}
	
	public	override	string	GetTypeName() {
		return "Filler";
	}
	
	public	static	bool	Filter(BaseObject obj) {
		return obj is Filler;
	}
	
	public	static	bool	OppositeFilter(BaseObject obj) {
		return !Filter(obj);
	}

	public override void UseObjectAchievement () 
	{
		AchievementsManager.Instance.IncrementParameterValue(AchievementParameters.REACTION_OF_FILLER, 1);
	}
    public override string Action()
    {
        return Localization.Get("lbl_action_filler");
    }
}
