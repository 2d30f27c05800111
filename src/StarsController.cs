/*
 * Shows result stars. ActivateStars enables the first count stars and plays the clip named Star
 * plus count; Update raises OnStarAnimEnded once the clip stops. While timeScale is zero, Update
 * advances the clip by hand with fixedDeltaTime and samples it.
 */
using UnityEngine;

public class StarsController : MonoBehaviour {
	public delegate void StarAnimEnded();

	public event StarAnimEnded OnStarAnimEnded;

	private void SendStarAnimEnded() {
		// Copies the event to a local before the null check.
		StarAnimEnded handler = OnStarAnimEnded;
		if (handler != null) {
			handler();
		}
	}

	public GameObject[] Stars;
#region
	private bool show = false;
	public GameObject[] StarsExp;
	public GameObject[] StarsBurn;

	/// <summary>
	/// count must not exceed Stars.Length; ActivateStars checks this before calling.
	/// </summary>
	public void SetStars(int count) {
		for (int i = 0; i < count; i ++) {		
			Stars[i].gameObject.SetActive(true);
		}
	}
	
	public void ActivateStars(int count) {
		// Out-of-range counts show no stars and play no clip.
		if (count <= 0 || count > Stars.Length) {
			show = false;
			return ;
		}
		SetStars(count);
		show = true;
		ActivateAnim(count);
	}

	private void ActivateAnim(int index) {
		animation.clip = animation.GetClip("Star" + index);				
		animation.Play();
	}
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if (!show) return;
		if (!animation.isPlaying) {
			show = false;
			SendStarAnimEnded();
		}


		// A paused timeScale would freeze the clip, so it is stepped and sampled by hand.
		if (Time.timeScale == 0f) {
			animation[animation.clip.name].time += Time.fixedDeltaTime;
			animation.Sample ();
		}
	}

	private void StarSoundPlay() {
		SoundConstructor.runtime.SoundPlay("star");
	}
	private void Star1Active() {
		StarsExp[0].SetActive(true);
		StarsBurn[0].SetActive(true);
	}

	private void Star2Active() {
		StarsExp[1].SetActive(true);
		StarsBurn[1].SetActive(true);
	}

	private void Star3Active() {
		StarsExp[2].SetActive(true);
		StarsBurn[2].SetActive(true);
	}
#endregion
}
