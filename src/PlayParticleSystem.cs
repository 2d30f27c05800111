/*
 * Plays the object's particle systems with their renderers off, then replays them visibly and
 * removes this component, across three Update calls.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayParticleSystem : MonoBehaviour {

	bool isUpdatePassed = false;
	bool wasPlayCalled = false;
	
	List<ParticleSystem> system = new List<ParticleSystem>();
	// Use this for initialization
	void Awake () 
	{
		system.Add(GetComponent<ParticleSystem>());
		// With no ParticleSystem on this object, the component removes itself and does nothing.
		if (system[0] == null)
		{
			Destroy (this);
			return;
		}
		system.AddRange (GetComponentsInChildren<ParticleSystem>());
		
		foreach(var pSys in system)
		pSys.renderer.enabled = false;

	}
	
	// Update is called once per frame
	void Update () 
	{ 
		// The first Update only sets the flag, the second plays the hidden systems, and the third
		// restarts them visible.
		if (!isUpdatePassed)
			isUpdatePassed = true;
		else if (!wasPlayCalled)
		{
			foreach(var pSys in system)
				pSys.Play();
			wasPlayCalled = true;
		}
		else
			foreach(var pSys in system)
		      	{
				    pSys.Stop ();
				    pSys.Clear();
					pSys.renderer.enabled = true;
					pSys.Play();
					// Destroy is deferred to the end of the frame, so the loop still reaches every
					// system.
					Destroy (this);
				}
	}
}
