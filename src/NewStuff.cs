/*
 * A popup for new content. Show plays the show animation, and Showing starts a two-second timer.
 * When the timer runs out, Update calls Hide unless Hide was already called.
 */
using UnityEngine;

public class NewStuff : MonoBehaviour
{
	public UISprite icon_sprite;
	public UILabel name_lbl;
	

	[HideInInspector]
	public string id;

	private float curShowTime;
	private float timeToHide= 2f;

	[HideInInspector]
	public bool isShowing;
	private bool wasHide;
	
	public void Show()
	{
		animation.Play("ShowNewStuff");
	}

	public void Showing()
	{
		wasHide = false;
		isShowing = true;
		curShowTime = 0;
	}

	public void Hide()
	{
		wasHide = true;

		isShowing = false;
		animation.Play("HideNewStuff");
	}

	protected virtual void Update()
	{
		if (isShowing) {
			curShowTime += Time.deltaTime;
			if (curShowTime >= timeToHide) {
				isShowing = false;
				if (!wasHide) {
					Hide();
				}

			}
		}
	}

}
