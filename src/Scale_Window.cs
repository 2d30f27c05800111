/*
 * Resizes listed UI elements whenever the screen aspect changes, both in play mode and, if
 * isWorkingInEditMode is set, in the editor. Each element starts from defaultSize and is adjusted
 * by the ratio of the current aspect to 4:3. Panel elements get the result in their UIPanel
 * clipRange instead of localScale. editorStuff runs first in each Update and finds the panels that
 * the scaling pass relies on.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class Scale_Window : MonoBehaviour
{
	/// <summary>
	/// name and panel are filled in by editorStuff, not in the inspector.
	/// </summary>
	[System.Serializable]
	public class ScaleWithDefaultScaleElem {
		[HideInInspector]
		public string name;
		public Transform transform;
		public Vector3 defaultSize;
		public bool scaleAccordingToFixedSizeCoeff;
		public bool workWithClipRange;
		[HideInInspector]
		public UIPanel panel;
		
		public ScaleWithDefaultScaleElem() {
			defaultSize = Vector3.one;
		}
	}
	
	//scaling elements with the same default scale sizes
	public List<ScaleWithDefaultScaleElem> elementsToScale;
	
	public bool isWorkingInEditMode = false;
	
	float targetAspect;
	/// <summary>
	/// Zero forces the next Update to rescale.
	/// </summary>
	float cachedCurAspect = 0.0f;
	
	// Use this for initialization
	void Start ()
	{
		this.targetAspect = 1024f / 768f;
		this.cachedCurAspect = 0.0f;
		
		this.Update();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(this.elementsToScale == null )
			return;
		
		this.editorStuff();

		if(Application.isPlaying == false)
		{
			if(this.isWorkingInEditMode == false)
				return;
			
			// In the editor the cache is reset every frame, so scaling is reapplied on each
			// edit-mode update.
			this.targetAspect = 1024f / 768f;
			this.cachedCurAspect = 0.0f;
		}
		
		float aspect  = (float)Screen.width / (float)Screen.height;
		
		if(this.cachedCurAspect == aspect)
			return;
		
		this.cachedCurAspect = aspect;
		
		//(aspect/this.targetAspect) - it is the width compress coefficient in case of
		//the aspect is lesser than initial target aspect
		float scaleDownFactorForX = aspect/this.targetAspect;
		
		// An aspect narrower than 4:3 shrinks the element: 1280×1024 gives 1.25 / 1.333 = 0.9375.
		if( scaleDownFactorForX < 1.0f )
		{
			foreach(var ws in this.elementsToScale)
			{
				if((ws.transform == null) || 
					(ws.workWithClipRange && (ws.panel == null)))
					continue;

				Vector3 tmp = ws.defaultSize;

				if(ws.scaleAccordingToFixedSizeCoeff)
				{
					tmp.x *= scaleDownFactorForX;
					tmp.y *= scaleDownFactorForX;
				}

				if(ws.workWithClipRange)
				{
					// Non-fixed panels keep their width but move the bottom toward 768: with
					// factor 0.9375 and y of 600, y becomes 600 + 168 × 0.0625 = 610.5.
					if(ws.scaleAccordingToFixedSizeCoeff == false)
					{
						//bottom
						tmp.y += (768f - tmp.y) * (1.0f - scaleDownFactorForX);
						//z offset
						tmp.z *= scaleDownFactorForX;
					}

					Vector4 tmpRange = ws.panel.clipRange;

					// Clip width and height each get a 2-unit margin, and tmp.z becomes the clip
					// centre y.
					tmpRange.z = tmp.x + 2.0f;
					tmpRange.w = tmp.y + 2.0f;

					tmpRange.y = tmp.z;

					ws.panel.clipRange = tmpRange;
				}
				else
				{
					ws.transform.localScale = tmp;
				}
			}
		}
		else
		{
			// At 4:3 or wider, only non-fixed elements stretch in x, for example by about 1.333 at
			// 16:9.
			foreach(var ws in this.elementsToScale)
			{
				if((ws.transform == null) || 
					(ws.workWithClipRange && (ws.panel == null)))
					continue;

				Vector3 tmp = ws.defaultSize;

				if(ws.scaleAccordingToFixedSizeCoeff == false)
				{
					tmp.x *= scaleDownFactorForX;
				}

				if(ws.workWithClipRange)
				{
					Vector4 tmpRange = ws.panel.clipRange;
					
					tmpRange.z = tmp.x + 2.0f;
					tmpRange.w = tmp.y + 2.0f;

					tmpRange.y = tmp.z;
					
					ws.panel.clipRange = tmpRange;
				}
				else
				{
					ws.transform.localScale = tmp;
				}
			}
		}
	}

	/// <summary>
	/// Labels each entry for the inspector and marks a missing transform, panel or clipping with
	/// #undef; it also caches or clears the panel reference that Update checks.
	/// </summary>
	void editorStuff()
	{
		foreach(var ws in this.elementsToScale)
		{
			if(ws.transform != null)
			{
				ws.name = ws.transform.gameObject.name;

				if( ws.workWithClipRange )
					ws.name += " (panel)";

				if( ws.scaleAccordingToFixedSizeCoeff )
					ws.name += " (fixed size)";

				if(ws.workWithClipRange == true)
				{
					if( (ws.panel == null) ||
						(ws.panel.transform != ws.transform) )
					{
						ws.panel = ws.transform.GetComponent<UIPanel>();
					}

					if(ws.panel == null)
					{
						ws.name = "#undef (UIPanel)";
					}
					else if(ws.panel.clipping == UIDrawCall.Clipping.None)
					{
						ws.name = "#undef (clipping)";
					}
				}
				else
				{
					ws.panel = null;
				}
			}
			else
			{
				ws.name = "#undef";
			}
		}
	}
}
