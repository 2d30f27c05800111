using UnityEngine;

///a class that holds a vertex's Vector3 position coordinates, radius, and color
public class TubeVertex {
	
	/// <summary>
	/// Plain data holder for one tube vertex; the constructor sets all three fields.
	/// </summary>
	public Vector3 point = Vector3.zero;
	public float radius = 1.0f;
	public Color color = Color.white;
	
	public TubeVertex(Vector3 pt, float r, Color c) {
		point = pt;
		radius = r;
		color = c;
	}
}
