/*
 * Initialises global data on start; a level button loads the scene named after its first
 * underscore, so "btn_Forest" loads "Forest".
 */
using UnityEngine;
using System;

public class MainWindow : BaseWindow
{
	protected override void Start()
	{
		base.Start();
		GlobalDataKeeper.Init();
	}

	public void btnStartLevelClick(BaseButton btn)
		{
				AnimatedPreloader.LoadLevel(btn.name.Substring(btn.name.IndexOf("_") + 1, btn.name.Length - btn.name.IndexOf("_") - 1));
			}
}
