/// <summary>
/// A board object whose direction cannot be changed, with a Filter predicate that picks VoidObject
/// instances out of other board objects.
/// </summary>
public class VoidObject : BaseObject
{
	//public methods
	public override ObjectDirection Direction
	{
		get
		{
			return base.Direction;
		}
		set
		{
		}
	}

	//inherited methods
	public override string GetTypeName()
	{
		return "VoidObject";
	}

	public static bool Filter(BaseObject obj)
	{
		return obj is VoidObject;
	}
}
