/*
 * Input events that can start an animation or tween, numbered implicitly from 0, so OnClick is the
 * default value.
 */
using UnityEngine;

namespace AnimationOrTween {
    public enum Trigger {
        OnClick,
        OnHover,
        OnPress,
        OnHoverTrue,
        OnHoverFalse,
        OnPressTrue,
        OnPressFalse,
        OnActivate,
        OnActivateTrue,
        OnActivateFalse,
        OnDoubleClick,
        OnSelect,
        OnSelectTrue,
        OnSelectFalse
    }
}
