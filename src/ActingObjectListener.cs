/*
 * Relays an acting-ended call to endedEvent subscribers, and does nothing when none are attached.
 */
using UnityEngine;

public class ActingObjectListener : MonoBehaviour {
	
	public delegate void Ended();
	public event Ended endedEvent;
	
	public void ActingEnded() {
		if (endedEvent != null) {
			endedEvent();
		}
	}
}
