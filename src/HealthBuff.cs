/*
 * Adds a public Show that reruns SetBuff, which recreates the visual effect.
 */
using UnityEngine;

public class HealthBuff : BaseBuff
{
	public void Show()
	{
		SetBuff ();
	}
}
