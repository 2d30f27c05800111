/*
 * Credits window with a draggable scrolling grid. Each time it is enabled, its position tween
 * restarts and the grid moves to the world origin. Finishing a drag disables the tween. Start
 * shows the bundle version if a label is set.
 */
using UnityEngine;

public class WindowCredits : MonoBehaviour
{
    public UILabel versions;
    private TweenPosition  anim;

    public void Exit()
    {
        GameMenuController.runtime.CloseWindow();
    }

    void Start()
    {
        // The handler reads anim, which OnEnable assigns; Unity runs OnEnable before Start.
        gameObject.GetComponentInChildren<UIDraggablePanel>().onDragFinished += () =>
        {
            if (anim.enabled) anim.enabled = false;
        };

        if(versions!=null) 
        {                               
          versions.text =  "v " + RuntimeGDK.bundleVersion;                  
        }
    }

    void OnEnable()
    {
       anim= gameObject.GetComponentInChildren<TweenPosition>() ;
       anim.enabled = true;
       gameObject.GetComponentInChildren<UIGrid>().transform.position = Vector3.zero;
    }

    void Update()
    {
    }

    void ScrollFinish()
    {

    }
}
