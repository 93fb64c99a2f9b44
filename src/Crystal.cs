/*
 * A crystal on the board. Unless a level is loading, its creation particle plays when it starts:
 * after 0.3 s on boards narrower than the maximum width, otherwise at once. A player action
 * destroys it only when the player stands on its tile. Destruction plays the shared destroy effect
 * and enters a destroy state that carries an optional finish callback. Static filters let tile and
 * object queries test for crystals or their absence.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class Crystal : BaseObject {
	
	protected	CrystalDestroyState destroyState = new CrystalDestroyState();
	
	public	ParticleSystem	createCrystalParticle;
	
	public	static	bool	Filter(BaseObject obj) {
		return obj is Crystal;
	}
	
	void Start()
	{
		if (!GameController.Instance.IsLoadingLevel) 
		{
            if (Board.Instance.width < Board.max_width)   
            { 
                StartCoroutine(ParticlePlayDelay(0.3f));
            }
            else
            {
                createCrystalParticle.Play();
            }
		}
	}
	
	IEnumerator ParticlePlayDelay(float delay = 0.2f)
	{
		yield return new WaitForSeconds(delay);
		createCrystalParticle.Play();
	}
	
	public override void OnPlayerAction()
	{
		if(Player.Instance.GetTile() == this.GetTile())
		{
			base.OnPlayerAction();
			// No finish callback is supplied on this path.
			Destroy(null);
		}	
	}
	
	public	void	Destroy(Callback destroyFinishedCallback) {
		ObjectManager.Instance.PlayDestroyEffect(GetTypeName());
		
		destroyState.Finished = destroyFinishedCallback;
		fsa.SetState(destroyState);
	}
	
	public override void BurnMoveTo (Tile tile)
	{
		// The position is saved before SetTile and restored after it. The crystal keeps its
		// on-screen spot while its tile changes, and only then does base.BurnMoveTo run.
		Vector3 backup = this.transform.position;
		SetTile(tile);
		transform.position = backup;
		base.BurnMoveTo (tile);
	}
	
	public	static	bool	Filter(Tile tile) {
		// The tile overload is true when the tile holds any crystal.
		return tile.HasObject(Filter);
	}
	
	public	static	bool	OppositeFilter(BaseObject obj) {
		return !Filter(obj);
	}
	
	public	static	bool	OppositeFilter(Tile tile) {
		return !Filter(tile);
	}	
	
	public override bool ShowTutorialAtFirstTime(StartGoalsPopup startPopup)
	{
		return false;
	}
	
	public override	string	GetTypeName() {
		return "Crystal";
	}
	
}
