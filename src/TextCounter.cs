/*
 * Counts a UILabel's text up from zero to count, adding a fixed step each frame; Restart begins
 * again from zero.
 */
using UnityEngine;

public class TextCounter : MonoBehaviour {

    public int count;
    private UILabel lable;
    public float timeDelay = 0.05f;
    float startCount= 0;
    float deltaCount = 0;
	// Use this for initialization
	void Start () {
        lable = transform.GetComponent<UILabel>();
       
        Restart();
	}

    public void Restart()
    {
        // Integer division sets the step; for example, count 100 gives 3 and reaches 100 in 34
        // frames, while positive counts under 30 step by 1.
        deltaCount = count / 30;
        if (deltaCount == 0 && count != 0)
            deltaCount = 1;
        startCount = 0;
    }

	// Update is called once per frame
	void Update () {
        if(count!=0 && startCount != count)
        {
            startCount =startCount+deltaCount;
            if (startCount > count)
                startCount = count;

            lable.text = ((int)startCount).ToString();
        }
	}
}
