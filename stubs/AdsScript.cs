// Stand-in for the ad service: it only says which ad would show.
using UnityEngine;

public class AdsScript : MonoBehaviour {

	public static void ShowAdOnLevelCompleteOrPause () {
		Debug.Log ("Ad: level complete or pause");
	}

	public static void ShowAdOnLevelFail () {
		Debug.Log ("Ad: level fail");
	}

}
