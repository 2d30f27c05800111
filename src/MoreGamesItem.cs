/*
 * ToApp checks the internet connection and picks AppIds[0] for the free build or AppIds[1]
 * otherwise. ToStore then opens the Google Play details page for that id.
 */
using UnityEngine;

public class MoreGamesItem : MonoBehaviour{

    public string[] AppIds;

    public UILabel Text;

    public UILabel TextButton;

    public int LocalizationIndex=1;

    void ToApp()
    {
        if (!GameApi.CheckForInternetConnectionWithNatification())
        {
            return;
        }
        ToStore(GameApi.IsFreeGame ? AppIds[0] : AppIds[1]);
    }

    void ToStore(string AppId)
    {
        string AppsMarketURL = @"https://play.google.com/store/apps/details?id=" + AppId;

      
        Application.OpenURL(AppsMarketURL);
    }

    void Start()
    {

    }
    void Update()
    {

    }
}
