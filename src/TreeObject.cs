/// <summary>
/// A board object type that adds no behaviour beyond BaseObject.
/// </summary>
public class TreeObject : BaseObject
{
}
