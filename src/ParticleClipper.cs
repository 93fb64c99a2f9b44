/*
 * On each enable, stretches a particle renderer so its particles reach from a tile to the board
 * edge in one of eight directions. The tile is set directly or taken from obj's current tile.
 * Nothing changes when neither gives a tile.
 */
using UnityEngine;

public class ParticleClipper : MonoBehaviour {

	public ParticleSystemRenderer partRenderer;

	public Tile tile;
	public BaseObject obj;

	public enum Direction
	{
		up,
		right,
		down,
		left,
		leftdown,
		rightdown,
		leftup,
		rightup
	}

	public Direction partDirection;

	void OnEnable () 
	{
		if(tile == null)
		{
			if(obj == null)
			{
				return;
			}
			tile = obj.GetTile();
		}
		if(tile == null)
		{
			return;
		}
		switch(partDirection)
		{
			case Direction.up:
                // Straight cases count the tiles between this tile and the edge. With height 8 and
                // Y=2, that is 8-2-1=5, plus 0.5 gives 5.5. The left and right cases add no half.
                partRenderer.lengthScale = Board.Instance.height - tile.Y - 1;
                partRenderer.lengthScale += 0.5f;
				break;
			case Direction.right:
				partRenderer.lengthScale = Board.Instance.width - tile.X - 1;
				break;
			case Direction.down:
				partRenderer.lengthScale = tile.Y;
                partRenderer.lengthScale += 0.5f;
				break;
			case Direction.left:
				partRenderer.lengthScale = tile.X;
				break;

			case Direction.leftdown:
                // Diagonals stop at whichever edge comes first, so the nearer distance is used,
                // scaled by 1.4 and increased by 0.5. For X=3, Y=1 this gives 1*1.4+0.5=1.9.
                partRenderer.lengthScale = Mathf.Min(tile.X, tile.Y) * 1.4f;
                partRenderer.lengthScale += 0.5f;
				break;
			case Direction.rightdown:
                partRenderer.lengthScale = Mathf.Min(tile.Y, Board.Instance.width - tile.X - 1) * 1.4f;
                partRenderer.lengthScale += 0.5f;
				break;
			case Direction.leftup:
                partRenderer.lengthScale = Mathf.Min(tile.X, Board.Instance.height - tile.Y - 1) * 1.4f;
                partRenderer.lengthScale += 0.5f;
				break;
			case Direction.rightup:
                partRenderer.lengthScale = Mathf.Min(Board.Instance.width - tile.X - 1, Board.Instance.height - tile.Y - 1) * 1.4f;
                partRenderer.lengthScale += 0.5f;
				break;
			default:
				// Only reached for a value outside the eight named directions.
				partRenderer.lengthScale = 1;
				break;
		}
	}
}
