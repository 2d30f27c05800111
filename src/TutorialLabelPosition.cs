/*
 * Eight anchor positions where a tutorial label can be placed.
 */
using UnityEngine;

public enum TutorialLabelPosition
{
	TopRigth,
	BottomRigth,
	CenterRigth,
	TopLeft,
	BottomLeft,
	CenterLeft,
	TopCenter,
	BottomCenter
}
