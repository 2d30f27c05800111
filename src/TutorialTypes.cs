/// <summary>
/// Tutorial identifiers; member values follow declaration order, not the level numbers in the
/// names.
/// </summary>
public enum TutorialTypes	{
	Level1,
	Level2,
	Level3,
	Level6,
	Level10,
	Level8,
	Level12,
	Level14,
	Shop,
	None,
	OldTutor
}
