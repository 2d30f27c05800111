/// <summary>
/// Kinds of touchable object, reported through ITouchableObject.touchObjectType.
/// </summary>
public enum TouchableObjectType
{
	Hero,
	Enemy,
	Trap
}
