/*
 * Base tutorial overlay. ShowTutorWindow sets the time scale (paused by default), the localized
 * text, next-button visibility and the pointer angle. SetTarget places one arrow, or clones of its
 * Pointer child for several targets, and FingerSetActive places a tweened finger between two
 * points. Next closes everything, restores normal time, destroys cloned arrows and calls
 * SendTutorNext, which logs an analytics step and raises OnTutorNext. World targets are mapped
 * through the main camera's viewport into GUI camera space, while GUI targets use their position
 * directly.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Tutorial window.
/// </summary>
public class TutorialWindow : MonoBehaviour
{

    public Transform Info;

    public UILabel text_lbl;

    public Transform arrow;

    public Transform pointer;

    public GameObject nextBtn;

    public Transform[] positions;

    public delegate void TutorNext();
    /// <summary>
    /// Raised after every Next, once analytics have run; MarkersQuestController uses it to reveal
    /// queued markers.
    /// </summary>
    public event TutorNext OnTutorNext;
	
	/// <summary>
	/// Arrow clones made by the multi-target SetTarget. Next destroys and clears them, and
	/// SetTarget addresses clones by loop index, so the list must be empty when it starts.
	/// </summary>
	public List<Transform> arrows = new List<Transform>();
	
	public BoxCollider[] LockColiders;
	
	bool _isShow;
	
	
	#region Properties
	/// <summary>
	/// Setting it enables or disables every lock collider to match.
	/// </summary>
	bool isShow
	{
		set
		{
			_isShow = value;
			foreach(BoxCollider collider in LockColiders)
			{
				collider.enabled = _isShow;
			}
		}
		get
		{
			return _isShow;
		}
	}
	#endregion
	
    protected virtual void SendTutorNext()
    {
		TutorialAnalitic();
        if (OnTutorNext != null)
        {
            OnTutorNext();
        }
    }

    public void ShowTutorWindow(string text, bool isNextBtnActive = true, TutorialLabelPosition position = TutorialLabelPosition.TopCenter, bool withPointer = true,int timescale = 0)
    {
		
		GameWindow.runtime.tutorial.FingerSetActive(false);
		
        // The default timescale of 0 pauses the game while the text is shown; Next restores 1.
        Time.timeScale = timescale;

        gameObject.SetActive(true);
		
		// After activation activeSelf is true, so isShow becomes false and the lock colliders are
		// off while the window is up; Next does the reverse.
		isShow = !gameObject.activeSelf;
        
        text_lbl.gameObject.GetComponent<UILocalize>().key = text;
        text_lbl.gameObject.GetComponent<UILocalize>().Localize();
        
        nextBtn.SetActive(isNextBtnActive);
        
        SetPosition(position);
        
        gameObject.GetComponent<UIPanel>().Refresh();
        
        pointer.gameObject.SetActive(withPointer);
    }

    public void Next()
    {
        Time.timeScale = 1;
        
        gameObject.SetActive(false);

        arrow.gameObject.SetActive(false);
		
		isShow = !gameObject.activeSelf;
		for(int i=0;i<arrows.Count;i++)
		{
			DestroyImmediate(arrows[i].gameObject);
		}
		arrows.Clear();

        SendTutorNext();
    }
	
	 public void SetTarget(Transform[] targets, bool isGUIobject = false)
    {
        // Placing the first target activates the main arrow, which is then hidden, so only the
        // clones are visible.
        SetTarget(targets[0], isGUIobject);
        arrow.gameObject.SetActive(false);
		for(int i=0;i<targets.Length;i++)
		{
			arrows.Add(Instantiate(arrow.FindChild("Pointer")) as Transform);
			arrows[i].gameObject.SetActive(true);
			arrows[i].parent = arrow.parent;
			arrows[i].localScale = arrow.localScale;
        
			Vector3 arrowPosition =  Vector3.zero;
			// World targets are projected through the main camera to viewport coordinates, then
			// back out through the GUI camera, so the arrow lands over the object on screen. z is
			// flattened to the GUI plane.
			if (!isGUIobject)
			{
				arrowPosition  = Camera.main.WorldToViewportPoint(targets[i].position);
				arrowPosition = GameWindow.runtime.GUICamera.camera.ViewportToWorldPoint(arrowPosition);
				arrowPosition.z = 0;
			}
			else
			{
				arrowPosition = targets[i].position;
				// For GUI targets, the next button is fitted over the text label rather than over
				// the targets.
				NextToTarget(text_lbl.transform);
			}
        
			arrows[i].position = arrowPosition;
			arrowPosition = arrows[i].localPosition;
			// Clones sit 50 units left of and 50 units above the target, in local coordinates.
			arrowPosition.x -= 50;
			arrowPosition.y += 50;
			arrows[i].localPosition = arrowPosition;
		}
        
    }

    /// <summary>
    /// Hook for subclasses to move the next button over a GUI target; it does nothing here.
    /// </summary>
    protected virtual void NextToTarget(Transform target)
    {
       
    }
	
    public void SetTarget(Transform target, bool isGUIobject = false, Vector2 shift = new Vector2())
    {
        arrow.gameObject.SetActive(true);
        
        Vector3 arrowPosition =  Vector3.zero;
        if (!isGUIobject)
        {
            arrowPosition  = Camera.main.WorldToViewportPoint(target.position);
            arrowPosition = GameWindow.runtime.GUICamera.camera.ViewportToWorldPoint(arrowPosition);
            arrowPosition.z = 0;
        }
        else
        {
			arrowPosition = target.position;
			// GUI targets also get the next button fitted to them, and the shift is applied in
			// local coordinates, as in the world branch.
			NextToTarget(target);
			
			arrow.position = arrowPosition;
			arrowPosition = arrow.localPosition;
			arrowPosition.x += shift.x;
			arrowPosition.y += shift.y;
			arrow.localPosition = arrowPosition;
			return;
        }
        
        arrow.position = arrowPosition;
        arrowPosition = arrow.localPosition;
        arrowPosition.x += shift.x;
        arrowPosition.y += shift.y;
        arrow.localPosition = arrowPosition;
    }
    
    
    protected void SetPosition(TutorialLabelPosition position)
    {
        // Angles step by 45 degrees counterclockwise from TopCenter at 0, so CenterLeft is 90 and
        // BottomRigth is 225. Unlisted values leave the pointer as it was.
        switch (position)
        {
            case TutorialLabelPosition.TopLeft:
                {
                    pointer.localEulerAngles = new Vector3(0, 0, 45);
                    break;
                }
            case TutorialLabelPosition.CenterLeft:
                {
                    pointer.localEulerAngles = new Vector3(0, 0, 90);
                    break;
                }
            case TutorialLabelPosition.BottomLeft:
                {
                    pointer.localEulerAngles = new Vector3(0, 0, 135);
                    break;
                }
            case TutorialLabelPosition.BottomCenter:
                {
                    pointer.rotation = new Quaternion(0, 0, 1, 180);
                    pointer.localEulerAngles = new Vector3(0, 0, 180);
                    break;
                }
            case TutorialLabelPosition.BottomRigth:
                {
                    pointer.localEulerAngles = new Vector3(0, 0, 225);
                    break;
                }
            case TutorialLabelPosition.CenterRigth:
                {
                    pointer.localEulerAngles = new Vector3(0, 0, 270);
                    break;
                }
            case TutorialLabelPosition.TopRigth:
                {
                    pointer.localEulerAngles = new Vector3(0, 0, 315);
                    break;
                }
            case TutorialLabelPosition.TopCenter:
                {
                    pointer.localEulerAngles = new Vector3(0, 0, 0);
                    break;
                }
        }
    }

    public Transform finger;
	
	
	public void FingerSetActive(bool isActive)
	{
		finger.gameObject.SetActive(isActive);
	}
	
	
    public void FingerSetActive(Transform targetTo, bool isGUIobjectTo, Transform targetFrom, bool isGUIobjectFrom)
    {
        // Requires a TweenPosition component on the finger.
        TweenPosition t = finger.GetComponent<TweenPosition>();
        
        finger.gameObject.SetActive(true);

        Vector3 pos =  Vector3.zero;
        if (!isGUIobjectFrom)
        {
            pos  = Camera.main.WorldToViewportPoint(targetFrom.position);
            pos = GameWindow.runtime.GUICamera.camera.ViewportToWorldPoint(pos);
            pos.z = 0;
        }
        else
        {
             pos = targetFrom.position;
        }
        // Both points use the same conversion and the same (-50, +50) local offset as the arrow
        // clones.
        finger.position = pos;
        pos = finger.localPosition;
        pos.x -= 50;
        pos.y += 50;
        finger.localPosition = pos;


        Vector3 pos2 = Vector3.zero;
        if (!isGUIobjectTo)
        {
            pos2 = Camera.main.WorldToViewportPoint(targetTo.position);
            pos2 = GameWindow.runtime.GUICamera.camera.ViewportToWorldPoint(pos2);
            pos2.z = 0;
        }
        else
        {
            pos2 = targetTo.position;
        }
        
        finger.position = pos2;
        pos2 = finger.localPosition;
        pos2.x -= 50;
        pos2.y += 50;
        finger.localPosition = pos2;

        // The tween runs from the targetTo point to the targetFrom point, and the finger is left
        // at the targetTo point.
        t.from = pos2;
        t.to = pos;
    }


    // Update is called once per frame
    void Update()
    {
    }
	
	int counter =0;
	void TutorialAnalitic()
	{
		// No analytics are logged while the level select window exists.
		if(LevelSelectWindow.runtime!=null)
		{
			return;
		}
		// counter counts every step this window has logged and is never reset in this class, so
		// slide numbers keep rising across tutorials shown by the same instance.
		counter++;
		 // The slide number is counter plus a per-tutorial offset, so the third step of Level3
		 // logs tutor_slide_31. Other tutorial types log nothing but still advance counter.
		 switch (RuntimeGDK.runtime.tutorialType)
                {
					case TutorialTypes.Level1: 
                        {
							int c = counter;
							string slideName = string.Format("tutor_slide_{0}",c);
							GameApi.FlurryLogEvent(slideName);
                            break;
                        }
                    case TutorialTypes.Level2:
                        {
							
							int c = counter+23;
							string slideName = string.Format("tutor_slide_{0}",c); 
							GameApi.FlurryLogEvent(slideName);
                            break;
                        }
					case TutorialTypes.Level3:
                        {
							int c = counter+28;
							string slideName = string.Format("tutor_slide_{0}",c); 
							GameApi.FlurryLogEvent(slideName);
                            break;
                        }
                      case TutorialTypes.Level6:
                        {
							int c = counter+30;
							string slideName = string.Format("tutor_slide_{0}",c); 
							GameApi.FlurryLogEvent(slideName);
                            break;
                        }
                     case TutorialTypes.Level8:
                        {
							int c = counter+31;
							string slideName = string.Format("tutor_slide_{0}",c); 
							GameApi.FlurryLogEvent(slideName);
                            break;
                        }
                     case TutorialTypes.Level10:
                        {
							int c = counter+32;
							string slideName = string.Format("tutor_slide_{0}",c); 
							GameApi.FlurryLogEvent(slideName);
                            break;
                        }
                     case TutorialTypes.Level12:
                        {
							int c = counter+33;
							string slideName = string.Format("tutor_slide_{0}",c); 
							GameApi.FlurryLogEvent(slideName);
                            break;
                        }
                     case TutorialTypes.Level14:
                        {
							int c = counter+34;
							string slideName = string.Format("tutor_slide_{0}",c); 
							GameApi.FlurryLogEvent(slideName);
                            break;
                        }
                      case TutorialTypes.Shop:
                        {
							int c = counter+14;
							string slideName = string.Format("tutor_slide_{0}",c); 
							GameApi.FlurryLogEvent(slideName);
                            break;
                        }
                    default:
                        break;
                }   
	}
}
