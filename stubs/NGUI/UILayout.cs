// Stand-in for NGUI's layout and scrolling pieces: UITable and UIGrid (Reposition lays out the
// active children), UIScrollView (drag, momentum, bounds, spring back, plus the members this game's
// NGUI copy exposes: Mpanel, MTrans, Mpressed, Mmomentum, onDragFinishWithDirection), SpringPanel
// (eases a panel toward a target position over frames), UICenterOnChild and UIDragObject.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
    public delegate void OnReposition();
    public enum Direction { Down, Up }

    /// <summary>Children per row; 0 puts them all in one row.</summary>
    public int columns;
    public Direction direction = Direction.Down;
    public Vector2 padding = Vector2.zero;
    public bool hideInactive = true;
    public OnReposition onReposition;

    bool mReposition;

    /// <summary>Lays the table out in its next LateUpdate.</summary>
    public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

    void OnEnable()
    {
        mReposition = true;
    }

    void LateUpdate()
    {
        if (mReposition) Reposition();
        enabled = false;
    }

    /// <summary>Places the children in sibling order in cells as wide as the widest child of their
    /// column and as tall as the tallest of their row, each cell padded on every side.</summary>
    public void Reposition()
    {
        mReposition = false;
        List<Transform> children = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (!hideInactive || t.gameObject.activeSelf) children.Add(t);
        }
        int cols = columns > 0 ? columns : Mathf.Max(1, children.Count);
        int rows = (children.Count + cols - 1) / cols;
        Bounds[] bounds = new Bounds[children.Count];
        float[] colWidth = new float[cols];
        float[] rowHeight = new float[rows];
        for (int i = 0; i < children.Count; i++)
        {
            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(children[i]);
            b = new Bounds(Vector3.Scale(b.center, children[i].localScale), Vector3.Scale(b.size, children[i].localScale));
            bounds[i] = b;
            colWidth[i % cols] = Mathf.Max(colWidth[i % cols], b.size.x);
            rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], b.size.y);
        }
        for (int i = 0; i < children.Count; i++)
        {
            float x = 0f, y = 0f;
            for (int c = 0; c < i % cols; c++) x += colWidth[c] + 2f * padding.x;
            for (int r = 0; r < i / cols; r++) y += rowHeight[r] + 2f * padding.y;
            Vector3 pos = children[i].localPosition;
            pos.x = x + padding.x - bounds[i].min.x;
            pos.y = direction == Direction.Down ? -y - padding.y - bounds[i].max.y : y + padding.y - bounds[i].min.y;
            children[i].localPosition = pos;
        }
        UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
        if (panel != null) panel.SetDirty();
        if (onReposition != null) onReposition();
    }
}

public class UIGrid : MonoBehaviour
{
    public delegate void OnReposition();

    public float cellWidth = 200f;
    public float cellHeight = 200f;
    /// <summary>Cells per row; 0 puts them all in one row.</summary>
    public int maxPerLine;
    public bool hideInactive = true;
    public OnReposition onReposition;

    bool mReposition;

    public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

    void OnEnable()
    {
        mReposition = true;
    }

    void LateUpdate()
    {
        if (mReposition) Reposition();
        enabled = false;
    }

    /// <summary>Puts the active children in sibling order on a grid of cellWidth by cellHeight, left to right then down.</summary>
    public void Reposition()
    {
        mReposition = false;
        int index = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (hideInactive && !t.gameObject.activeSelf) continue;
            int x = maxPerLine > 0 ? index % maxPerLine : index;
            int y = maxPerLine > 0 ? index / maxPerLine : 0;
            t.localPosition = new Vector3(x * cellWidth, -y * cellHeight, t.localPosition.z);
            index++;
        }
        UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
        if (panel != null) panel.SetDirty();
        if (onReposition != null) onReposition();
    }
}

public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted }
    public enum DragEffect { None, Momentum, MomentumAndSpring }
    public delegate void OnDragNotification();
    public delegate void OnDragDirectionNotification(float offset);

    public Movement movement = Movement.Horizontal;
    public DragEffect dragEffect = DragEffect.MomentumAndSpring;
    public bool restrictWithinPanel = true;
    public float momentumAmount = 35f;

    public OnDragNotification onDragStarted;
    public OnDragNotification onDragFinished;
    public OnDragNotification onMomentumMove;
    public OnDragNotification onStoppedMoving;
    /// <summary>Raised on release after a drag with the world-space distance the view moved along its
    /// axis since the press (negative: moved left or down).</summary>
    public OnDragDirectionNotification onDragFinishWithDirection;

    UIPanel mPanel;
    bool mPressed;
    bool mDragStarted;
    bool mMoving;
    Vector3 mMomentum = Vector3.zero;
    Vector3 mPressPosition;

    public UIPanel panel
    {
        get
        {
            if (mPanel == null) mPanel = GetComponent<UIPanel>();
            return mPanel;
        }
    }

    public UIPanel Mpanel { get { return panel; } }
    public Transform MTrans { get { return transform; } }
    public bool Mpressed { get { return mPressed; } }
    public Vector3 Mmomentum { get { return mMomentum; } }

    public bool canMoveHorizontally { get { return movement != Movement.Vertical; } }
    public bool canMoveVertically { get { return movement != Movement.Horizontal; } }

    /// <summary>Bounds of the content's widgets in the view's local space.</summary>
    public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); } }

    public void DisableSpring()
    {
        SpringPanel sp = GetComponent<SpringPanel>();
        if (sp != null) sp.enabled = false;
    }

    /// <summary>Moves the content and shifts the clip region back, so the visible area stays put.</summary>
    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        if (panel != null)
        {
            Vector2 co = panel.clipOffset;
            co.x -= relative.x;
            co.y -= relative.y;
            panel.clipOffset = co;
        }
    }

    /// <summary>Springs (or with instant, jumps) the content back inside the panel; true if it was outside.</summary>
    public bool RestrictWithinBounds(bool instant)
    {
        if (panel == null) return false;
        Bounds b = bounds;
        Vector3 constraint = panel.CalculateConstrainOffset(b.min, b.max);
        if (!canMoveHorizontally) constraint.x = 0f;
        if (!canMoveVertically) constraint.y = 0f;
        if (constraint.sqrMagnitude <= 0.1f) return false;
        if (!instant && dragEffect == DragEffect.MomentumAndSpring)
        {
            Vector3 pos = transform.localPosition + constraint;
            pos.x = Mathf.Round(pos.x);
            pos.y = Mathf.Round(pos.y);
            SpringPanel.Begin(gameObject, pos, 13f);
        }
        else
        {
            MoveRelative(constraint);
            mMomentum = Vector3.zero;
        }
        return true;
    }

    /// <summary>A touch on the view (or on content that forwards its drags) goes down or up.</summary>
    public void Press(bool pressed)
    {
        if (pressed)
        {
            mPressed = true;
            mDragStarted = false;
            mMoving = true;
            mMomentum = Vector3.zero;
            mPressPosition = transform.position;
            DisableSpring();
            return;
        }
        mPressed = false;
        if (restrictWithinPanel && panel != null && panel.clipping != UIDrawCall.Clipping.None)
        {
            RestrictWithinBounds(dragEffect == DragEffect.None);
        }
        if (!mDragStarted) return;
        mDragStarted = false;
        if (onDragFinished != null) onDragFinished();
        if (onDragFinishWithDirection != null)
        {
            Vector3 moved = transform.position - mPressPosition;
            onDragFinishWithDirection(canMoveHorizontally ? moved.x : moved.y);
        }
    }

    /// <summary>Moves the content by a drag of delta screen pixels along the allowed axes.</summary>
    public void Drag(Vector2 delta)
    {
        if (!mPressed) return;
        if (!mDragStarted)
        {
            mDragStarted = true;
            if (onDragStarted != null) onDragStarted();
        }
        if (UICamera.currentTouch != null) UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;
        UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
        Vector3 offset = delta * (root != null ? root.pixelSizeAdjustment : 1f);
        if (!canMoveHorizontally) offset.x = 0f;
        if (!canMoveVertically) offset.y = 0f;
        MoveRelative(offset);
        mMomentum = Vector3.Lerp(mMomentum, mMomentum + offset * (0.01f * momentumAmount), 0.67f);
        if (dragEffect != DragEffect.MomentumAndSpring && restrictWithinPanel && RestrictWithinBounds(true))
        {
            mMomentum = Vector3.zero;
        }
    }

    void LateUpdate()
    {
        if (mPressed || !mMoving) return;
        if (mMomentum.magnitude > 0.0001f)
        {
            MoveRelative(NGUIMath.SpringDampen(ref mMomentum, 9f, RealTime.deltaTime));
            if (restrictWithinPanel && panel != null && panel.clipping != UIDrawCall.Clipping.None)
            {
                RestrictWithinBounds(false);
            }
            if (onMomentumMove != null) onMomentumMove();
            return;
        }
        mMomentum = Vector3.zero;
        SpringPanel sp = GetComponent<SpringPanel>();
        if (sp != null && sp.enabled) return;
        mMoving = false;
        if (onStoppedMoving != null) onStoppedMoving();
    }
}

public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public static SpringPanel current;

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

    /// <summary>Eases the object's local position toward pos each frame, moving its panel's clip
    /// region back so the visible area stays, and calls onFinished on arrival.</summary>
    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }

    void Update()
    {
        Vector3 before = transform.localPosition;
        Vector3 after = NGUIMath.SpringLerp(before, target, strength, RealTime.deltaTime);
        bool arrived = (target - after).sqrMagnitude < 0.01f;
        if (arrived) after = target;
        transform.localPosition = after;
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
        {
            Vector2 co = panel.clipOffset;
            co.x -= after.x - before.x;
            co.y -= after.y - before.y;
            panel.clipOffset = co;
        }
        if (!arrived) return;
        enabled = false;
        if (onFinished != null)
        {
            current = this;
            onFinished();
            current = null;
        }
    }
}

/// <summary>Present on the credits list only to be switched off; centring needs no stand-in work.</summary>
public class UICenterOnChild : MonoBehaviour
{
}

public class UIDragObject : MonoBehaviour
{
    public enum DragEffect { None, Momentum, MomentumAndSpring }
}
