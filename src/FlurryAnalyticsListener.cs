/*
 * Keeps the first instance alive across scene loads and destroys any later copy in Awake.
 */
using UnityEngine;


public class FlurryAnalyticsListener : MonoBehaviour {
    
	private static bool _instanceFound = false;
	void Awake(){
		if (_instanceFound) {
			Destroy(gameObject);
			return;
		}
		_instanceFound = true;
		DontDestroyOnLoad (this); 
	}
}
