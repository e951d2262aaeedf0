/*
 * Places the player at the current level's spawn point, copying both position and rotation.
 */
using UnityEngine;

public class Player : MonoBehaviour {

    public Transform[] PlayerStartingPoint;

	void Start () {

        transform.position = PlayerStartingPoint[GameManager.LevelNumberToPlay - 1].transform.position;
        transform.rotation = PlayerStartingPoint[GameManager.LevelNumberToPlay - 1].transform.rotation;

	}
	
}
