/*
 * Fades every UIPanel under this object in or out together, and can slide the object down and
 * back. init builds the tweens once, running either from Awake or from whichever public call comes
 * first, and then show, hide and toggle restart them. Each finished tween sends a tweenFinished
 * message to this object, and state decides what that does: only after hide is the object
 * deactivated. toggle runs two half-length moves, and the first move's finish callback starts the
 * second.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Inventory_Animation : MonoBehaviour
{
	public const float AnimDuration = 0.2f;
	
	public UIPanel thisPanel;
	
	public List<TweenAlpha> targets_alpha;
	public TweenPosition target_pos;
	
	private enum State
	{
		Hiding,
		Showing,
		Toggling_First,
		Toggling_Second
	}
	private State state = State.Hiding;
	
	
	private void Awake()
	{
		init();
	}
	
	private bool inited = false;
	private void init()
	{
		if (inited) return;
		//find all sub-panels that needs to animate
		var subpanels = GetComponentsInChildren<UIPanel>(true).ToList();
		
		//initiate alpha tween for every sub-panel
		targets_alpha = new List<TweenAlpha>();
		// Includes inactive children and this object's own UIPanel, if it has one.
		foreach (var panel in subpanels)
		{
			var target = panel.gameObject.GetComponent<TweenAlpha>();
			if (target == null) target = panel.gameObject.AddComponent<TweenAlpha>();
			target.duration = AnimDuration;
			target.eventReceiver = gameObject;
			target.callWhenFinished = "tweenFinished";
			targets_alpha.Add(target);
			// Disabled so nothing plays until show or hide toggles it.
			target.enabled = false;
		}
		
		//initiate position tween
		target_pos = gameObject.GetComponent<TweenPosition>();
		if (target_pos == null) target_pos = gameObject.AddComponent<TweenPosition>();
		target_pos.from = transform.localPosition;
		target_pos.to = transform.localPosition + new Vector3(0f, -200f, 0f);
		// Half length, so both halves of toggle add up to AnimDuration: 0.1 + 0.1 = 0.2 s.
		target_pos.duration = AnimDuration / 2f;
		target_pos.eventReceiver = gameObject;
		target_pos.enabled = false;
		
		inited = true;
	}
	private void tweenFinished()
	{
		switch (state)
		{
		case State.Hiding:
			// Runs once for each alpha tween that finishes.
			gameObject.SetActive(false);
			break;
		case State.Showing:
		case State.Toggling_First:
		case State.Toggling_Second:
			break;
		default:
			break;
		}
	}
	
	public void show()
	{
		init();
		
		foreach (var target in targets_alpha)
		{
			target.from = 0f;
			target.to = 1f;
			target.Reset();
			target.Toggle();
		}
		
		gameObject.SetActive(true);
		state = State.Showing;
	}
	public void hide()
	{
		init();
		
		foreach (var target in targets_alpha)
		{
			target.from = 1f;
			target.to = 0f;
			target.Reset();
			target.Toggle();
		}
		
		// The object stays active until the fade ends and tweenFinished runs.
		state = State.Hiding;
	}
	public void toggle()
	{
		init();
		
		toggle_first();
	}
	
	private void toggle_first()
	{
		state = State.Toggling_First;
		target_pos.method = UITweener.Method.EaseIn;
		target_pos.Toggle();
		target_pos.Reset();
		target_pos.callWhenFinished = "toggle_second";
	}
	private void toggle_second()
	{
		state = State.Toggling_Second;
		target_pos.method = UITweener.Method.EaseOut;
		target_pos.Toggle();
		target_pos.callWhenFinished = "tweenFinished";
	}
}
