/// <summary>
/// Four target categories: heroes, a target, walls and enemies.
/// </summary>
public enum TargetPriority
{
	Heroes,
	Target,
	Walls,
	Enemies
}
