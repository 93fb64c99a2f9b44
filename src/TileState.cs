/// <summary>
/// Tile state.
/// </summary>
public enum TileState {
    /// <summary>
    /// Tile is free.
    /// </summary>
    FREE,
    /// <summary>
    /// Tile is occupied.
    /// </summary>
    OCCUPIED = 2,
    /// <summary>
    /// Because OCCUPIED is 2, VOID is 3 and BURNING is 4, and 1 is left unnamed.
    /// </summary>
    VOID,
    BURNING
}
