// Stand-in for the first-person controller package's touch look pad: only the field that is read.
using UnityEngine;

public class vp_UITouchLook : MonoBehaviour {

	public float AutoPitchSpeed;

}
