/*
 * Quest marker on the level map, tied to a range of levels. Based on level completion, Start hides
 * it, pops it in, slides it by a fixed offset, or hides it and queues it with
 * MarkersQuestController to appear after the next tutorial step. Clicking it picks one of two
 * tutorial heroes by level range and opens a tutorial text window with a confirm button.
 */
using UnityEngine;

public class MarkerQuestItem : MonoBehaviour {

	public enum Offset_type {rigth, left, up, down}
	public int levelStart;
	public int levelEnd;
	public LevelModeType levelType;
	
	
	public Offset_type offset;
	public GameObject sprite;
	public string tutorName;
	
	Vector3 rigth = new Vector3(85f,0,0);
	Vector3 left = new Vector3(-105,0,0);
	Vector3 up = new Vector3(0,85,0);	
	Vector3 down = new Vector3(0,-85,0);

	
	void Start () {
	
		// Hidden unless levelStart is completed in levelType; the indices levelStart+1 and
		// levelEnd-1 must also exist in levels.
		if (RuntimeGDK.runtime.levels[levelStart].getIsModeCompleted(levelType))
		{
			// While levelStart+1 is not completed in Normal mode, the marker is only touched when
			// a new level was just opened: it is then hidden and queued for a later reveal.
			// Otherwise it keeps its authored active state.
			if (RuntimeGDK.runtime.levels[levelStart].getIsModeCompleted(levelType) && !RuntimeGDK.runtime.levels[levelStart+1].getIsModeCompleted(LevelModeType.Normal))
			{
				if (RuntimeGDK.runtime.isNewLevelOpened)
				{
					gameObject.SetActive(false);
					MarkersQuestController.runtime.list.Add(this); 
				}
			}
			else if (!RuntimeGDK.runtime.levels[levelEnd].getIsModeCompleted(levelType) && !RuntimeGDK.runtime.levels[levelEnd-1].getIsModeCompleted(LevelModeType.Normal))
			{
				// Reached once levelStart+1 is done. The marker pops in while levelEnd-1 is still
				// open, slides aside once that level is done, and hides when levelEnd itself is
				// completed.
				Emergence();
			}
			else
			if (!RuntimeGDK.runtime.levels[levelEnd].getIsModeCompleted(levelType) && RuntimeGDK.runtime.levels[levelEnd-1].getIsModeCompleted(LevelModeType.Normal))
			{
				Moveright();
			}
			else
			if (RuntimeGDK.runtime.levels[levelEnd].getIsModeCompleted(levelType))
			{
				gameObject.SetActive(false);
			}
			
			
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
	
	public void EnableView()
	{
		Emergence();
	}

	private void Moveright()
	{
		Vector3 vector = rigth;
		// Any offset not listed, which here means rigth, keeps the default of (85,0,0).
		switch(offset)
		{
			case Offset_type.left:
				vector = left;
				break;
			case Offset_type.up:
				vector = up;
				break;
			case Offset_type.down:
				vector = down;
				break;
		}
		float duration = 0.2f;
		TweenPosition.Begin(sprite,duration,vector);
	}
	private void Emergence()
	{
		sprite.AddComponent<TweenScale>();
		// The authored scale is captured before zeroing, so the tween grows back to it over 0.2
		// seconds.
		var scale = sprite.transform.localScale;
		sprite.transform.localScale = Vector3.zero;
		TweenScale.Begin(sprite, 0.2f, scale);
		gameObject.SetActive(true);
	}
	public void bntMarkerClick()
	{
		int heroIndex = 0;
		// For example, levelStart 10 with levelEnd 12 selects hero 1, while levelStart 5 selects
		// hero 0.
		if ((this.levelStart>=9&&this.levelEnd<=13)||(this.levelStart>=13&&this.levelEnd<=18))
		{
			heroIndex = 1;
		}
		LevelSelectWindow.runtime.ClearTutorialStep();
		MarkersQuestController.runtime.tutorController.ChangeHero(heroIndex);
		MarkersQuestController.runtime.tutorController.ShowGUITutorWindow(tutorName,null,TutorialLabelPosition.TopLeft,new Vector2(),true);
	}
	
	

}
