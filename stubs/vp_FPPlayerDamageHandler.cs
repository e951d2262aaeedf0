// Stand-in for the first-person controller package's damage handler: it keeps the player's health
// and hands each new value to the scene's PlayUI.
using UnityEngine;

public class vp_FPPlayerDamageHandler : MonoBehaviour {

	public float CurrentHealth = 1;

	public void Damage (float damage) {
		CurrentHealth -= damage;
		((PlayUI)FindObjectOfType (typeof(PlayUI))).Handledamege (CurrentHealth);
	}

}
