namespace AnimationOrTween
{
/// <summary>
/// Direction tells the animation which direction to go in.
/// </summary>

public enum Direction
{
	/// <summary>
	/// The sign gives the play direction; 0 toggles.
	/// </summary>
	Reverse = -1,
	Toggle = 0,
	Forward = 1,
}
} // namespace AnimationOrTween
