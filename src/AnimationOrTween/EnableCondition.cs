/*
 * Implicit values 0 to 2, so DoNothing is the default.
 */
namespace AnimationOrTween {
    public enum EnableCondition {
        DoNothing,
        EnableThenPlay,
        IgnoreDisabledState,
    }
}
