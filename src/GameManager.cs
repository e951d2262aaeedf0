/*
 * Static level number to play (default 1) and a next-level flag; both outlive scene loads because
 * they are static.
 */
using UnityEngine;

public class GameManager : MonoBehaviour {

	public static int LevelNumberToPlay = 1;
	public static bool FromNextLevel;

}
