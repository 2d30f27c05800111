using UnityEngine;

public class SpriteColorController : MonoBehaviour {

    public UISprite[] Sprites;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Only alpha changes. Each sprite keeps its own RGB.
    /// </summary>
    public void SetAlpha(float alpha)
    {
        foreach (UISprite s in Sprites)
        {
            s.color = new Color(s.color.r, s.color.g, s.color.b, alpha);
        }
    }
}
