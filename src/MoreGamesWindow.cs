/*
 * Scrolling "more games" screen with page-indicator checkboxes and localized promo texts. When the
 * centering spring finishes, onFinish maps the scroll bar value to a page and checks only that
 * page's box. Escape or Home loads the LevelSelect scene. The static text helpers return Russian
 * when the localization language is exactly "Russian", and English for any other language.
 */
using UnityEngine;
using System.Text;
using System.Linq;

public class MoreGamesWindow : MonoBehaviour
{

    public UICenterOnChild centre;
    public UIScrollBar ScrollBar;
    public UICheckbox[] Checkboxes;

    string currentOSLahguage;

    

    void Start()
    {
        SoundConstructor.runtime.SoundPlay("Menu_Music", true);
       // The handler is attached in Start, so page syncing begins only after the first frame
       // setup.
       centre.onFinished += new SpringPanel.OnFinished(onFinish);
    }

    void onFinish()
    {
        int number=0;
        
        // Scroll values below 0.1 give page 0, values below 0.6 give page 1, and anything else
        // gives page 2; for example, 0.45 selects page 1.
        if(ScrollBar.scrollValue<0.1) number=0;
        else if(ScrollBar.scrollValue<0.6) number=1;
        else number=2;

        // Checkboxes past index 2 can never match and always end up unchecked.
        for(int i=0;i<Checkboxes.Length;i++)
        {
            if(i==number) Checkboxes[i].isChecked=true;
            else  Checkboxes[i].isChecked=false;
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Home))
        {
            Debug.Log(" !!! QUIT11 !!!");
            AnimatedPreloader.LoadLevel("LevelSelect");
        }
    }

    void Exit()
    {
        RuntimeGDK.LoadMap();
    }

     public static  string GetLocalTextButon()
    {
        string language="en";
        string lo = Localization.instance.currentLanguage;
        if(lo=="Russian") language="ru";
         switch(language)
        {
          case "ru":
            return GetInfo("Посмотреть в AppStore");  
          
          default:
            return "Check AppStore";  

        }    
    } 

     static string GetInfo(string stroka)
    {
        // The text is encoded to UTF-16 bytes and decoded back with the same encoding, which gives
        // the same characters.
        UnicodeEncoding uni = new UnicodeEncoding();

        byte[] utfBytes = uni.GetBytes(stroka);

        string utfString = uni.GetString(utfBytes);
        return utfString;

    }  
    
    /// <summary>
    /// Index 1, 2 and 3 each select their own slogan. Any other index, including 0 or a negative
    /// number, falls through to the last slogan.
    /// </summary>
    public static string GetLocalText(int index)
    {
        string language="en";
        string lo = Localization.instance.currentLanguage;
        if(lo=="Russian") language="ru";
         
         if(index==1)
         {
          switch(language)
          {
          case "ru":
            return GetInfo("Солдаты игрушечные - война настоящая!");  
          
          default:
            return "Toy soldiers but real war!";  

          }    
         }

         if(index==2)
         {
          switch(language)
          {
          case "ru":
            return GetInfo("Исход войны в ваших руках!");  
          
          default:
            return "The outcome of the war is in your hands!";  

          }    
         }
         if(index==3)
         {
          switch(language)
          {
          case "ru":
            return GetInfo("Сразись с драконами лицом к лицу!");  
          
          default:
            return "Face the fire - dragons are coming!";  

          }    
         }
         else
         {
          switch(language)
          {
          case "ru":
            return GetInfo("Защити Галактику от нашествия роботов!");  
          
          default:
            return "Defend the Universe from alien forces!";  
          }    
         }         
      
    }
}
