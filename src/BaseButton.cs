using UnityEngine;

/// <summary>
/// A button that raises its events from NGUI press, release and click while it is enabled, and
/// shows the sprite for its state.
/// </summary>
public class BaseButton : MonoBehaviour
{
	public delegate void ButtonEvent(BaseButton button);

	public event ButtonEvent event_buttonClick;
	public event ButtonEvent event_buttonPress;
	public event ButtonEvent event_buttonUnpress;

	/// <summary>
	/// The sprite that shows the state; the first UISprite below the button when not set.
	/// </summary>
	public UISprite sprite;
	public string enabledSpriteName;
	public string pressedSpriteName;
	public string disabledSpriteName;

	void OnEnable()
	{
		ApplySprite();
	}

	void OnDisable()
	{
		ApplySprite();
	}

	void OnPress(bool isPressed)
	{
		if (!enabled)
			return;

		if (isPressed)
		{
			SetSprite(pressedSpriteName);
			if (event_buttonPress != null)
				event_buttonPress(this);
		}
		else
		{
			ApplySprite();
			if (event_buttonUnpress != null)
				event_buttonUnpress(this);
		}
	}

	void OnClick()
	{
		if (enabled && event_buttonClick != null)
			event_buttonClick(this);
	}

	public void ApplySprite()
	{
		SetSprite(enabled ? enabledSpriteName : disabledSpriteName);
	}

	void SetSprite(string spriteName)
	{
		if (sprite == null)
			sprite = GetComponentInChildren<UISprite>();
		if (sprite != null && !string.IsNullOrEmpty(spriteName))
			sprite.spriteName = spriteName;
	}
}
