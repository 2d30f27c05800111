/*
 * Two-button popup reachable through the static runtime. The caption, text labels and both click
 * callbacks are public. A click runs the assigned callback and then closes the window. With no
 * callback assigned, a click does nothing and the popup stays open. The two styling methods swap
 * all sprite names on both image buttons, then send UpdateImage so the change shows.
 */
using UnityEngine;

public class WindowPopup : MonoBehaviour
{
	public static WindowPopup runtime = null;

	public UILabel lbl_caption;
	public UILabel lbl_text;

	public UIImageButton go_leftButton;
    public UIImageButton go_rightButton;
    public UILabel lbl_leftButton;
    public UILabel lbl_rightButton;

    public Delegate_Void event_leftButtonClicked;
    public Delegate_Void event_rightButtonClicked;

    private void Awake()
    {
        Debug.Log("WindowPopup::Awake");
        runtime = this;
    }

    public void MakeButtonGreenViolet()
    {
      // Setting name on the component renames its game object. Each state sprite is set, and the
      // pressed state uses the _click variant.
      go_leftButton.GetComponent<UISprite>().name = "button_buy_FreeStars";
        go_leftButton.normalSprite = "button_buy_FreeStars";
    go_leftButton.hoverSprite = "button_buy_FreeStars";
        go_leftButton.pressedSprite = "button_buy_FreeStars_click";
        go_leftButton.disabledSprite = "button_buy_FreeStars";
        // SendMessage calls UpdateImage on the button's components so the new sprites take effect
        // right away.
        go_leftButton.SendMessage("UpdateImage");

        go_rightButton.GetComponent<UISprite>().name = "button_sell_violet";
        go_rightButton.normalSprite = "button_sell_violet";
        go_rightButton.hoverSprite = "button_sell_violet";
        go_rightButton.pressedSprite= "button_sell_violet_click";
        go_rightButton.disabledSprite= "button_sell_violet";
        go_rightButton.SendMessage("UpdateImage");
    }

    public void MakeButtonViolet()
    {
        go_leftButton.GetComponent<UISprite>().name = "button_sell_violet";
        go_leftButton.normalSprite = "button_sell_violet";
        go_leftButton.hoverSprite = "button_sell_violet";
        go_leftButton.pressedSprite = "button_sell_violet_click";
        go_leftButton.disabledSprite = "button_sell_violet";
        go_leftButton.SendMessage("UpdateImage");

       go_rightButton.GetComponent<UISprite>().name = "button_sell_violet";
      go_rightButton.normalSprite="button_sell_violet";
        go_rightButton.hoverSprite="button_sell_violet";
        go_rightButton.pressedSprite="button_sell_violet_click";
     go_rightButton.disabledSprite="button_sell_violet";
       go_rightButton.SendMessage("UpdateImage");
        

    }

    void leftButtonClicked()
    {
       
      
        if (event_leftButtonClicked != null)
        {
            event_leftButtonClicked();
            GameMenuController.runtime.CloseWindow();
        }
    }

    void rightButtonClicked()
    {
        if(event_rightButtonClicked!=null)
        {
            event_rightButtonClicked();
            GameMenuController.runtime.CloseWindow();
        }
    }

    void OnDestroy()
    {
        // runtime is cleared only if it still points here. Destroying an older popup after a newer
        // one's Awake leaves the newer one registered.
        if (runtime == this)
        {
            runtime = null;
        }
    }
}
