/*
 * Routes button events to handler methods found by reflection on the window's own class. Init
 * subscribes onButtonClick, onButtonUnpress and onButtonPress to every BaseButton below the
 * window, inactive ones included. Each handler builds a method name from the button's name plus a
 * suffix, then searches the runtime type and its base classes down to BaseWindow. Press and
 * unpress also set the shared static isButtonClicked flag.
 */
using System;
using System.Reflection;
using UnityEngine;


public class BaseWindow: MonoBehaviour {
	
	/// <summary>
	/// Static, so it is shared by every window. It is true between a press and its unpress on any
	/// button.
	/// </summary>
	public static	bool	isButtonClicked = false;
	
	protected virtual void Start()
	{
		Init();
	}
	
	protected void Init()
	{
		foreach(BaseButton button in 	GetComponentsInChildren<BaseButton>(true))
		{
			// Unsubscribing first means a repeated Init does not attach the same handler twice, so
			// one click still runs its handler once.
			button.event_buttonClick	-= onButtonClick;
			button.event_buttonUnpress	-= onButtonUnpress;
			button.event_buttonPress	-= onButtonPress;
			
			button.event_buttonClick	+= onButtonClick;
			button.event_buttonUnpress	+= onButtonUnpress;
			button.event_buttonPress	+= onButtonPress;
		}		
	}
	
	public void	onButtonClick(BaseButton btn)
	{
		Type type = GetType();
		MethodInfo method = null;
		// The walk ends at MonoBehaviour, so BaseWindow itself is still searched. For a button
		// named Play, it looks for PlayClick on the runtime type, then on each base class in turn.
		while (method == null && type != typeof(BaseWindow).BaseType)
		{
			// Only the text before the first underscore counts, so buttons named Buy_1 and Buy_2
			// share the BuyClick handler.
			if (btn.name.Contains("_"))
			{
				method = type.GetMethod(btn.name.Substring(0, btn.name.IndexOf("_")) + "Click", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			}
			else
			{
				method = type.GetMethod(btn.name + "Click", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			}
			type = type.BaseType;
		}
		
		// A button with no matching method is ignored without any error.
		if (method != null)
		{
			method.Invoke(this, new object[]{btn});
		}
	}
	
	public void onButtonUnpress(BaseButton btn)
	{
		isButtonClicked = false;
		
		Type type = GetType();
		MethodInfo method = null;
		while (method == null && type != typeof(BaseWindow).BaseType)
		{
			if (btn.name.Contains("_"))
			{
				method = type.GetMethod(btn.name.Substring(0, btn.name.IndexOf("_")) + "Unpress", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			}
			else
			{
				method = type.GetMethod(btn.name + "Unpress", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			}
			type = type.BaseType;
		}
		
		if (method != null)
		{
			method.Invoke(this, new object[]{btn});
		}
	}
	
	public void onButtonPress(BaseButton btn)
	{
		isButtonClicked = true;
		
		Type type = GetType();
		MethodInfo method = null;
		while (method == null && type != typeof(BaseWindow).BaseType)
		{
			if (btn.name.Contains("_"))
			{
				method = type.GetMethod(btn.name.Substring(0, btn.name.IndexOf("_")) + "Press", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			}
			else
			{
				method = type.GetMethod(btn.name + "Press", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			}
			type = type.BaseType;
		}
		
		if (method != null)
		{
			method.Invoke(this, new object[]{btn});
		}
	}
}
