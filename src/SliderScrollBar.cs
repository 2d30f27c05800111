/*
 * Syncs a slider and a scroll bar every frame: the slider follows the scroll bar until this object
 * is clicked, then the scroll bar follows the slider until release.
 */
using UnityEngine;

[RequireComponent(typeof(UISlider))]
[RequireComponent(typeof(UIScrollBar))]
public class SliderScrollBar : MonoBehaviour {
	public UIScrollBar ScrollBar;
	public UISlider Slider;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		ChangeScrollValue ();
	}

	private bool _scroll = false;

	private void ChangeScrollValue()
	{
		if (!_scroll) 
		{
			Slider.sliderValue = ScrollBar.scrollValue;	
		}else
		{
			ScrollBar.scrollValue = Slider.sliderValue;
		}
	}

	void OnClick()
	{
		Debug.Log(" click !!!!!!!!!!!!!!!");
		_scroll = true;
	}

	void OnRelease()
	{
		Debug.Log(" OnRelease !!!!!!!!!!!!!!!");
		_scroll = false;
	}
}
