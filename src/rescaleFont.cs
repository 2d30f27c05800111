/*
 * At Start, replaces each listed label's font with one chosen by the label's local x scale, and
 * snaps some scales to the matching font size. The ranges run from 15 up to 61, and a scale
 * outside them keeps its font.
 */
using UnityEngine;
using System.Collections.Generic;

public class rescaleFont : MonoBehaviour {
	public List<UILabel> labels;
	
	public UIFont font18;
	public UIFont font20;
	public UIFont font22;
	public UIFont font24;
	public UIFont font28;
	public UIFont font30;
	public UIFont font32;
	public UIFont font36;
	public UIFont font42;
	public UIFont font50;
	public UIFont font60;

	Vector3 scaleLabel;
	
	// Use this for initialization
	public void Start(){		
		foreach (var i  in labels){
		scaleLabel = i.transform.localScale;
			// Ranges are half-open, so x = 19 takes font20, not font18.
			if (scaleLabel.x >= 15 && scaleLabel.x < 19) {
				i.font = font18;
		}
			if (scaleLabel.x >= 19 && scaleLabel.x < 21) {
					i.font = font20;
			}
			if (scaleLabel.x >= 21 && scaleLabel.x < 23) {
					i.font = font22;
			}
			if (scaleLabel.x >= 23 && scaleLabel.x < 26) {
					i.font = font24;
					i.transform.localScale= new Vector3(24, 24, 0);
			}
			if (scaleLabel.x >= 26 && scaleLabel.x < 29) {
					i.font = font28;
			}
			// This range reuses font28 and resets the scale, so x = 30 becomes (28, 28, 0).
			if (scaleLabel.x >= 29 && scaleLabel.x < 31) {
					i.font = font28;
					i.transform.localScale= new Vector3(28, 28, 0);
			}
			if (scaleLabel.x >= 31 && scaleLabel.x < 35) {
					i.font = font32;
			}
			if (scaleLabel.x >= 35 && scaleLabel.x < 39) {
					i.font = font36;
					i.transform.localScale= new Vector3(36, 36, 0);
			}
			if (scaleLabel.x >= 39 && scaleLabel.x < 43) {
					i.font = font42;
			}
			if (scaleLabel.x >= 43 && scaleLabel.x < 51) {
					i.font = font50;
			}
			if (scaleLabel.x >= 51 && scaleLabel.x < 61) {
					i.font = font60;
			}
		}
	}	
}
