using UnityEngine;

/// <summary>
/// Empty component with no behaviour here.
/// </summary>
public class AchievementItem : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
