namespace AnimationOrTween
{
/// <summary>
/// All the different types of triggers possible.
/// </summary>

public enum Trigger
{
	/// <summary>
	/// Input events that can start a tween or animation.
	/// </summary>
	OnClick,
	OnHover,
	OnPress,
	OnHoverTrue,
	OnHoverFalse,
	OnPressTrue,
	OnPressFalse,
	OnActivate,
	OnActivateTrue,
	OnActivateFalse,
	OnDoubleClick,
	OnSelect,
	OnSelectTrue,
	OnSelectFalse,
}
} // namespace AnimationOrTween
