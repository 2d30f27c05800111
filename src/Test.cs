/*
 * On start, logs in one message the distinct atlas names used by UISprite components under this
 * object, one per line after a header.
 */
using UnityEngine;
using System.Collections.Generic;

public class Test : MonoBehaviour {
	// Use this for initialization
	void Start () {
		LastUpdate();
	}
	
	// Update is called once per frame
	void Update () {
	}
    private void LastUpdate()
    {
        // Without the includeInactive argument, sprites on inactive children are skipped.
        UISprite[] spr = gameObject.GetComponentsInChildren<UISprite>();
        List<string> atlases = new List<string>();
        for (int i = 0; i < spr.Length; i++)
        {
            if (!atlases.Contains(spr[i].atlas.name))
            {
                atlases.Add(spr[i].atlas.name);
            }                
        }

        string atlas = "atlas\n";
        for (int i = 0; i < atlases.Count; i++)
        {
            atlas+=atlases[i]+"\n";
        }
        Debug.Log("<><><><><><  "+atlas);
    }
}
