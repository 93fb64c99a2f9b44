/*
 * Highlights a whole row or column of tiles with a pulsing texture for the tutorial. Start sets up
 * a ping-pong scale tween from 1 to 1.1 that ignores time scale. SetSizeSquare sizes the texture
 * to the line's tile count and centres it between the first and last tile.
 */
using UnityEngine;
using System.Collections.Generic;

public class SquareTutorialController : MonoBehaviour
{
  public TweenScale currentTweenScale;
  public UITexture squereTexture;

  private int sizeTile = 200;

  private Vector3 fromScale = new Vector3(1.0f, 1.0f, 1.0f);
  private Vector3 toScale = new Vector3(1.1f, 1.1f, 1.1f);
  public float duration = 0.45f;

  private List<Tile> tilesBurn = new List<Tile>();

  void Start()
  {
    currentTweenScale.from = fromScale;
    currentTweenScale.to = toScale;
    currentTweenScale.duration = duration;
    currentTweenScale.style = UITweener.Style.PingPong;
    currentTweenScale.ignoreTimeScale = true;

    ActivateTweenScale();
  }

  public void ActivateTweenScale()
  {
    currentTweenScale.enabled = true;
  }

  public void DiactivateTweenScale()
  {
    currentTweenScale.enabled = false;
  }

  public void SetSizeSquare(Tile targetTile, bool isRow = true)
  {
    tilesBurn.Clear();

    if (isRow)
    {
      tilesBurn = Board.Instance.GetRowTiles(targetTile);
      // Each tile counts as 200 units plus a 10-unit margin across, so a 5-tile row gives 1000 by
      // 210.
      squereTexture.width = tilesBurn.Count * sizeTile;
      squereTexture.height = sizeTile + 10;
    }
    else
    {
      tilesBurn = Board.Instance.GetColumnTiles(targetTile);
      squereTexture.height = tilesBurn.Count * sizeTile;
      squereTexture.width = sizeTile + 10;
    }

    // An empty line still gets the size set above but keeps its old position.
    if (tilesBurn.Count == 0)
    {
      return;
    }

    // Set Position
    Vector3 firstPoint = tilesBurn[0].transform.position;
    Vector3 lastPoint = tilesBurn[tilesBurn.Count - 1].transform.position;
    Vector3 currentPosition = squereTexture.transform.position;

    squereTexture.transform.position = (new Vector3(firstPoint.x, firstPoint.y, currentPosition.z) + new Vector3(lastPoint.x, lastPoint.y, currentPosition.z)) / 2.0f;
  }
}
