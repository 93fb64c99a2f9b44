/// <summary>
/// Node state determine what level are locked/open/passed.
/// </summary>
public enum NodeState {
    /// <summary>
    /// Level is locked.
    /// </summary>
	LOCKED = -1,
    /// <summary>
    /// Level is open.
    /// </summary>
	OPEN,
    /// <summary>
    /// Level is passed
    /// </summary>
	PASSED
}
