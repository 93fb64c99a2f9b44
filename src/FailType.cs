/// <summary>
/// Failed levels reasons.
/// </summary>
public enum FailType {
    /// <summary>
    /// Ran out of time ( time level ).
    /// </summary>
    OutOfTime,
    /// <summary>
    /// Ran out of moves ( moves level )
    /// </summary>
    OutOfMoves,
    /// <summary>
    /// Blocked level (no more possible moves )
    /// </summary>
    Blocked,
}
