// Stand-in for the first-person controller package's mobile HUD: nothing of it is called.
using UnityEngine;

public class vp_SimpleHUDMobile : MonoBehaviour { }
