/*
 * Publishes the most recently awakened instance as Instance; LowVol sets its AudioSource volume to
 * 0.2.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour {

	public static SoundManager Instance;

	void Awake () {
		Instance = this;
	}

	public void LowVol () {
		GetComponent<AudioSource> ().volume = 0.2f;
	}

}
