// Stand-in for NGUI's input (UICamera) and its button and toggle (UIButton, UIToggle). There is no
// screen to touch: the host drives the touch path through UICamera.Press, Drag, Tap and Scroll,
// which raise the static listeners and send OnPress/OnDragStart/OnDrag/OnDragEnd/OnClick/OnScroll
// to the pressed object, as NGUI does, while currentTouch.current is the object under the finger
// (a drag may move it over another object, where the release then happens, without a click).
// Drags and presses are also passed to the UIScrollView above the object, as NGUI's
// UIDragScrollView does.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public enum ClickNotification { None, Always, BasedOnDelta }
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);
    public delegate void VoidDelegate(GameObject go);

    public class MouseOrTouch
    {
        public Vector2 totalDelta;
        public GameObject current;
        public GameObject pressed;
        public bool dragStarted;
        public ClickNotification clickNotification = ClickNotification.Always;
    }

    /// <summary>A release after a drag counts as a click (with BasedOnDelta) only within this many pixels.</summary>
    public static float touchClickThreshold = 40f;

    static MouseOrTouch mTouch = new MouseOrTouch();

    /// <summary>The one touch the host drives; it keeps the last touched object between touches.</summary>
    public static MouseOrTouch currentTouch = mTouch;
    public static int currentTouchID = -1;
    public static BoolDelegate onPress;
    public static VectorDelegate onDrag;
    public static VoidDelegate onDragEnd;

    public static MouseOrTouch GetTouch(int id)
    {
        return mTouch;
    }

    /// <summary>Host hook: the finger goes down on (pressed) or comes up from go, wherever it has
    /// moved since. Coming up ends a drag (onDragEnd, OnDragEnd) and then clicks (OnClick) when it is
    /// over go, unless the drag made the touch no click.</summary>
    public static void Press(GameObject go, bool pressed)
    {
        if (pressed || mTouch.pressed != go) Use(go);
        UIScrollView sv = NGUITools.FindInParents<UIScrollView>(go);
        if (pressed)
        {
            mTouch.pressed = go;
            mTouch.totalDelta = Vector2.zero;
            mTouch.dragStarted = false;
            mTouch.clickNotification = ClickNotification.Always;
            if (onPress != null) onPress(go, true);
            Notify(go, "OnPress", true);
            if (sv != null) sv.Press(true);
            return;
        }
        if (mTouch.dragStarted)
        {
            if (onDragEnd != null) onDragEnd(go);
            Notify(go, "OnDragEnd", null);
        }
        if (onPress != null) onPress(go, false);
        Notify(go, "OnPress", false);
        if (sv != null) sv.Press(false);
        bool click = mTouch.current == go && (mTouch.clickNotification == ClickNotification.Always ||
            (mTouch.clickNotification == ClickNotification.BasedOnDelta && mTouch.totalDelta.magnitude < touchClickThreshold));
        mTouch.pressed = null;
        mTouch.dragStarted = false;
        if (click) Notify(go, "OnClick", null);
    }

    /// <summary>Host hook: the finger on go moves by delta screen pixels, over go or over another
    /// object (pressing go first if it is not held), sending OnDragStart on the first move and then
    /// onDrag/OnDrag to go.</summary>
    public static void Drag(GameObject go, Vector2 delta, GameObject over = null)
    {
        if (mTouch.pressed != go) Press(go, true);
        Use(over ?? go);
        mTouch.totalDelta += delta;
        if (!mTouch.dragStarted)
        {
            mTouch.dragStarted = true;
            Notify(go, "OnDragStart", null);
        }
        if (onDrag != null) onDrag(go, delta);
        Notify(go, "OnDrag", delta);
        UIScrollView sv = NGUITools.FindInParents<UIScrollView>(go);
        if (sv != null) sv.Drag(delta);
    }

    /// <summary>Host hook: a press and release on go without moving, so it clicks.</summary>
    public static void Tap(GameObject go)
    {
        Press(go, true);
        Press(go, false);
    }

    /// <summary>Host hook: the mouse wheel turns by delta over go.</summary>
    public static void Scroll(GameObject go, float delta)
    {
        Use(go);
        Notify(go, "OnScroll", delta);
    }

    static void Use(GameObject go)
    {
        currentTouchID = 0;
        currentTouch = mTouch;
        mTouch.current = go;
    }

    static void Notify(GameObject go, string funcName, object arg)
    {
        if (NGUITools.GetActive(go)) go.SendMessage(funcName, arg, SendMessageOptions.DontRequireReceiver);
    }
}

public class UIButton : MonoBehaviour
{
    public static UIButton current;

    public string normalSprite;
    public bool isEnabled = true;
    public List<EventDelegate> onClick = new List<EventDelegate>();

    void OnClick()
    {
        if (!isEnabled || current != null) return;
        current = this;
        EventDelegate.Execute(onClick);
        current = null;
    }
}

public class UIToggle : MonoBehaviour
{
    static List<UIToggle> list = new List<UIToggle>();

    public static UIToggle current;

    /// <summary>Toggles sharing a non-zero group are exclusive: checking one unchecks the others.</summary>
    public int group;
    public bool startsActive;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    bool mIsActive;
    bool mStarted;

    public bool value
    {
        get { return mStarted ? mIsActive : startsActive; }
        set
        {
            if (!mStarted) startsActive = value;
            else if (group == 0 || value) Set(value);
        }
    }

    public bool isChecked { get { return value; } set { this.value = value; } }

    void OnEnable()
    {
        list.Add(this);
    }

    void OnDisable()
    {
        list.Remove(this);
    }

    void Start()
    {
        mStarted = true;
        mIsActive = !startsActive;
        Set(startsActive);
    }

    void OnClick()
    {
        if (enabled) value = !value;
    }

    void Set(bool state)
    {
        if (!mStarted || mIsActive == state) return;
        if (state && group != 0)
        {
            foreach (UIToggle other in list.ToArray())
            {
                if (other != this && other.group == group) other.Set(false);
            }
        }
        mIsActive = state;
        UIToggle before = current;
        current = this;
        EventDelegate.Execute(onChange);
        current = before;
    }
}
