/*
 * Achievement window whose Exit closes it through the menu controller, passing its own transform.
 */
using UnityEngine;

public class WindowAchievement : MonoBehaviour
{
    public void Exit()
    {
        MenuController.runtime.CloseWindow(transform);
    }
}
