/*
 * Holds the parts of one trap button: its BaseButton, background, price label, lock marker and
 * upgrade step sprites, plus a Transform that is set from outside and read back later.
 */
using UnityEngine;
using System.Collections.Generic;

public class BtnTrap : MonoBehaviour
{
	public	BaseButton						btn;
	public	UISprite						background;
	public	UILabel							price;
	public	GameObject						lockGO;
	public	bool							isDesenable;
	public	List<UISprite>					upgrades_steps;
	
	private Transform						trapForGameTransform;
	
	public bool SetButtonLock 
	{
		get
		{
			return lockGO.activeSelf;
		}
		set
		{
			// Locking hides the parent of the first upgrade sprite, so upgrades_steps must hold at
			// least one entry.
			upgrades_steps[0].transform.parent.gameObject.SetActive(!value);
			lockGO.SetActive(value);
		}
	}

	public void SetBackGround(string nameSprite)
	{
		btn.pressedSpriteName 	= nameSprite;
		btn.disabledSpriteName 	= nameSprite;
		btn.enabledSpriteName 	= nameSprite;
		btn.ApplySprite();
	}
	
	public void SetTrapForGameTransform(Transform trans)
	{
		trapForGameTransform = trans;
	}
	
	public Transform GetTrapForGameTransform()
	{
		if (trapForGameTransform != null)
		{
			return trapForGameTransform;
		}else
		{
			Debug.LogError("Transform for Trap not set");
		}
		return null;
	}
}
