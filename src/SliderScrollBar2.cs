/*
 * Keeps a slider and a scroll bar in step each frame. The slider follows the scroll bar by
 * default; while the object is pressed, from OnClick until OnRelease, the scroll bar follows the
 * slider instead.
 */
using UnityEngine;

[RequireComponent(typeof(UIScrollBar))]
[RequireComponent(typeof(UISlider))]
public class SliderScrollBar2 : MonoBehaviour
{
	public UIScrollBar ScrollBar;
	public UISlider Slider;
	private bool _scroll;

	public SliderScrollBar2()
	{
	}
	// Use this for initialization
	void Start()
	{

	}
	
	// Update is called once per frame
	void Update()
	{
		ChangeScrollValue();
	}

	void ChangeScrollValue()
	{
		if (!_scroll)
		{
			Slider.sliderValue = ScrollBar.scrollValue;
		}
		else
		{
			ScrollBar.scrollValue = Slider.sliderValue;
		}
	}

	void OnClick()
	{
		_scroll = true;
	}

	void OnRelease()
	{
		_scroll = false;
	}
}
