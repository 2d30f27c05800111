// Replacement of TubeRenderer (a Unify wiki script): keeps the line a finger draws; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class TubeRenderer : MonoBehaviour
{
    public List<Vector3> points = new List<Vector3>();
    public float radius = 1;
    public Color color = Color.white;

    public void SetPoints(List<Vector3> pts, float r, Color c)
    {
        points = new List<Vector3>(pts);
        radius = r;
        color = c;
    }
}
