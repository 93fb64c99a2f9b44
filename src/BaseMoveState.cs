/*
 * Base of the states that carry an object to another tile: holds the tile the move goes to.
 */
public abstract class BaseMoveState : BaseState
{
    public Tile destination;
}
