/*
 * Play direction as a sign: -1 reverse, 1 forward, 0 toggle.
 */
namespace AnimationOrTween {
    public enum Direction {
        Reverse = -1,
        Toggle = 0,
        Forward = 1,
    }
}
