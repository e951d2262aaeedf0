/*
 * Fires a projectile that flies straight ahead and expires after 2.5 seconds; on touching a
 * trigger collider named "Trigger" it damages the player once, more heavily after level 5.
 */
using UnityEngine;

public class MoveBullet : MonoBehaviour {

    private void Start() {

        Destroy(gameObject, 2.5f);

    }

    private void Update() {

		transform.Translate (Vector3.forward * Time.deltaTime *15);

    }

    private void OnTriggerEnter(Collider other) {

		if (other.name.Equals ("Trigger")) {
			// Disabling the collider first stops a second hit before the deferred Destroy takes
			// effect.
			GetComponent<BoxCollider> ().enabled = false;
			if (GameManager.LevelNumberToPlay >= 1 && GameManager.LevelNumberToPlay <= 5) 
			{

				other.GetComponentInParent<vp_FPPlayerDamageHandler> ().Damage (0.07f);
			} 
			else 
			{

				other.GetComponentInParent<vp_FPPlayerDamageHandler> ().Damage (0.09f);
			}
			Destroy (gameObject);
		}

    }

}
