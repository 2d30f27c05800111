/*
 * Options menu. On start it shows the bundle version if a label is assigned. Resume closes the
 * window, and the credits button closes it and opens the credits window.
 */
using UnityEngine;

public class OptionsWindow : MonoBehaviour
{
    public UILabel versions;

    void Start()
    {
      if(versions!=null) 
        {                               
          versions.text =  "v " + RuntimeGDK.bundleVersion;                  
        }
    }
    public void Resume()
    {
        GameMenuController.runtime.CloseWindow();
    }
    public void btnCreditsClick(GameObject btn)
    {
        GameMenuController.runtime.CloseWindow();
        // OpenWindow returns the credits window's transform, and its game object is activated
        // explicitly.
        Transform tr = GameMenuController.runtime.OpenWindow(GameMenuController.GameWindowIndex.WindowCredits);
        tr.gameObject.SetActive(true);
    }
    public void Restart()
    {
    }

    /// <summary>
    /// The support button opens tech support through SocialNetwork.
    /// </summary>
    void btnSupportClick()
    {
        Debug.Log("Click TechSupport");
        SocialNetwork.TechSupport();   
    }
}
