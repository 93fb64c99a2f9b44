/*
 * A single board cell that keeps the BaseObjects standing on it, its grid coordinates, its
 * TileState and the sprites that show its look. Setting State runs VerifyView. VerifyView switches
 * the void and free sprites and creates or removes a crystal object so the tile matches OCCUPIED.
 * Adding or removing objects runs Verify, which drops an emptied tile back to FREE. Input comes
 * from global UICamera press and drag events. Each handler stops unless the event hits this tile
 * and the player is idle, then asks Board to redraw move markers or hint arrows, or raises the
 * static clickCallback. Burning ends in OnObjectBurned, which frees the tile and raises
 * TileBurnedCallback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Tile : MonoBehaviour
{
    /// <summary>
    /// NONE is used for void tiles and shows only the void sprite. OCCUPIED also makes sure a
    /// crystal object exists, and FREE removes crystals.
    /// </summary>
    private enum View { NONE, FREE, MOVABLE, OCCUPIED };

    public Transform objectsContainer;
    public UISprite tileFree;
    public UISprite tileMove;
    public UISprite tileMoveCharacter;
    public UISprite tileVoid;
    public GameObject tileMegaJump;
    public List<UISprite> arrowsList = new List<UISprite>();
    public GameObject Arrows;
    public GameObject glowParticle;

    public GameObject crystalDestroyParticle;
    public GameObject crystalDestroyFireParticle;

    public GameObject fireBallParticle;

    public List<ParticleSystem> particleHorizontalLine = new List<ParticleSystem>();
    public List<ParticleSystem> particleVerticalLine = new List<ParticleSystem>();

    public Score scoreObject;
    private string scoreShow;
    private bool scoreUpPos;

    /// <summary>
    /// Objects on this tile in insertion order. The removal loops walk this list from the end, so
    /// taking an entry out does not skip the next one.
    /// </summary>
    private List<BaseObject> objects = new List<BaseObject>();
    private TileState _state;

    /// <summary>
    /// Static, so one handler serves every tile. It is raised when a release (or OnClickTile) lands
    /// on a tile.
    /// </summary>
    public static ClickCallback clickCallback;

    public Callback PlayerEnterCallback;
    public Callback PlayerExitCallback;
    public Callback<BaseObject> ObjectEnterCallback;

    public static Callback<Tile> TileBurnedCallback;

    public int X { get; set; }
    public int Y { get; set; }
    public bool BurnRowSourse { get; set; }
    public bool BurnColumnSourse { get; set; }
    /// <summary>
    /// VerifyView runs only when the value really changes. Assigning the same state again does not
    /// redraw anything.
    /// </summary>
    public TileState State
    {
        get { return _state; }

        set
        {
            if (_state != value)
            {
                _state = value;
                VerifyView();
            }
        }
    }
    public bool IsVoid
    {
        get { return State == TileState.VOID; }
    }
    public bool IsFree
    {
        // Objects that are not force fields block a tile. For example, a tile holding one
        // ForceField and one other object gives a count of 1, so it is not free.
        get { return State != TileState.VOID && !IsOccupied && !(CountObjectsWithout(ForceField.Filter) > 0); }
    }
    public bool IsOccupied
    {
        get { return State == TileState.OCCUPIED; }
    }
    public bool HasObstacle
    {
        get { return IsOccupied; }
    }
    public bool CanBurn
    {
        // A tile can burn if it holds objects or is OCCUPIED, and none of its objects is already
        // burning.
        get { return (objects.Count > 0 || State == TileState.OCCUPIED) && !IsBurning; }
    }
    public bool IsBurning
    {
        get
        {
            foreach (BaseObject obj in objects)
            {
                if (obj.IsBurning())
                {
                    return true;
                }
            }

            return false;
        }
    }
    public bool ToThisIsMoving { get; set; }

    public bool FromThisIsMoving { get; set; }

    public bool IsMoving { get {
            return (IsMovingX || IsMovingY) ;
        } }

    /// <summary>
    /// An enabled TweenPositionX on objectsContainer means the objects are still sliding
    /// horizontally.
    /// </summary>
    public bool IsMovingX
    {
        get {
            TweenPositionX tween = objectsContainer.GetComponent<TweenPositionX>();
            return tween != null && tween.enabled;
        }
         
    }

    public bool IsMovingY
    {
        get {
            TweenPositionY tween = objectsContainer.GetComponent<TweenPositionY>();
            return tween != null && tween.enabled;
        }
        
    }

    /// <summary>
    /// The UICamera events are global, so every enabled tile gets every press and drag and has to
    /// check the target itself. Both moving flags are cleared on each enable.
    /// </summary>
    private void OnEnable()
    {
        UICamera.onPress += Click;
        UICamera.onDragEnd += FinishDrag;
        UICamera.onDrag += onDragTile;

        ToThisIsMoving = false;
        FromThisIsMoving = false;
    }

    /// <summary>
    /// Unsubscribing here keeps disabled or destroyed tiles from still reacting to board input.
    /// </summary>
    private void OnDisable()
    {
        UICamera.onPress -= Click;
        UICamera.onDrag -= onDragTile;
        UICamera.onDragEnd -= FinishDrag;
    }

    /// <summary>
    /// go is the object being dragged. The hint shows only when the current touch is over this
    /// tile. While the tutorial hand is showing, drags are ignored on every level except 6.
    /// </summary>
    public void onDragTile(GameObject go, Vector2 delta)
    {
        if (TutorialController.Instance.AllowShowHand(GameController.Instance.levelData.id) && GameController.Instance.levelData.id != 6)
        {
            return;
        }

        Tile draggedTile = go.GetComponent<Tile>();
        if (draggedTile == null)
        {
            return;
        }
        // Dragging from some other tile counts only if the player could move to that tile.
        if (draggedTile != this)
        {
            if (!Player.Instance.CanMoveTo(draggedTile))
                return;
        }

        if (Player.Instance.IsMoving)
        {
            return;
        }

        if (Player.Instance.GetTile() != null && Player.Instance.GetTile() == this)
        {
            return;
        }

        if (UICamera.currentTouch.current == gameObject)
        {
            if (TutorialController.Instance.AllowShowArrow(GameController.Instance.levelData.id, this))
            {
                return;
            }
            
            Tile destinationTile = this;

            if (destinationTile == null || !Player.Instance.CanMoveTo(destinationTile))
            {
                Board.Instance.MarkMovableTiles(false, false);
            }
            else
            {
                // Clears all markers, then shows the next-move hints that start from this tile, as
                // a long press does in DelayHint.
                Board.Instance.HideArrows(true);
                Board.Instance.MarkMovableTiles(false, false);
                Board.Instance.MarkNextMovehintTiles(destinationTile);

                if (onClick != null)
                {
                    onClick();
                }
            }
        }
    }

    /// <summary>
    /// Arrows are hidden for any drag-out while the player is idle, even before checking that go is
    /// this tile.
    /// </summary>
    public void DragOut(GameObject go)
    {
        if (TutorialController.Instance.AllowShowHand(GameController.Instance.levelData.id) && GameController.Instance.levelData.id != 6)
        {
            return;
        }

        if (Player.Instance.IsMoving)
        {
            return;
        }

        Board.Instance.HideArrows(true);

        if (gameObject != go)
        {
            return;
        }

        if (Player.Instance.GetTile() != null && Player.Instance.GetTile() == this)
        {
            return;
        }

        if (UICamera.currentTouch.current == gameObject)
        {
            Board.Instance.HideArrows(true);
            Board.Instance.RemarkMovableTiles();
        }
    }

    /// <summary>
    /// When a drag ends over this tile, arrows are hidden and the movable markers are drawn again
    /// with hints on.
    /// </summary>
    private void FinishDrag(GameObject obj)
    {
        if (TutorialController.Instance.AllowShowHand(GameController.Instance.levelData.id) && GameController.Instance.levelData.id != 6)
        {
            return;
        }

        if (Player.Instance.IsMoving)
        {
            return;
        }

        if (obj != gameObject)
        {
            return;
        }

        if (Player.Instance.GetTile() != null && Player.Instance.GetTile() == this)
        {
            return;
        }

        if (UICamera.currentTouch.current == gameObject)
        {
            Board.Instance.HideArrows(true);
            Board.Instance.RemarkMovableTiles();
            Board.Instance.MarkMovableTiles(true, false);
        }
    }

    /// <summary>
    /// Treated as a release, so it leads to clickCallback and not to the long-press hint.
    /// </summary>
    public void OnClickTile(GameObject obj)
    {
        Click(obj, false);
    }

    /// <summary>
    /// Every press or release event, whatever its target, sets press back to true. That cancels a
    /// DelayHint still waiting on this tile.
    /// </summary>
    private void Click(GameObject obj, bool pressed)
    {
        press = true;

        if (obj != gameObject)
        {
            return;
        }

        if (Board.Instance.IsRowOrColumnBurning)
        {
            return;
        }

        if (BaseObject.IsBusyObjects())
        {
            return;
        }

        if (Player.Instance.GetTile() != null && Player.Instance.GetTile() == this)
        {
            return;
        }

        if (pressed)
        {

            if (UICamera.currentTouch.current == gameObject)
            {
                
                // A press on a tile the player can reach starts the long-press hint, unless a
                // tutorial arrow is shown for this tile.
                if(Player.Instance.CanMoveTo(this) && !TutorialController.Instance.AllowShowArrow(GameController.Instance.levelData.id, this) && !IsInvoking("DelayHint"))
                {
                    StartCoroutine(DelayHint());
                }

                return;
            }
        }
        else
        {
            if (UICamera.currentTouch.current == gameObject)
            {

                if (clickCallback != null)
                {
                    clickCallback(this);
                }

            }
        }

        // A press that falls through here reached this tile but not as the current touch. While
        // the tutorial hand is showing, markers are left as they are.
        if (TutorialController.Instance.AllowShowHand(GameController.Instance.levelData.id))
        {
            return;
        }

        Board.Instance.HideArrows(true);
        Board.Instance.RemarkMovableTiles();
    }

    public virtual CallbackDelayClick onClick
    {
        get { return click; }
        set { click = value; }
    }

    public delegate void CallbackDelayClick();

    public delegate void ClickCallback(Tile tile);

    CallbackDelayClick click;

    bool press = true;

    private string textScore = string.Empty;

    /// <summary>
    /// Shows the hint only if no UICamera press or release reset press during pressTileHintTime. A
    /// quick tap therefore never shows it.
    /// </summary>
    IEnumerator DelayHint()
    {        
        press = false;

        yield return new WaitForSeconds(GameSettings.pressTileHintTime);

        if (!press)
        {
            Tile destinationTile = this;

            if (destinationTile == null || !Player.Instance.CanMoveTo(destinationTile))
            {
                Board.Instance.MarkMovableTiles(false, false);
            }
            else
            {
                Board.Instance.MarkMovableTiles(false, false);
                Board.Instance.MarkNextMovehintTiles(destinationTile);

                if (onClick != null)
                {
                    onClick();
                }
            }
        }
    }

    public void Load (TileData tileData)
    {
        Load(tileData, Vector3.zero);
    }

    /// <summary>
    /// Each object is created by name, and names that CreateBaseObject cannot resolve (null) are
    /// skipped. A non-zero offset places each object displaced by that amount, then calls
    /// BurnMoveTo(this).
    /// </summary>
    public void Load(TileData tileData, Vector3 objectPositionOffset)
    {
        // The crystal is created before State is assigned, so the OCCUPIED view's HasObject check
        // can find it.
        if (tileData.state == TileState.OCCUPIED)
        { 
            BaseObject crystal = ObjectManager.Instance.CreateCrystal(this);

            if (objectPositionOffset != Vector3.zero)
            {
                crystal.transform.localPosition += objectPositionOffset;
                crystal.BurnMoveTo(this);
            }
        }

        State = tileData.state;

        foreach(ObjectData objData in tileData.objects)
        {
            BaseObject obj = ObjectManager.Instance.CreateBaseObject(objData.name);

            if (obj != null)
            {
                obj.Load(objData);
                obj.SetTile(this);
                if (objectPositionOffset != Vector3.zero)
                {
                    obj.transform.localPosition += objectPositionOffset;
                    obj.BurnMoveTo(this);
                }
            }
        }
    }

    /// <summary>
    /// Only a state other than OCCUPIED or VOID falls back to FREE, and only once the tile has no
    /// objects left.
    /// </summary>
    private void Verify()
    {
        if (State != TileState.OCCUPIED
            && State != TileState.VOID)
        {
            if (objects.Count <= 0)
            {
                State = TileState.FREE;                
            }
        }
    }

    /// <summary>
    /// A non-void, unoccupied tile that is still burning keeps its current view until the burn
    /// ends.
    /// </summary>
    private void VerifyView()
    {
        if (IsOccupied)
        {
            SetView(View.OCCUPIED);
        }
        else if (State == TileState.VOID)
        {
            SetView(View.NONE);
        }
        else if (!IsBurning)
        {
            SetView(View.FREE);
        }
    }

    public void VerifyMovableMarker(bool showHint = false)
    {
        // The character marker is fully visible on the player's tile while idle, or on the
        // destination tile while the player moves.
        tileMoveCharacter.alpha = (Player.Instance != null && ((Player.Instance.GetTile() == this && !Player.Instance.IsMoving) || (Player.Instance.IsMoving && Player.Instance.Destination == this))) ? 1 : 0;
        if ((Player.Instance.GetTile() != null) && (Player.Instance.GetTile() != this) && (!Player.Instance.IsMoving) && (showHint != Arrows.activeSelf))
        {
            Arrows.SetActive(showHint);
        }

        // On levels 1 and 2 the arrow group follows showHint wherever the player stands.
        if (GameController.Instance.levelData.id == 1 || GameController.Instance.levelData.id == 2)
        {
            if (showHint != Arrows.activeSelf)
            {
                Arrows.SetActive(showHint);
            }
        }

        if (Player.Instance != null && !Player.Instance.IsMoving && Player.Instance.CanMoveTo(this)) 
        {
            // Tutorial arrows take over. The move markers fade out and no hint arrows are shown.
            if (TutorialController.Instance.AllowShowArrow(GameController.Instance.levelData.id, this) || TutorialController.Instance.AllowShowArrow(GameController.Instance.levelData.id))
            {
                tileMegaJump.SetActive(false);
                TweenAlpha.Begin(tileMegaJump.gameObject, 0.2f, 0);
                TweenAlpha.Begin(tileMove.gameObject, 0.2f, 0);   
                return;
            }
            
            // In AvatarMode the megajump marker stands in for the plain move marker.
            if (Player.Instance.AvatarMode)
            {
                tileMegaJump.SetActive(true);
                TweenAlpha.Begin(tileMegaJump.gameObject, 0.2f, 1);
            }
            else
            {
                tileMegaJump.SetActive(false);
                TweenAlpha.Begin(tileMove.gameObject, 0.2f, 1);
            }
            // Hint arrows appear only up to GameSettings.lastLevelWithArrows, or later when the
            // tutorial allows them.
            if (GameController.Instance.levelData.id <= GameSettings.lastLevelWithArrows
                || TutorialController.Instance.AllowShowHint(GameController.Instance.levelData.id))
            {
                ShowHint();
            }
            
        }
        else
        {
            tileMegaJump.SetActive(false);
            TweenAlpha.Begin(tileMegaJump.gameObject, 0.2f, 0);
            
            TweenAlpha.Begin(tileMove.gameObject, 0.2f, 0);   
            if (GameController.Instance.levelData.id == 4)
            {
                Arrows.SetActive(false);
            }

            if (TutorialController.Instance.MarkTileInStartLevel(GameController.Instance.levelData.id))
            {
                ShowArrow(false);
            }
        }
    }

    /// <summary>
    /// Shows or hides the arrow group and fades both move markers to full or zero alpha in 0.2 s,
    /// with no checks on the player.
    /// </summary>
    public void SetMovableMarker(bool active = false)
    {
        float alpha = active ? 1 : 0;
        Arrows.SetActive(active);
        TweenAlpha.Begin(tileMegaJump.gameObject, 0.2f, alpha);
        TweenAlpha.Begin(tileMove.gameObject, 0.2f, alpha);          
    }

    /// <summary>
    /// Marks this tile as a possible next move from `from` at half alpha, and lights the matching
    /// arrow on `from`. Tiles that cannot be reached are cleared, except `from` itself.
    /// </summary>
    public void HintNextMovable(Tile from, bool hint, bool showArrow = false)
    {
        if (TutorialController.Instance.DeniedShowNextArrow(GameController.Instance.levelData.id))
        {
            return;
        }

        if (from == null)
        {
            return;
        }

        // if showArrow true activeted this arrow
        if (showArrow != from.Arrows.activeSelf)
        {
            from.Arrows.SetActive(showArrow);
        }
        
        if (Player.Instance != null 
            && !Player.Instance.IsMoving 
            && Player.Instance.CanMoveFromTo(from, this) 
            && Player.Instance.GetTile() != this)
        {
            // A Megajump object on the source tile switches the marker to the megajump sprite.
            if (from.HasObject(Megajump.Filter))
            {
                tileMegaJump.SetActive(true);
                TweenAlpha.Begin(tileMegaJump.gameObject, 0.2f, 0.5f);
            }
            else
            {
                tileMegaJump.SetActive(false);
                TweenAlpha.Begin(tileMove.gameObject, 0.2f, 0.5f);
            } 

            ShowHintFrom(from, true);
        }
        else if (this != from)
        {
            ShowHintFrom(from, false);
            tileMegaJump.SetActive(false);
            TweenAlpha.Begin(tileMegaJump.gameObject, 0.2f, 0);
            TweenAlpha.Begin(tileMove.gameObject, 0.2f, 0);   
        }
    }

    /// <summary>
    /// The arrow is chosen by the offset from the player's tile. For example, this tile at (3,2)
    /// with the player at (2,4) looks for "Arrow(1;-2)" in the player tile's arrowsList. If no
    /// sprite has that name, nothing happens.
    /// </summary>
    private void ShowHint()
    {        
        Tile playerTile = Player.Instance.GetTile();
        
        int offsetX = (X - playerTile.X);
        int offsetY = (Y - playerTile.Y);

        string arrowName = string.Format("Arrow({0};{1})", offsetX, offsetY);

        foreach (UISprite spr in playerTile.arrowsList)
        {
            if (spr.gameObject.name == arrowName)
            {                
                spr.gameObject.SetActive(true);

                TweenAlpha tw = TweenAlpha.Begin(spr.gameObject, 0.3f, 1);
                tw.method = UITweener.Method.EaseOut;
            }
            
        }
    }

    /// <summary>
    /// Uses the same offset naming as ShowHint, but starts from the given tile. It only fades alpha
    /// to 1 or 0 and never activates the GameObject.
    /// </summary>
    private void ShowHintFrom(Tile from, bool show)
    {
        int offsetX = (X - from.X);
        int offsetY = (Y - from.Y);

        string arrowName = string.Format("Arrow({0};{1})", offsetX, offsetY);

        foreach (UISprite spr in from.arrowsList)
        {
            if (spr.gameObject.name == arrowName)
            {
                TweenAlpha tw = TweenAlpha.Begin(spr.gameObject, 0.3f, show ? 1 : 0);
                tw.method = UITweener.Method.EaseOut;
            }

        }
    }

    /// <summary>
    /// Changes the state without VerifyView, so sprites and crystal objects stay as they were.
    /// </summary>
    public void SetStateWithoutVarifyView(TileState state)
    {
        _state = state;
    }

    public void ShowArrow(bool show)
    {
        foreach (var item in arrowsList)
        {
            TweenAlpha tw = TweenAlpha.Begin(item.gameObject, 0.3f, show ? 1 : 0);
            tw.method = UITweener.Method.EaseOut;
        }
    }

    public void Initialize(int x, int y)
    {
        X = x;
        Y = y;
        VerifyView();
    }

    public void DestroyCrystalParticlePlay()
    {
        ParticleSystem ps = crystalDestroyParticle.GetComponent<ParticleSystem>();
        ps.gameObject.SetActive(true);
        ps.Play(true);
    }

    public void GlowParticlePlay()
    {
        ParticleSystem ps = glowParticle.GetComponent<ParticleSystem>();
        ps.gameObject.SetActive(true);
        ps.Play(true);
    }

    /// <summary>
    /// OCCUPIED adds a crystal if none is present. FREE removes crystals through the
    /// single-predicate RemoveObjects overload, which plays the removal effect. NONE leaves objects
    /// untouched.
    /// </summary>
    private void SetView(View view)
    {
        if (view == View.OCCUPIED)
        {
            if (HasObject(Crystal.Filter) == false)
            {
                ObjectManager.Instance.CreateCrystal(this);
            }
        }
        else if (view != View.NONE)
        {
            RemoveObjects(Crystal.Filter);
        }


        SetViewActive(tileVoid, view == View.NONE);
        SetViewActive(tileFree, view != View.NONE);
    }

    /// <summary>
    /// Only sprites that exist and whose root is in UIRoot.list are changed. Depth and scale are
    /// reset before toggling, which undoes any ScaleHint pulse.
    /// </summary>
    private void SetViewActive(UISprite viewObject, bool active)
    {
        if ((bool)viewObject
                && (bool)viewObject.root
                && UIRoot.list.Contains(viewObject.root)
            )
        {
            viewObject.depth = 0;
            viewObject.transform.localScale = Vector3.one;

            viewObject.gameObject.SetActive(active);
        }
    }

    /// <summary>
    /// An object first leaves its previous tile, so it belongs to one tile's list at a time. Player
    /// and ForceField are parented to the tile itself, and all other objects to objectsContainer,
    /// which the position tweens move. Clearing isBurned lets the next Burn show a score again.
    /// </summary>
    public void AddObject(BaseObject obj)
    {
        // return if obj already added
        if (obj.GetTile() == this)
        {
            return;
        }

        if (obj.GetTile() != null)
        {
            obj.GetTile().RemoveObject(obj);
        }

        objects.Add(obj);

        Transform parentTransform = obj is Player || obj is ForceField ? transform : objectsContainer;

        obj.transform.parent = parentTransform;
        obj.transform.position = parentTransform.position;
        obj.transform.localScale = parentTransform.localScale;
        obj.transform.localRotation = Quaternion.identity;

        Verify();

        if (ObjectEnterCallback != null)
        {
            ObjectEnterCallback(obj);
        }

        if (obj is Player && PlayerEnterCallback != null)
        {
            PlayerEnterCallback();
        }

        isBurned = false;
    }
    public List<BaseObject> GetObjects()
    {
        return objects;
    }

    public T GetObject<T>() where T : BaseObject
    {
        foreach (BaseObject obj in objects)
        {
            if (obj is T)
            {
                return obj as T;
            }
        }

        return null;
    }

    /// <summary>
    /// Ignored unless the object reports this tile as its own. An object not in the list raises no
    /// exit callback.
    /// </summary>
    public void RemoveObject(BaseObject obj)
    {
        if (obj.GetTile() != this)
        {
            return;
        }
        
        if (objects.Contains(obj))
        {
            objects.Remove(obj);
            Verify();

            if (obj is Player &&  PlayerExitCallback != null)
            {
                PlayerExitCallback();
            }
        }
    }

    void OnTileScaledDown()
    {
        gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

    }

    public bool HasObject(Predicate<BaseObject> filter)
    {
        return objects.Find(filter) != null;
    }

    /// <summary>
    /// True when one single object passes every filter. With no filters, any object on the tile
    /// counts.
    /// </summary>
    public bool HasObject(params Predicate<BaseObject>[] filters)
    {
        foreach (BaseObject obj in objects)
        {
            bool matches = true;
            for (int i = 0; i < filters.Length; i++)
            {
                matches = matches && filters[i](obj);
            }

            if (matches)
            {
                return true;
            }
        }

        return false;
    }

    public int ObjectsCount()
    {
        return objects.Count;
    }
  
    /// <summary>
    /// Scales the sprites up to 1.2 in 0.25 s. When tileFree's tween finishes, OnScaledOut shrinks
    /// them back to 1.
    /// </summary>
    public void ScaleHint()
    {
        TweenScale hintTweenScale = TweenScale.Begin(tileFree.gameObject, 0.25f, Vector3.one * 1.2f);
        hintTweenScale.AddOnFinished(OnScaledOut);
        TweenScale.Begin(tileMove.gameObject, 0.25f, Vector3.one * 1.2f);
        TweenScale.Begin(tileMoveCharacter.gameObject, 0.25f, Vector3.one * 1.2f);
        TweenScale.Begin(tileVoid.gameObject, 0.25f, Vector3.one * 1.2f);
        TweenScale.Begin(tileMegaJump.gameObject, 0.25f, Vector3.one * 1.2f);
    }

    public void OnScaledOut()
    {
        TweenScale.Begin(tileFree.gameObject, 0.25f, Vector3.one);
        TweenScale.Begin(tileMove.gameObject, 0.25f, Vector3.one);
        TweenScale.Begin(tileMoveCharacter.gameObject, 0.25f, Vector3.one);
        TweenScale.Begin(tileVoid.gameObject, 0.25f, Vector3.one);
        TweenScale.Begin(tileMegaJump.gameObject, 0.25f, Vector3.one);
    }

    public int ObjectsCountWithoutForceField()
    {
        int count = 0;
        foreach (BaseObject obj in GetObjects())
        {
            if (ForceField.OppositeFilter(obj))
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Starts from the total and subtracts one for every filter an object matches. For example, 3
    /// objects with one of them matching both of 2 filters gives 3 - 2 = 1.
    /// </summary>
    public int CountObjectsWithout(params Predicate<BaseObject>[] filter)
    {
        int count = objects.Count;
        int left = count;
        
        while (count > 0)
        {
            count--;
            for (int i = 0; i < filter.Length; i++)
            {
                if (filter[i](objects[count]))
                {
                    left--;
                }
            }
        }

        return left;
    }

    /// <summary>
    /// Matching objects leave the list and play their removal effect. State becomes FREE whenever
    /// the list ends up empty, whatever it was before.
    /// </summary>
    public void RemoveObjects(Predicate<BaseObject> filter)
    {
            int count = objects.Count;
            while (count > 0)
            {
                count--;
                BaseObject obj = objects[count];
                if (filter(obj))
                {
                    objects.Remove(obj);
                    obj.RemoveSelfWithEffect();
                }
            }

        if(objects.Count == 0)
        {
            State = TileState.FREE;
        }
    }

    // Удаление объекта БЕЗ анимации и дальнейшего слежения за этим объектом
    public void RemoveObjects(params Predicate<BaseObject>[] filter)
    {        
        // With no filters every object is removed.
        int count = objects.Count;     
        while (count > 0)
        {
            count--;
            bool matches = true;
            for (int i = 0; i < filter.Length; i++)
            {
                matches = matches && filter[i](objects[count]);
            }
            if (filter.Length == 0 || matches)
            {
                BaseObject obj = objects[count];
                objects.Remove(obj);
                obj.RemoveSelf();
            }
        }

        if (objects.Count == 0)
        {
            State = TileState.FREE;
        }
    }

    // Удаление объекта С анимацией и дальнейшим слежением за этим объектом
    public void RemoveObjectsWithEffect(params Predicate<BaseObject>[] filter)
    {
        // Objects are not taken out of the list here; only RemoveSelfWithEffect is called on them.
        // The state becomes FREE unless the tile is VOID, whatever objects remain.
        int count = objects.Count;
        while (count > 0)
        {
            count--;
            BaseObject obj = objects[count];
            
            bool matches = true;
            for (int i = 0; i < filter.Length; i++)
            {
                matches = matches && filter[i](obj);
            }

            if (filter.Length == 0 || matches)
            {
                // Будет слежение за этим объектом
                obj.RemoveSelfWithEffect();

            }
        }

        if(State != TileState.VOID)
        State = TileState.FREE;
    }

    /// <summary>
    /// True for objects that are neither the player nor a force field.
    /// </summary>
    private static bool MoveObjectsFilter(BaseObject obj)
    {
        return !Player.Filter(obj) && !ForceField.Filter(obj);
    }

    /// <summary>
    /// Matching objects (all of them with no filters) start BurnMoveTo the destination, and both
    /// tiles' moving flags are set. Other objects that are neither player nor force field are
    /// removed. The destination then takes this tile's state, and this tile becomes FREE.
    /// </summary>
    public void MoveObjects(Tile destination, params Predicate<BaseObject>[] filter)
    {
        int count = objects.Count;
        while (count > 0)
        {
            count--;
            bool matches = true;
            BaseObject obj = objects[count];
            for (int i = 0; i < filter.Length; i++)
            {
                matches = matches && filter[i](obj);
            }

            if (filter.Length == 0 || matches)
            {
                obj.GetTile().FromThisIsMoving = true;
                destination.ToThisIsMoving = true;
                obj.BurnMoveTo(destination);
            }
            else if (Player.OppositeFilter(obj)
                && ForceField.OppositeFilter(obj))
            {
                obj.RemoveSelf();
            }
        }

        destination.State = State;
        State = TileState.FREE;
    }

    /// <summary>
    /// Trades grid coordinates and world positions with the other tile and renames both
    /// GameObjects. Force fields are handed across first, so each field stays at its board position
    /// instead of travelling with its tile.
    /// </summary>
    public void Swap(Tile tile)
    {
        if (tile == null)
        {
            return;
        }
        
        ForceField ownForceField = null;
        ForceField otherForceField = null;

        if (HasObject(ForceField.Filter))
        {
            ownForceField = GetObject<ForceField>();
        }
        if (tile.HasObject(ForceField.Filter))
        {
            otherForceField = tile.GetObject<ForceField>();
        }

        if (ownForceField != null)
        {
            ownForceField.SetTile(tile);
        }
        if (otherForceField != null)
        {
            otherForceField.SetTile(this);
        }

        int x = X, y = Y;
        Vector3 position = transform.position;

        X = tile.X;
        Y = tile.Y;
        transform.position = tile.transform.position;

        tile.X = x;
        tile.Y = y;
        tile.transform.position = position;

        gameObject.name = string.Format("Tile ({0},{1})", X, Y);
        tile.gameObject.name = string.Format("Tile ({0},{1})", tile.X, tile.Y);
    }

    /// <summary>
    /// A move past an edge wraps the coordinate and builds a world offset of one full board length.
    /// For example, with width 5, X=4 and offsetX=1, newX=5 is greater than 4, so the offset is
    /// -5*tileSize on x. Objects are put back at the tile's old world position before
    /// ShiftLocation(offset) is called on them.
    /// </summary>
    public void ShiftLocation(int offsetX, int offsetY)
    {
        // Save old objects position for esle clonning bad object animation logic
        Vector3 oldObjectsPosition = transform.position;

        Vector3 offset = Vector3.zero;

        int newX = X + offsetX;
        int newY = Y + offsetY;

        if (newX < 0)
        {
            offset += new Vector3(Board.Instance.width * Board.Instance.tileSize, 0, 0);
        }
        else if (newX > Board.Instance.width - 1)
        {
            offset += new Vector3(-Board.Instance.width * Board.Instance.tileSize, 0, 0);
        }

        if (newY < 0)
        {
            offset += new Vector3(0, Board.Instance.height * Board.Instance.tileSize, 0);
        }
        else if (newY > Board.Instance.height - 1)
        {
            offset += new Vector3(0, -Board.Instance.height * Board.Instance.tileSize, 0);
        }

        X = newX.Loop(Board.Instance.width);
        Y = newY.Loop(Board.Instance.height);

        transform.localPosition = Board.Instance.GetTileWorldPosition(X, Y);

        foreach (BaseObject obj in objects)
        {
            obj.transform.position = oldObjectsPosition;
            obj.ShiftLocation(offset);
        }
	}

	/// <summary>
	/// Force fields are skipped, so they stay where they are.
	/// </summary>
	public void SetObjectsPosition(Vector3 position, bool worldPosition)
	{
		if (worldPosition)
		{
			foreach (BaseObject obj in objects)
			{
				if (ForceField.Filter(obj))
				{
					continue;
				}

				obj.transform.position = position;
			}
		}
		else
		{
			foreach (BaseObject obj in objects)
			{
				if (ForceField.Filter(obj))
				{
					continue;
				}

				obj.transform.localPosition = position;
			}
		}
	}

    /// <summary>
    /// Each object other than a force field gets a clone view at -cloneOffset and is itself moved
    /// by +cloneOffset. RemoveCloneObjectsView removes those clones.
    /// </summary>
    public void CloneObjectsView(Vector3 cloneOffset)
    {
        foreach (BaseObject obj in objects)
        {
            if (ForceField.Filter(obj))
            {
                continue;
            }

            obj.CloneView(-cloneOffset);

			obj.gameObject.transform.localPosition += cloneOffset;
        }
    }

    public void RemoveCloneObjectsView()
    {
        foreach (BaseObject obj in objects)
        {
            obj.RemoveClone();
        }
    }


    /// <summary>
    /// The score is shown once per burn, because isBurned is cleared only when an object is added.
    /// Every object is burned with OnObjectBurned as its completion callback.
    /// </summary>
    public void Burn(float delay)
    {

        if (!isBurned)
        {
            isBurned = true;
            StartCoroutine(ShowScoreWithDelay(delay));
        }

        int count = objects.Count;
        while (count > 0)
        {
            count--;
            objects[count].Burn(delay, OnObjectBurned);
        }
    }

    private bool isBurned = false;

    /// <summary>
    /// CounterOfBurnedLine is read after the delay, not when Burn was called.
    /// </summary>
    private IEnumerator ShowScoreWithDelay(float delay)
    {
        yield return new WaitForSeconds(delay);

        ScoreCounter.Instance.CountBurn(this, Board.Instance.CounterOfBurnedLine);



    }

    /// <summary>
    /// Runs once per burned object, but only does something when none of the tile's objects is
    /// still burning.
    /// </summary>
    private void OnObjectBurned()
    {
        if (!IsBurning)
        {
            State = TileState.FREE;

            if (TileBurnedCallback != null)
            {
                TileBurnedCallback(this);
            }
        }
    }

    public override string ToString()
    {
        return string.Format("[Tile: X={0}, Y={1}, State={2}, IsFree={3}, IsOccupied={4}, HasObstacle={5}, CanBurn={6}]", X, Y, State, IsFree, IsOccupied, HasObstacle, CanBurn);
    }

    /// <summary>
    /// A score of zero shows nothing. With waitPlayer the score is deferred through the string
    /// overload, and otherwise it is shown at once with no text.
    /// </summary>
    public void ShowScore(int score, bool scoreUp = false, bool waitPlayer = true)
    {
        if(score == 0)
        {
            return;
        }

        if(waitPlayer)
        {
            ShowScore(score.ToString(), scoreUp, null, true);
        }
        else
        {
            scoreShow = score.ToString();
            textScore = null;
            scoreUpPos = false;
            scoreObject.ShowScore(this, score.ToString(),string.Empty, scoreUp);
        }
    }

    /// <summary>
    /// Deferred scores wait for Player.PlayerShowScoreCallback. A second call before that event
    /// subscribes again and overwrites the stored values, and the extra invocation then finds the
    /// strings empty.
    /// </summary>
    public void ShowScore(string score, bool scoreUp, string text = null, bool waitPlayer = true)
    {
        scoreShow = score;
        textScore = text;
        scoreUpPos = scoreUp;

        if(waitPlayer)
        {
            Player.PlayerShowScoreCallback += onShowScore;
        }
        else
        {
            if(!string.IsNullOrEmpty(score))
            {
                scoreObject.ShowScore(this, score, text, scoreUp);
            }
        }
    }

    /// <summary>
    /// Unsubscribes itself first, shows the stored score, then clears the stored strings.
    /// </summary>
    void onShowScore()
    {
        Player.PlayerShowScoreCallback -= onShowScore;

        if (!string.IsNullOrEmpty(scoreShow))
        {
            scoreObject.ShowScore(this, scoreShow, textScore, scoreUpPos);
        }                

        scoreShow = string.Empty;
        textScore = string.Empty;
    }
}
