/*
 * Gives animation events fixed methods that show or hide the first three GameObjects entries and
 * play the first three AnimObjects entries. Each method checks the array length first, so an event
 * pointing past the assigned entries does nothing.
 */
using UnityEngine;

public class InterfaceAnimator : MonoBehaviour
{
    public GameObject[] GameObjects;
    public Animation[] AnimObjects;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (AnimObjects.Length == 0)
            return;
    }

    void SetActiveTrue0()
    {
        // Null slots are skipped as well, so the inspector array can have gaps.
        if (GameObjects.Length == 0 || GameObjects[0] == null)
            return;

        GameObjects[0].SetActive(true);
    }

    void SetActiveFalse0()
    {
        if (GameObjects.Length == 0 || GameObjects[0] == null)
            return;

        GameObjects[0].SetActive(false);
    }

    void SetActiveTrue1()
    {
        if (GameObjects.Length <= 1 || GameObjects[1] == null)
            return;

        GameObjects[1].SetActive(true);
    }

    void SetActiveFalse1()
    {
        if (GameObjects.Length <= 1 || GameObjects[1] == null)
            return;

        GameObjects[1].SetActive(false);
    }

    void SetActiveTrue2()
    {
        if (GameObjects.Length <= 2 || GameObjects[2] == null)
            return;

        GameObjects[2].SetActive(true);
    }

    void SetActiveFalse2()
    {
        if (GameObjects.Length <= 2 || GameObjects[2] == null)
            return;

        GameObjects[2].SetActive(false);
    }

    /// <summary>
    /// The Anim methods count from one: Anim1Play plays index 0 and Anim3Play plays index 2.
    /// </summary>
    void Anim1Play()
    {
        if (AnimObjects.Length == 0)
            return;

        AnimObjects[0].Play();
    }

    void Anim2Play()
    {
        if (AnimObjects.Length <= 1)
            return;

        AnimObjects[1].Play();
    }

    void Anim3Play()
    {
        if (AnimObjects.Length <= 2)
            return;

        AnimObjects[2].Play();
    }

    void AnimStop()
    {
    }
}
