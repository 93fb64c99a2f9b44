/*
 * Object with a fixed direction and an empty Burn override, so burning never changes it or calls
 * burnFinished. Static filters test for it.
 */
using UnityEngine;

public class ForceField : BaseObject {
	
	public override BaseObject.ObjectDirection Direction {
		get { return base.Direction; }
		set { }
	}
	
	public override void Burn (float delay, Callback burnFinished)
	{
	}
	
	public	override	string	GetTypeName() {
		return "ForceField";
	}
	
	public 	static	bool	Filter(BaseObject obj) {
		return obj is ForceField;
	}
	
	public	static	bool	OppositeFilter(BaseObject obj) {
		return !Filter(obj);
	}
}
