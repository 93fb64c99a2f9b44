/*
 * Destruction of a crystal under the player: plays the tile's crystal particle, takes the crystal
 * off its tile, frees the tile, destroys the crystal and leaves the state so Finished runs.
 */
public class CrystalDestroyState : BaseState
{
    public override void OnStateStarting(FiniteStateAutomaton fsa)
    {
        base.OnStateStarting(fsa);

        Tile tile = ((Crystal)fsa.Owner).GetTile();
        if (tile != null)
        {
            tile.DestroyCrystalParticlePlay();
        }
    }

    public override StateResult OnStateWorking(FiniteStateAutomaton fsa)
    {
        Crystal crystal = (Crystal)fsa.Owner;
        Tile tile = crystal.GetTile();

        crystal.SetTile(null);
        if (tile != null && !tile.IsVoid)
        {
            tile.State = TileState.FREE;
        }
        crystal.RemoveSelf();

        return StateResult.Terminate;
    }
}
