/*
 * Builds and owns a grid of Tile components, answers queries about it (lookups, random picks, how
 * full a line is, which moves are open) and runs the sequence that burns and collapses rows and
 * columns. BurnRow and BurnColumn record the line index, play effects and burn its tiles with
 * staggered delays. Each finished tile raises Tile.TileBurnedCallback, and once no tile is still
 * burning, LinesBurningCoroutine collapses the recorded lines in four passes and fires
 * RowBurnedCallback or ColumnBurnedCallback. The tiles list, the burningRows and burningColumns
 * lists and the burned-line counter are shared by all of these steps. Load must run Clear before
 * Create so the list matches the new size.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class Board : MonoBehaviour
{   
    /// <summary>
    /// Widest board the refill offset is centred against. GetRefillOffset uses the difference
    /// between this and the current width.
    /// </summary>
    public readonly static int max_width = 6;
    
    public int width = 6;
    public int height = 6;
    /// <summary>
    /// Distance in local units between neighbouring tile centres. Create, GetTileWorldPosition and
    /// GetRefillOffset all use it.
    /// </summary>
    public int tileSize = 176;
    public int tileCentralBorder = 20;
    public GameObject tilePrefab;
    public GameObject parentForTiles;
    public float lineMoveDuration = 10.0f;
    public AudioSource burnLine;
    public AudioSource shiftLine;
    
    /// <summary>
    /// Set by the first Board to run Awake, and returned by Instance.
    /// </summary>
    private static Board _instance = null;

    /// <summary>
    /// Invoked with a row index by LinesBurningCoroutine once that row has collapsed and the moved
    /// objects have settled.
    /// </summary>
    public static Callback<int> RowBurnedCallback;
    public static Callback<int> ColumnBurnedCallback;

    /// <summary>
    /// After Create this holds width*height tiles in column-major order (x outer, y inner). Lookups
    /// match on X and Y rather than on list position.
    /// </summary>
    private List<Tile> tiles = new List<Tile>();

    /// <summary>
    /// Indices queued by BurnColumn. An index stays here until its collapse pass ends, which blocks
    /// burning it twice and keeps IsRowOrColumnBurning true.
    /// </summary>
    private List<int> burningColumns = new List<int>();
    private List<int> burningRows = new List<int>();
    
    public static Board Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// True from the moment BurnRow or BurnColumn records an index until LinesBurningCoroutine or
    /// Clear removes it.
    /// </summary>
    public bool IsRowOrColumnBurning
    {
        get { return (burningColumns.Count > 0 || burningRows.Count > 0 ); }
    }

    private GameObject handObject;

    /// <summary>
    /// Raised once per BurnRowTiles or BurnColumnTiles call. It is reset only through
    /// ClearCounterBurnedLines, so a combo spans every burn since the last reset.
    /// </summary>
    private int counterOfBurnedLine = 0;

    public int CounterOfBurnedLine
    {
        get { return counterOfBurnedLine; }
    }

    public void ClearCounterBurnedLines()
    {
        counterOfBurnedLine = 0;
    }

    /// <summary>
    /// Keeps a single Board in Instance. A second Board destroys its own GameObject.
    /// </summary>
    void Awake()
    {
        if ( _instance == null )
        {
            _instance = this;
        }
        else
        {
            Destroy( gameObject );
        }
        
        burningColumns.Clear();
        burningRows.Clear();
    }
    
    /// <summary>
    /// Paired with the unsubscribe in OnDisable, so enabling the board again does not add a second
    /// handler.
    /// </summary>
    void OnEnable()
    {
        Tile.TileBurnedCallback += OnTileBurned;
    }

    void OnDisable()
    {
        Tile.TileBurnedCallback -= OnTileBurned;

        if ( handObject != null )
        {
            handObject.SetActive(false);
        }
    }

    /// <summary>
    /// Appends width*height new tiles without clearing the list. Load calls Clear first. Tiles are
    /// centred on the parent's origin: with tileSize 176 and width 6, border is 440, so x runs
    /// -440, -264, ... 440. The same width-based border is used for y.
    /// </summary>
    public void Create()
    {
        float size = tileSize;
        float border = size * (width - 1) / 2;
        
        float x = -border;
        float y = -border;
        
        for ( int _x = 0; _x < width; _x++ )
        {
            for ( int _y = 0; _y < height; _y++ )
            {
                GameObject tileObject = (GameObject)Instantiate( tilePrefab );
                
                tileObject.transform.parent = parentForTiles.transform;
                tileObject.transform.localPosition = new Vector3 ( x, y, 0 );
                tileObject.transform.localScale = Vector3.one;
                tileObject.transform.localRotation = Quaternion.identity;
                
                tileObject.name = string.Format( "Tile ({0},{1})", _x, _y );
                
                // Reuses a Tile already on the prefab and adds one only if it is missing.
                Tile tile = NGUITools.AddMissingComponent<Tile>( tileObject );
                tiles.Add( tile );
                tile.Initialize( _x, _y );

                y += size;
            }
            
            x += size;
            // Each new column starts again from the bottom row.
            y = -border;
        }
    }
    
    /// <summary>
    /// Refreshes every tile's movable marker, then shows the tutorial hand on at most one tile, the
    /// first in list order that qualifies. On levels up to lastLevelWithHints, the arrows on the
    /// last and current player tiles are hidden first.
    /// </summary>
    public void MarkMovableTiles( bool withAnimations = true, bool withHandAnimation = false )
    {
        bool isEasyLevel = GameController.Instance.levelData.id <= GameSettings.lastLevelWithHints;

        bool allowHandForLevel = TutorialController.Instance.AllowHandForLevel(GameController.Instance.levelData.id);

        if(isEasyLevel)
        {
            Tile lastTile = GameController.Instance.LastPlayerTile;
            if (lastTile != null)
            {
                lastTile.ShowArrow(false);
            }

            Player.Instance.GetTile().ShowArrow(false);
        }

        foreach ( Tile tile in tiles )
        {
            tile.VerifyMovableMarker(isEasyLevel);
        }

        foreach ( Tile tile in tiles )
        {
            // On levels where AllowShowHand is true, or on level id 4, the hand may only go to the
            // TutorialController target tile. Otherwise it goes to the first tile the player can
            // move to.
            if (TutorialController.Instance.AllowShowHand(GameController.Instance.levelData.id) 
                || GameController.Instance.levelData.id == 4)
            {
                if (TutorialController.Instance.TargetTile != null && TutorialController.Instance.TargetTile == tile && allowHandForLevel && Player.Instance.CanMoveTo(tile))
                {
                    ShowHand(tile, withHandAnimation);
                    break;
                }
            }
            else
            {
                if (allowHandForLevel && Player.Instance.CanMoveTo(tile))
                {
                    ShowHand(tile, withHandAnimation);
                    break;
                }
            }

        }


        if ( withAnimations )
        {
            Portal.VerifyView();
        }
    }

    /// <summary>
    /// Same marker refresh as MarkMovableTiles, but in non-hint mode and without touching arrows,
    /// the hand or portals.
    /// </summary>
    public void RemarkMovableTiles()
    {
        foreach ( Tile tile in tiles )
        {
            tile.VerifyMovableMarker(false);
        }
    }

    /// <summary>
    /// Sets markers directly with no movability check, so passing false shows a marker on every
    /// tile.
    /// </summary>
    public void HideAllMovableTiles(bool hide = true)
    {
        foreach ( Tile tile in tiles )
        {
            tile.SetMovableMarker(!hide);
        }
    }

    /// <summary>
    /// Scans every tile with Player.CanMoveTo. GetAvailableTiles builds the same list with FindAll.
    /// </summary>
    public List<Tile> GetMoveCanDo()
    {
        List<Tile> result = new List<Tile>();
        foreach ( Tile tile in tiles )
        {
            if ( Player.Instance.CanMoveTo(tile) )
            {
                result.Add ( tile );
            }
        }

        return result;
    }

    /// <summary>
    /// Hides the origin's arrow, then lets each tile decide its own hint relative to from, which
    /// may be null.
    /// </summary>
    public void MarkNextMovehintTiles(Tile from, bool hint = true)
    {
        if (from != null)
        {
            from.ShowArrow(false);
        }

        foreach (Tile tile in tiles)
        {
            tile.HintNextMovable(from,hint, hint);
        }
        
    }

    public void HideArrows(bool hide)
    {
        foreach (Tile tile in tiles)
        {
            tile.ShowArrow(!hide);
        }
    }

    /// <summary>
    /// DestroyImmediate takes tiles out of the hierarchy at once, before Load's Create adds the
    /// replacements. The null check skips tiles whose objects were already destroyed.
    /// </summary>
    public void Clear()
    {
        while ( tiles.Count > 0 )
        {
            Tile tile = tiles[0];
            tiles.RemoveAt( 0 );
            
            if ( tile != null )
            {
                DestroyImmediate(tile.gameObject);
            }
        }
        
        // Pending burn bookkeeping is dropped along with the tiles.
        burningColumns.Clear();
        burningRows.Clear();
    }
    
    /// <summary>
    /// Resizes the grid to the data's dimensions and rebuilds it. Tile entries whose coordinates
    /// fall outside the new grid are skipped, because GetTile returns null for them.
    /// </summary>
    public void Load( BoardData boardData )
    {
        Clear ();
        
        width = boardData.width;
        height = boardData.height;
        
        Create ();
        
        foreach ( TileData tileData in boardData.tiles )
        {
            Tile tile = GetTile ( tileData.x, tileData.y );
            if ( tile != null )
            {
                tile.Load( tileData );
            }
        }
    }

    /// <summary>
    /// Returns 0 when there is no Player instance.
    /// </summary>
    public int MovableTilesCount()
    {
        int count = 0;
        foreach (Tile tile in tiles)
        {
            if (Player.Instance != null && Player.Instance.CanMoveTo(tile))
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Counts tiles, not objects. A tile holding two objects of typeName adds one.
    /// </summary>
    public int GetAllTileType(string typeName)
    {
        int count = 0;
        foreach (Tile tile in tiles)
        {
            if (tile.GetObjects() != null)
            {
                List<BaseObject> objs = tile.GetObjects().FindAll(delegate (BaseObject p)
                                       {
                                           return p.GetTypeName() == typeName;
                                       });
                if (objs.Count > 0)
                {
                    count++;
                }
            }
        }

        return count;

    }

    /// <summary>
    /// Collects at most one T per tile, since each tile is asked through GetObject&lt;T&gt;.
    /// </summary>
    public List<T> GetObjects<T>() where T : BaseObject
    {
        List<T> results = new List<T>();
        
        foreach ( Tile tile in tiles )
        {
            T item = tile.GetObject<T>();
            
            if ( item != null ) 
            {
                results.Add( item );
            }
        }
        
        return results;
    }
    
    /// <summary>
    /// Example with tileSize 176: width 6 gives 176*(0+1) = 176, and width 4 gives 176*(1+1) = 352.
    /// </summary>
    public float GetRefillOffset()
    {
        return tileSize * ( ( max_width - width ) / 2.0f + 1 );
    }
    
    public Vector3 GetRefillOffsetX()
    {
        return new Vector3 ( GetRefillOffset(), 0, 0 );
    }
    
    public Vector3 GetRefillOffsetY()
    {
        return new Vector3 ( 0, GetRefillOffset(), 0 );
    }
        
    /// <summary>
    /// Mirrors the localPosition that Create gives each tile, relative to parentForTiles. For
    /// example, (0,0) on a 6-wide board gives (-440,-440,0). Coordinates outside the grid
    /// extrapolate past its edges.
    /// </summary>
    public Vector3 GetTileWorldPosition( int tileX, int tileY )
    {
        float size = tileSize;
        float border = size * (width - 1) / 2;
        
        float x = -border + tileX * size;
        float y = -border + tileY * size;
        
        return new Vector3( x, y, 0 );
    }
    
    /// <summary>
    /// Linear search. Returns null for coordinates outside the grid.
    /// </summary>
    public Tile GetTile( int x, int y )
    {
        Tile result = tiles.Find( tile => tile.X == x && tile.Y == y );
        return result;
    }
    
    /// <summary>
    /// A call with no arguments resolves to this parameterless overload.
    /// </summary>
    public Tile GetRandomFreeTile()
    {
        List<Tile> free_tiles = tiles.FindAll( tile => tile.IsFree );

        if ( free_tiles.Count == 0 )
        {
            return null;
        }

        return free_tiles[UnityEngine.Random.Range( 0, free_tiles.Count )];
    }
    
    /// <summary>
    /// Keeps free tiles in column x or row y. An argument of -1 disables that axis, so with both at
    /// -1 nothing matches and the result is null. With both set, it picks from the union of the row
    /// and the column.
    /// </summary>
    public Tile GetRandomFreeTile( int x = -1, int y = -1  )
    {
        List<Tile> free_tiles = tiles.FindAll( tile => tile.IsFree && ( ( x != -1 && tile.X == x ) || ( y != -1 && tile.Y == y ) ) );
        
        if ( free_tiles.Count == 0 )
        {
            return null;
        }

        return free_tiles[UnityEngine.Random.Range( 0, free_tiles.Count )];
    }

    public List<Tile> GetAvailableTiles()
    {
        List<Tile> available_tiles = tiles.FindAll(tile => Player.Instance.CanMoveTo(tile));
        return available_tiles;
    }

    /// <summary>
    /// Stricter than GetRandomFreeTile: the tile must be free and also hold no objects at all.
    /// </summary>
    public Tile GetRandomFreeWithoutObjectsTile()
    {
        List<Tile> free_tiles = tiles.FindAll(tile => tile.IsFree && tile.ObjectsCount() < 1);

        if (free_tiles.Count == 0)
        {
            return null;
        }

        return free_tiles[UnityEngine.Random.Range(0, free_tiles.Count)];
    }

    /// <summary>
    /// Candidates are free tiles with no objects apart from force fields. Depth falls from width to
    /// 1, and the first depth at which any candidate's row or column reaches it gives a random pick
    /// among those candidates. At depth 1 every candidate passes, because PlayerMakesFullLine
    /// counts the tested tile itself, so a non-empty candidate list always yields a tile.
    /// </summary>
    public Tile GetBestForFullLineTile()
    {
        List<Tile> free_tiles = tiles.FindAll(tile => tile.IsFree && tile.ObjectsCountWithoutForceField() < 1);
        if (free_tiles.Count == 0)
        {
            return null;
        }

        List<Tile> bestTiles = new List<Tile>();
        for (int lineDeep = width; lineDeep > 0; lineDeep--)
        {
            foreach (Tile t in free_tiles)
            {
                if (PlayerMakesFullLine(t, lineDeep))
                {
                    bestTiles.Add(t);
                }
            }

            if (bestTiles.Count > 0)
            {
                return bestTiles[UnityEngine.Random.Range(0, bestTiles.Count)];
            }
        }
        return null;
    }

    /// <summary>
    /// Depth-first search for a chain of deep consecutive CanMoveFromTo moves from startTile. Tiles
    /// may repeat along a chain. A depth of 0 or less succeeds at once. Example: deep 2 succeeds if
    /// some tile t is reachable from startTile and some tile is reachable from t. Work grows
    /// roughly as the tile count raised to deep.
    /// </summary>
    public bool PlayerCanMoveASetainAmountOfSteps(Tile startTile, int deep)
    {
        if(deep>0)
        { 
            deep -= 1;
        }
        else
        {
            return true;
        }
        
        foreach (Tile t in tiles)
        {
            if(Player.Instance.CanMoveFromTo(startTile, t) && PlayerCanMoveASetainAmountOfSteps(t, deep))
            {
                return true;
            }                       
        }
        return false;
    }

    /// <summary>
    /// Returns false (no deadlock) when the tile's HasObject check with the Joker and Player
    /// opposite filters succeeds, or when the tile holds no objects. Otherwise it records the
    /// tile's joker and recurses into every reachable tile whose joker is not yet recorded.
    /// lastJokers is shared across all branches and never trimmed, so a joker visited once stays
    /// excluded. The result is true only if no reachable branch escapes, including when there are
    /// no moves at all.
    /// </summary>
    public bool JokerDeadLock(Tile startTile, List<Joker> lastJokers )
    {
        if(startTile.HasObject(new Predicate<BaseObject>[] { Joker.OppositeFilter, Player.OppositeFilter }))
        {
            return false;
        }
        if (startTile.ObjectsCount() < 1)
        {
            return false;
        }

        Joker joker= startTile.GetObject<Joker>();
        if(joker!=null)
        {
            lastJokers.Add(joker);
        }

        foreach (Tile t in tiles)
        {
            if (Player.Instance.CanMoveFromTo(startTile, t) && !lastJokers.Contains(t.GetObject<Joker>()) && !JokerDeadLock(t, lastJokers))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Counts tiles in the start's column that hold objects or are OCCUPIED, plus one for the start
    /// tile itself, and compares the total with height. It then repeats the count for the row
    /// against width. Example on 6x6: five filled tiles in the column plus an empty start gives 6
    /// &gt;= 6, which is true. A start tile that already holds objects adds two.
    /// </summary>
    public bool PlayerMakesFullLine(Tile playerStart)
    {
        int counter = 0;
        foreach (Tile t in tiles)
        {
            if (t.X == playerStart.X )
            {
                if (t.ObjectsCount() > 0 || t.State == TileState.OCCUPIED)
                {
                    counter++;
                }
            }
            if((playerStart.X == t.X) && (playerStart.Y == t.Y))
            {
                counter++;
            }
        }

        if (counter >= height)
        {
            return true;
        }

        counter = 0;
        foreach (Tile t in tiles)
        {
            if (t.Y == playerStart.Y )
            {
                if (t.ObjectsCount() > 0 || t.State == TileState.OCCUPIED)
                {
                    counter++;
                }
            }
            if ((playerStart.X == t.X) && (playerStart.Y == t.Y))
            {
                counter++;
            }
        }

        if (counter >= width)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same counting as the overload above, but both the column and the row are compared with
    /// amountInLine instead of height and width.
    /// </summary>
    public bool PlayerMakesFullLine(Tile playerStart, int amountInLine)
    {
        int counter = 0;
        foreach (Tile t in tiles)
        {
            if (t.X == playerStart.X)
            {
                if (t.ObjectsCount() > 0 || t.State == TileState.OCCUPIED)
                {
                    counter++;
                }
            }
            if ((playerStart.X == t.X) && (playerStart.Y == t.Y))
            {
                counter++;
            }
        }

        if (counter >= amountInLine)
        {
            return true;
        }

        counter = 0;
        foreach (Tile t in tiles)
        {
            if (t.Y == playerStart.Y)
            {
                if (t.ObjectsCount() > 0 || t.State == TileState.OCCUPIED)
                {
                    counter++;
                }
            }
            if ((playerStart.X == t.X) && (playerStart.Y == t.Y))
            {
                counter++;
            }
        }

        if (counter >= amountInLine)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A null filter accepts any occupied tile.
    /// </summary>
    public Tile GetRandomOccupiedTile( BooleanCallback<Tile> filter )
    {
        List<Tile> occupied_tiles = tiles.FindAll(tile => tile.IsOccupied && (filter == null || filter(tile)));
        
        if ( occupied_tiles.Count == 0 )
        {
            return null;
        }
        
        return occupied_tiles[UnityEngine.Random.Range( 0, occupied_tiles.Count )];
    }
    
    /// <summary>
    /// Includes startTile itself. Because of the list's column-major order, the result comes in
    /// ascending X.
    /// </summary>
    public List<Tile> GetRowTiles( Tile startTile )
    {
        List<Tile> result = tiles.FindAll( tile =>  tile.Y == startTile.Y );
        return result;
    }
    
    /// <summary>
    /// Includes startTile itself, in ascending Y.
    /// </summary>
    public List<Tile> GetColumnTiles( Tile startTile )
    {
        List<Tile> result = tiles.FindAll( tile =>  tile.X == startTile.X );
        return result;
    }
    
    /// <summary>
    /// The 3x3 block around startTile, including it. The block is smaller at edges and corners.
    /// </summary>
    public List<Tile> GetRadialTiles( Tile startTile )
    {
        List<Tile> result = tiles.FindAll( tile =>  Math.Abs( tile.X - startTile.X ) <= 1 && Math.Abs( tile.Y - startTile.Y ) <= 1 );
        return result;
    }
    
    /// <summary>
    /// Both full diagonals through startTile, including the tile itself.
    /// </summary>
    public List<Tile> GetDiagonalTiles( Tile startTile )
    {
        List<Tile> result = tiles.FindAll( tile =>  Math.Abs( tile.X - startTile.X ) == Math.Abs( tile.Y - startTile.Y ) );
        return result;
    }
    
    /// <summary>
    /// SOUTH and WEST negate offset. NORTH and SOUTH move every tile of the column along Y, and
    /// EAST and WEST move every tile of the row along X. Any other direction value shifts nothing.
    /// </summary>
    public void ShiftRowOrColumn( Tile startTile, BaseObject.ObjectDirection direction, int offset )
    {
        if ( direction == BaseObject.ObjectDirection.SOUTH || 
            direction == BaseObject.ObjectDirection.WEST )
        {
            offset = -offset;
        }
        
        if ( direction == BaseObject.ObjectDirection.NORTH || 
            direction == BaseObject.ObjectDirection.SOUTH )
        {
            List<Tile> tileColumns = GetColumnTiles ( startTile );
            
            foreach ( Tile tile in tileColumns )
            {
                tile.ShiftLocation( 0, offset );
            }
        }
        else if ( direction == BaseObject.ObjectDirection.WEST || 
            direction == BaseObject.ObjectDirection.EAST )
        {
            List<Tile> tileRows = GetRowTiles ( startTile );
            
            foreach ( Tile tile in tileRows )
            {
                tile.ShiftLocation( offset, 0 );
            }
        }
    }
       
    /// <summary>
    /// Collapses around a burned row. For a row in the upper half, each tile at or above index
    /// passes its objects down into the first row, between max(j-shiftAmount, index) and j-1, whose
    /// cell qualifies. A lower-half row mirrors this upward. Example on height 6 with index 4 and
    /// shiftAmount 1: row 4 finds no neighbour, and row 5 moves its objects into row 4. Finally
    /// GameController.PrefillRow receives the same numbers.
    /// </summary>
    void _BurnRowCallback( int index, int shiftAmount, int curAmount )
    {
        SoundExtensions.PlayEffect(shiftLine, true);
        if (index >= height / 2)
        {
            // Move down
            for (int j = index; j < height; j++)
            {
                for (int i = 0; i < width; i++)
                {
                    Tile item = GetTile(i, j);
                    if (j >= index)
                    {
                        for (int k = Mathf.Clamp(j - shiftAmount, index, height - 1); k < j; k++)
                        {
                            Tile neighbor = GetTile(i, k);
                            // Parsed as (no objects besides force field and player AND not already
                            // a move target) OR already a move source. The moving flags read here
                            // are reset by ClearMovingFlags after each pass of
                            // LinesBurningCoroutine.
                            if (neighbor.CountObjectsWithout(new Predicate<BaseObject>[] { ForceField.Filter, Player.Filter }) < 1 && !neighbor.ToThisIsMoving || neighbor.FromThisIsMoving)
                            {
                                // Runs on the source tile before its objects move, so a VOID
                                // source is first turned into a FREE tile holding a VoidObject.
                                SetVoidObj(item);
                                item.MoveObjects(neighbor, new Predicate<BaseObject>[] { Player.OppositeFilter, ForceField.OppositeFilter });
                                break;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // Move up
            for (int j = index; j >= 0; j--)
            {
                for (int i = 0; i < width; i++)
                {
                    Tile item = GetTile(i, j);
                    if (j <= index)
                    {
                        // Mirror of the upper-half search. Example on index 1 with shiftAmount 1:
                        // row 1 finds no neighbour, and row 0 moves its objects into row 1.
                        for (int k = Mathf.Clamp(j + shiftAmount, 0, index); k > j; k--)
                        {
                            Tile neighbor = GetTile(i, k);
                            if (neighbor.CountObjectsWithout(new Predicate<BaseObject>[] { ForceField.Filter, Player.Filter }) < 1 && !neighbor.ToThisIsMoving || neighbor.FromThisIsMoving)
                            {
                                SetVoidObj(item);

                                item.MoveObjects(neighbor, new Predicate<BaseObject>[] { Player.OppositeFilter, ForceField.OppositeFilter });
                                break;
                            }
                        }
                    }
                }
            }
        }

        GameController.Instance.PrefillRow( index, shiftAmount, curAmount );
    }
    
    /// <summary>
    /// Column version of _BurnRowCallback. Columns in the right half pull tiles toward lower X and
    /// columns in the left half toward higher X, with the same neighbour test. It ends by calling
    /// GameController.PrefillColumn.
    /// </summary>
    void _BurnColumnCallback( int index, int shiftAmount, int curAmount )
    {
        SoundExtensions.PlayEffect(shiftLine, true);
        if (index >= width / 2)
        {
            // Move left
            for (int i = index; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    Tile item = GetTile(i, j);
                    if (i >= index)
                    {
                        for (int k = Mathf.Clamp(i - shiftAmount, index, width - 1); k < i; k++)
                        {
                            Tile neighbor = GetTile(k, j);
                            if (neighbor.CountObjectsWithout(new Predicate<BaseObject>[] { ForceField.Filter, Player.Filter }) < 1 && !neighbor.ToThisIsMoving || neighbor.FromThisIsMoving)
                            {
                                SetVoidObj(item);

                                item.MoveObjects(neighbor, new Predicate<BaseObject>[] { Player.OppositeFilter, ForceField.OppositeFilter });
                                break;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // Move right
            for (int i = index; i >= 0; i--)
            {
                for (int j = 0; j < height; j++)
                {
                    Tile item = GetTile(i, j);
                    if (i <= index)
                    {
                        for (int k = Mathf.Clamp(i + shiftAmount, 0, index); k > i; k--)
                        {
                            Tile neighbor = GetTile(k, j);
                            if (neighbor.CountObjectsWithout(new Predicate<BaseObject>[] { ForceField.Filter, Player.Filter }) < 1 && !neighbor.ToThisIsMoving || neighbor.FromThisIsMoving)
                            {
                                SetVoidObj(item);

                                item.MoveObjects(neighbor, new Predicate<BaseObject>[] { Player.OppositeFilter, ForceField.OppositeFilter });
                                break;
                            }
                        }
                    }
                }
            }
        }

        GameController.Instance.PrefillColumn( index, shiftAmount, curAmount );
    }

    /// <summary>
    /// Called after each collapse pass has settled, so the next pass's neighbour tests start
    /// without stale move flags.
    /// </summary>
    private void ClearMovingFlags()
    {
        foreach (Tile tile in tiles)
        {
            tile.FromThisIsMoving = false;
            tile.ToThisIsMoving = false;
        }
    }

    /// <summary>
    /// Replaces a tile's VOID state with a VoidObject placed on the tile, leaving the tile FREE.
    /// Tiles in any other state are untouched.
    /// </summary>
    private void SetVoidObj(Tile tile)
    {
        if (tile.State == TileState.VOID)
        {
            VoidObject vObj=ObjectManager.Instance.CreateVoidObject();
            tile.State = TileState.FREE;
            vObj.SetTile(tile);
        }
    }
    
    private bool HasMovingTilesInRow( int index )
    {
        foreach ( Tile tile in tiles )
        {
            if ( tile.Y == index && tile.IsMovingY )
            {
                return true;
            }
        }
        
        return false;
    }
    
    private bool HasMovingTilesInColumn( int index )
    {
        foreach ( Tile tile in tiles )
        {
            if ( tile.X == index && tile.IsMovingX )
            {
                return true;
            }
        }
        
        return false;
    }
    
    private bool HasMovingTiles()
    {
        foreach ( Tile tile in tiles )
        {
            if ( tile.IsMoving )
            {
                return true;
            }
        }
        
        return false;
    }
    
    
    /// <summary>
    /// A row already in burningRows is ignored until its collapse pass finishes. The burn origin is
    /// the last tile in list order flagged BurnRowSourse, and all those flags are cleared. The
    /// player's tile overrides it when the player stands in the row, and (0,index) is used when
    /// neither applies.
    /// </summary>
    public void BurnRow( int index )
    {
        if ( burningRows.Contains( index ) )
        {
            return;
        }

        SoundExtensions.PlayEffect(burnLine, true);
        
        burningRows.Add( index );

        Tile sourse = null;
        int sourseCount = 0;

        foreach (Tile tile in tiles)
        {
            if (tile.Y == index && tile.BurnRowSourse)
            {
                sourse = tile;
                tile.BurnRowSourse = false;
                sourseCount++;
            }
        }

        if(Player.Instance.GetTile()!=null && Player.Instance.GetTile().Y == index)
        {
            sourse = Player.Instance.GetTile();
        }

        if(sourse==null)
        {
            sourse = GetTile(0,index);
        }

        foreach (ParticleSystem ps in sourse.particleHorizontalLine)
        {
            ps.gameObject.SetActive(true);
            ps.Play();
        }

        List<Tile> rowTiles = new List<Tile>();
        rowTiles.AddRange(GetRowTiles(GetTile(0, index)));

        if (sourse != null)
        {
            // Sorts the row by distance from the origin so the burn spreads outward from it.
            // List.Sort is not stable, so the order of the two tiles at equal distance is not
            // fixed.
            rowTiles.Sort((t1, t2) => Mathf.Abs(t1.X - sourse.X).CompareTo(Mathf.Abs(t2.X - sourse.X)));
        }
        
        BurnRowTiles(rowTiles);
    }
    
    
    
    /// <summary>
    /// Column counterpart of BurnRow, using BurnColumnSourse flags, the player's column and
    /// (index,0) as the fallback origin.
    /// </summary>
    public void BurnColumn( int index )
    {
        if ( burningColumns.Contains( index ) )
        {
            return;
        }
        SoundExtensions.PlayEffect(burnLine, true);

        burningColumns.Add( index );

        Tile sourse = null;
        int sourseCount = 0;

        foreach (Tile tile in tiles)
        {
            if (tile.X == index && tile.BurnColumnSourse)
            {
                sourse = tile;
                tile.BurnColumnSourse = false;
                sourseCount++;
            }
        }

        if (Player.Instance.GetTile() != null && Player.Instance.GetTile().X == index)
        {
            sourse = Player.Instance.GetTile();
        }

        if (sourse == null)
        {
            sourse = GetTile(index, 0);
        }

        foreach (ParticleSystem ps in sourse.particleVerticalLine)
        {
            ps.gameObject.SetActive(true);
            ps.Play();
        }

        List<Tile> columnTiles = new List<Tile>();
        columnTiles.AddRange(GetColumnTiles(GetTile(index, 0)));

        if (sourse != null)
        {
            columnTiles.Sort((t1, t2) => Mathf.Abs(t1.Y - sourse.Y).CompareTo(Mathf.Abs(t2.Y - sourse.Y)));
        }

        BurnColumnTiles(columnTiles);
    }

    /// <summary>
    /// The first tile burns with delay 0 and also sends a fly particle toward the SpaceShip. Each
    /// later step adds 0.06 s, and when the next tile lies more than one X away (the other side of
    /// the origin), it burns with the same delay and is skipped over. Example with origin X2 and
    /// order 2,1,3,0,4,5: X2 at 0, X1 and X3 at 0.06, X0 and X4 at 0.12, X5 at 0.18.
    /// </summary>
    private void BurnRowTiles(List<Tile> sorted)
    {
        counterOfBurnedLine++;
        float delay = -0.06f;
        for (int i = 0; i < sorted.Count; i++)
        {
            delay += 0.06f;
            if (i == 0)
            {
                sorted[i].Burn(delay);

                StartCoroutine(GameController.Instance.SpawningFlyParticle(sorted[i].transform.position, SpaceShip.Instance.transform.position));
            }
            else
            {                
                if (i < sorted.Count) { sorted[i].Burn(delay); }
                if (i + 1 < sorted.Count && Mathf.Abs(sorted[i].X - sorted[i + 1].X) > 1) { sorted[++i].Burn(delay); }
            }
        }
    }

    /// <summary>
    /// Same two-sided stagger as BurnRowTiles, comparing Y instead of X.
    /// </summary>
    private void BurnColumnTiles(List<Tile> sorted)
    {
        counterOfBurnedLine++;
        float delay = -0.06f;
        for (int i = 0; i < sorted.Count; i ++)
        {
            delay += 0.06f;
            if (i == 0)
            {
                sorted[i].Burn(delay);

                StartCoroutine(GameController.Instance.SpawningFlyParticle(sorted[i].transform.position, SpaceShip.Instance.transform.position));
            }
            else
            {                
                if (i < sorted.Count) { sorted[i].Burn(delay); }
                if (i + 1 < sorted.Count && Mathf.Abs(sorted[i].Y - sorted[i + 1].Y) > 1) { sorted[++i].Burn(delay); }
            }
            
        }
    }
    
    private bool HasBurningTilesInRow( int index )
    {
        foreach ( Tile tile in tiles )
        {
            if ( tile.Y == index && tile.IsBurning )
            {
                return true;
            }
        }
        
        return false;
    }
    
    private bool HasBurningTilesInColumn( int index )
    {
        foreach ( Tile tile in tiles )
        {
            if ( tile.X == index && tile.IsBurning )
            {
                return true;
            }
        }
        
        return false;
    }

    private bool HasBurningTiles()
    {
        foreach ( Tile tile in tiles )
        {
            if ( tile.IsBurning )
            {
                return true;
            }
        }
        
        return false;
    }
   
    /// <summary>
    /// Runs for every burned tile but acts only once no tile is still burning. The combo text and
    /// achievement need more than one line burned since the counter was last cleared.
    /// </summary>
    private void OnTileBurned( Tile tile )
    {
        if ( HasBurningTiles() == false )
        {
            if ( counterOfBurnedLine > 1 )
            {
                AchievementsManager.Instance.IncrementParameterValue( AchievementParameters.AP_MULTI_LINE_COMBO, 1 );
                AnimatedText.Instance.QueueText( string.Format( Localization.Get( "lbl_combo_x" ), counterOfBurnedLine ) );
            }
            
            StartCoroutine( LinesBurningCoroutine() );
        }
    }
    
    /// <summary>
    /// Collapses lines in four passes: upper-half rows (ascending), right-half columns (ascending),
    /// lower-half rows (descending) and left-half columns (descending). Within a pass, each line
    /// gets shiftAmount equal to the pass size and a curAmount that counts down. Example: rows 4
    /// and 5 burning on height 6 give calls (4,2,2) then (5,2,1). After each pass it waits until no
    /// object is busy, clears the moving flags, then removes the indices and fires the callbacks,
    /// so the next pass reads settled tiles.
    /// </summary>
    IEnumerator LinesBurningCoroutine() 
    {
        List<int> removed = new List<int>();
        for ( int i = height / 2; i < height; i++ )
        {
            if ( burningRows.Contains( i ) )
            {
                removed.Add( i );
            }
        }

        // Post-decrement passes the current count and then lowers it, so the first line gets the
        // full count and the last gets 1.
        int curAmount = removed.Count;
        foreach ( int ind in removed )
        {
            _BurnRowCallback( ind, removed.Count, curAmount-- );
        }

        while ( BaseObject.IsBusyObjects() ) 
        {  
            yield return null;
        }

        ClearMovingFlags();
        foreach ( int ind in removed )
        {
            burningRows.Remove( ind );
            
            if ( RowBurnedCallback != null )
            {
                RowBurnedCallback (ind );
            }
        }
        
        removed.Clear();
        
        for ( int i = width / 2; i < width; i++ )
        {
            if ( burningColumns.Contains( i ) )
            {
                removed.Add( i );
            }
        }
        
        curAmount = removed.Count;
        foreach ( int ind in removed )
        {
            _BurnColumnCallback( ind, removed.Count, curAmount-- );
        }

        while ( BaseObject.IsBusyObjects() ) 
        {  
            yield return null;
        }

        ClearMovingFlags();
        foreach ( int ind in removed )
        {
            burningColumns.Remove( ind );
            
            if ( ColumnBurnedCallback != null )
            {
                ColumnBurnedCallback (ind );
            }
        }
        
        removed.Clear();
        
        for ( int i = height / 2 - 1; i >= 0; i-- )
        {
            if ( burningRows.Contains( i ) )
            {
                removed.Add( i );
            }
        }
        
        curAmount = removed.Count;
        foreach ( int ind in removed )
        {
            _BurnRowCallback( ind, removed.Count, curAmount-- );
        }

        while ( BaseObject.IsBusyObjects() ) 
        {  
            yield return null;
        }

        ClearMovingFlags();
        foreach ( int ind in removed )
        {
            burningRows.Remove( ind );
            
            if ( RowBurnedCallback != null )
            {
                RowBurnedCallback ( ind );
            }
        }
        
        removed.Clear();
        
        for ( int i = width / 2 - 1; i >= 0; i-- )
        {
            if ( burningColumns.Contains( i ) )
            {
                removed.Add( i );
            }
        }
        
        curAmount = removed.Count;
        foreach ( int  ind in removed )
        {
            _BurnColumnCallback( ind, removed.Count, curAmount-- );
        }

        while ( BaseObject.IsBusyObjects() ) 
        {  
            yield return null;
        }

        ClearMovingFlags();
        
        foreach ( int ind in removed )
        {
            burningColumns.Remove( ind );
            
            if ( ColumnBurnedCallback != null )
            {
                ColumnBurnedCallback ( ind );
            }
        }
    }
    


    /// <summary>
    /// True only when every tile in the row holds a non-force-field object or is OCCUPIED.
    /// Comparing with width assumes the row has exactly width tiles.
    /// </summary>
    public bool CanBurnRow(int index)
    {
        int counter = 0;
        foreach (Tile t in tiles)
        {
            if (t.Y == index)
            {
               if(t.ObjectsCountWithoutForceField()>0 || t.State == TileState.OCCUPIED)
               {
                    counter++;
               }

            }
        }

        return (counter == width);
    }

    /// <summary>
    /// Column version of CanBurnRow, compared against height.
    /// </summary>
    public bool CanBurnColumn(int index)
    {
        int counter = 0;
        foreach (Tile t in tiles)
        {
            if (t.X == index)
            {
                if (t.ObjectsCountWithoutForceField() > 0 || t.State == TileState.OCCUPIED)
                {
                    counter++;
                }

            }
        }

        return (counter == height);
    }

    protected void FireCallback<T>( Callback<T> callback, float delay, T arg )
    {
        StartCoroutine( FireCallbackCoroutine( callback, delay, arg ) );
    }
    
    /// <summary>
    /// Waits against scaled Time.time. With a delay of zero or less, the loop never yields, so the
    /// callback runs inside the StartCoroutine call. The null check happens at fire time.
    /// </summary>
    IEnumerator FireCallbackCoroutine<T>( Callback<T> callback, float delay, T arg )
    {
        float time = Time.time + delay;
        while ( Time.time < time )
        {
            yield return null;
        }
        
        if ( callback != null )
        {
            callback( arg );
        }
    }
    


    /// <summary>
    /// Steps one tile in a direction and wraps at the edges. Example on width 6: EAST from X5 gives
    /// X0, and WEST from X0 gives X5. Any direction other than EAST or WEST is treated as vertical,
    /// with +1 unless it is SOUTH.
    /// </summary>
    public Tile GetNextTile( Tile start, BaseObject.ObjectDirection direction  )
    {
        if ( start == null )
        {
            return null;
        }
        
        Tile result;
        
        int shift = 1;
        if ( direction == BaseObject.ObjectDirection.SOUTH || direction == BaseObject.ObjectDirection.WEST )
        {
            shift = -shift;
        }
        
        
        if ( direction == BaseObject.ObjectDirection.EAST || direction == BaseObject.ObjectDirection.WEST )
        {
            int index = start.X + shift;
            
            if ( index >= width )
            {
                result = GetTile( 0, start.Y );
            }
            else if ( index < 0 )
            {
                result = GetTile( width - 1, start.Y );
            }
            else
            {
                result = GetTile( index, start.Y );
            }
        }
        else
        {
            int index = start.Y + shift;

            if ( index >= height )
            {
                result = GetTile( start.X, 0 );
            }
            else if ( index < 0)
            {
                result = GetTile( start.X, height - 1 );
            }
            else
            {
                result = GetTile( start.X, index );
            }
        }
        
        return result;
    }

    public List<Tile> GetNearCrossTiles( Tile start )
    {
        if ( start == null )
        {
            return new List<Tile>();
        }

        // The Xdiff != Ydiff test excludes both the start tile (0,0) and the diagonals (1,1),
        // leaving at most four orthogonal neighbours. VOID tiles are dropped.
        List<Tile> results = tiles.FindAll( tile =>
                                           {
                                               int Xdiff = Math.Abs(tile.X - start.X);
                                               int Ydiff = Math.Abs(tile.Y - start.Y);

                                               return (Xdiff <= 1 && Ydiff <= 1 && Xdiff != Ydiff && !(tile.State == TileState.VOID));
                                           });

        return results;
    }
            
    public List<Tile> FindAllTile()
    {
        // Returns the board's own list rather than a copy, so a caller that changes it changes the
        // board.
        return tiles;
    }

    /// <summary>
    /// Creates the hand once as a child of playerTopPanel from the "Hand" prefab and reuses it
    /// afterwards. It is hidden while the player moves. The tutorial may replace the target tile,
    /// and nothing is repositioned while a hand animation is playing.
    /// </summary>
    void ShowHand(Tile targetTile, bool useAnimation = false)
    {
        if (handObject == null)
        {
            handObject = NGUITools.AddChild(GameController.Instance.playerTopPanel.gameObject, ObjectManager.Instance.GetPrefabByName("Hand"));
        }

        handObject.SetActive(!Player.Instance.IsMoving);

        if (TutorialController.Instance.ChangeTargetForHand(GameController.Instance.levelData.id))
        {
            targetTile = TutorialController.Instance.TargetTile;
        }

        var handItem = handObject.GetComponent<HandItemControll>();
        if (handItem.IsPlayingAnimation) { return; }
        
        if (!TutorialController.Instance.withAnimationHand(GameController.Instance.levelData.id))
        {
            // Keeps the hand's own z, so only its x and y follow the tile.
            handObject.transform.position = new Vector3(targetTile.transform.position.x, targetTile.transform.position.y, handObject.transform.position.z);
            handItem.DeactivateRings();
            handItem.StartAnimation("IDLE");
        }
        else
        {
            handObject.transform.position = targetTile.transform.position;
            handItem.StartAnimation("TapHold");
        }
    }

    /// <summary>
    /// Deactivates the hand without destroying it, so ShowHand can reuse it.
    /// </summary>
    public void HideHand()
    {
        if (handObject != null)
        {
            handObject.SetActive(false);
        }
    }
}
