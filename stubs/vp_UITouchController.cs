// Stand-in for the first-person controller package's touch controller: nothing of it is called.
using UnityEngine;

public class vp_UITouchController : MonoBehaviour { }
