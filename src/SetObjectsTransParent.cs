/*
 * Holds a shader list, a shader-to-tint map and two shader slots; no logic runs here.
 */
using UnityEngine;
using System.Collections.Generic;

public class SetObjectsTransparent : MonoBehaviour {

	public List<Shader> curShaders = new List<Shader>();
	public Dictionary<Shader, Color> tintColors = new Dictionary<Shader, Color>();

	public Shader shader1;
	public Shader shader2;

}
