/*
 * Tutorial window variant for menu screens. It shows localized text, optionally anchored to a UI
 * target, fits the next button's collider over that target, and swaps between two hero portraits.
 * When the player advances through that button, the click is forwarded to the target itself;
 * advancing through NextGuiTutor sets a flag that skips forwarding.
 */
using UnityEngine;

public class TutorGUIWindow : TutorialWindow {

	private Transform targetObject;
	public GameObject confirmButton;
    bool next;
    public GameObject[] Heros;
	
	public void ShowGUITutorWindow(string textKey, Transform target, TutorialLabelPosition position = TutorialLabelPosition.TopLeft, Vector2 shift = new Vector2(), bool confirmBtnShow = false)
    {
        text_lbl.GetComponent<UILocalize>().key = textKey;
        text_lbl.GetComponent<UILocalize>().Localize();
        
        gameObject.SetActive(true);
        
        targetObject = target;
        if (target != null)
        {
            SetTarget(target, true, shift);
            SetPosition(position);
            // The pointer is hidden when a confirm button is shown instead.
            pointer.gameObject.SetActive(!confirmBtnShow);
        }
		else
			pointer.gameObject.SetActive(false);
		confirmButton.SetActive(confirmBtnShow);
	}
	
	protected override void SendTutorNext()
	{
        // The next flag tells the two ways of advancing apart; it is reset here so the following
        // step forwards clicks again.
        if (targetObject != null && !next)
        {
            targetObject.SendMessage("OnClick");
        }
        else
            next = false;
		base.SendTutorNext();
	}
	
	protected override void NextToTarget(Transform target)
	{
		nextBtn.transform.position = new Vector3(target.position.x,target.position.y,nextBtn.transform.position.z);
		BoxCollider nextBtnCollider = nextBtn.GetComponent<BoxCollider>();
		BoxCollider parentSize = target.GetComponent<BoxCollider>();
		if (parentSize == null) 
		{
			BoxCollider child = target.transform.GetComponentInChildren<BoxCollider>();
			if (child != null)
			{
				target = child.transform;
				parentSize = child;
			}
		}
		// A collider of 1 unit or less on either axis is ignored, and the target's local scale
		// sizes the button instead.
		if (parentSize != null && parentSize.size.x>1f && parentSize.size.y>1f)
		{
			nextBtnCollider.size = new Vector3(parentSize.size.x, parentSize.size.y,1);
			nextBtnCollider.center  = new Vector3(parentSize.center.x, parentSize.center.y,parentSize.center.z);
		}
		else
		{
			nextBtnCollider.size = new Vector3(0,0,1);
			
			nextBtnCollider.size = new Vector3(target.localScale.x, target.localScale.y,1);
			nextBtnCollider.center = Vector3.zero;
		}
	}

    void NextGuiTutor()
    {
        next = true;
        Next();
    }	
	
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	}

    public void ChangeHero(int index)
    {
        // Index 0 shows the first portrait; any other value shows the second.
        if(index==0)
        {
            Heros[0].SetActive(true);
            Heros[1].SetActive(false);
        }
        else
        {
            Heros[0].SetActive(false);
            Heros[1].SetActive(true);
        }
    }


}
