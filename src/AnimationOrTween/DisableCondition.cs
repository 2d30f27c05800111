namespace AnimationOrTween
{
/// <summary>
/// What to do if the animation is played after it was already finished.
/// </summary>

public enum DisableCondition
{
	/// <summary>
	/// Matches the sign of Direction; 0 means never disable.
	/// </summary>
	DisableAfterReverse = -1,
	DoNotDisable = 0,
	DisableAfterForward = 1,
}
} // namespace AnimationOrTween
