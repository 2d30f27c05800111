namespace AnimationOrTween
{
/// <summary>
/// What to do when the object gets enabled.
/// </summary>

public enum EnableCondition
{
	/// <summary>
	/// Action taken when the object is enabled.
	/// </summary>
	DoNothing = 0,
	EnableThenPlay = 1,
}
} // namespace AnimationOrTween
