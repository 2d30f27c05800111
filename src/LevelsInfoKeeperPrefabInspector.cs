/*
 * Exposes one StaticLevelInfo as a public serialized field on a Unity component.
 */
using UnityEngine;

public class LevelsInfoKeeperPrefabInspector : MonoBehaviour
{
    public StaticLevelInfo level;
}
