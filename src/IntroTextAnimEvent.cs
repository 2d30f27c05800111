/*
 * Animation-event handlers for the intro. Each Text step sets the story label to a localization
 * key, and Text2 to Text5 replay the parent's labelShow clip first. End loads level "1" through
 * the preloader.
 */
using UnityEngine;

public class IntroTextAnimEvent : MonoBehaviour {

    public UILocalize storyLabel;

    bool isHide;

    void TextHide() 
    {
        LoadText("intro_text_0");
    }

    void End() 
    {
        AnimatedPreloader.LoadLevelWithCartboost("1");
    }

    void TextуEmpty()
    {
        // Hides the label's parent by animation without changing its text.
        storyLabel.transform.parent.animation.Play("labelHide");
        isHide = true;
    }

    void Text1() 
    {
        LoadText("intro_text_1");
    }

    void Text2() 
    {
        storyLabel.transform.parent.animation.Play("labelShow");
        LoadText("intro_text_2");
    }

    void Text3()
    {
        storyLabel.transform.parent.animation.Play("labelShow");
        LoadText("intro_text_3");
    }

    void Text4()
    {
        storyLabel.transform.parent.animation.Play("labelShow");
        LoadText("intro_text_4");
    }

    void Text5()
    {
        storyLabel.transform.parent.animation.Play("labelShow");
        LoadText("intro_text_5");
    }

    void LoadText(string key)
    {
        // Setting the key and then calling Localize refreshes the shown text.
        storyLabel.key = key;
        storyLabel.Localize();
    }
}
