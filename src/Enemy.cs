/*
 * An enemy that patrols a list of points with a NavMeshAgent, pausing three seconds at each, until
 * AlertEnemy switches it to chasing the player. While chasing, Update halts the agent and sets the
 * Fire animator bool within 20 units, otherwise runs at speed 4 toward the player. FireBullet
 * spawns a bullet aimed at or beside the object tagged "Hit". EnemyHit shuts the enemy down and
 * reports to PlayUI, and PlayerDied drops it back to Idle.
 */
using UnityEngine;
using System.Collections;

public class Enemy : MonoBehaviour {

	public Transform OwnFirePoint; // Weapon Gun del enemigo
	public GameObject Bullet;// Bala que dispara el enemigo
	private Animator EnemyAnim; // Animator para el enemigo.
	public Transform[] WalkingPoint; // Arreglo de puntos por los que el enemigo patrulla
	
	private NavMeshAgent navagent;
	private int currentwalkpoint;
	private PlayUI playui;
	private Transform Player;
	private bool FollowPlayer;

	public AudioClip EnemyDie;
	public AudioClip Shoot;
	
	/**
	 * Asignación de variables previo a la ejecución.
	 */
	void Awake(){
		navagent = GetComponent<NavMeshAgent>();
		// currentwalkpoint is still 0 here, so WalkingPoint needs at least one entry and a
		// "Player"-tagged object must exist before Awake runs.
		navagent.SetDestination(WalkingPoint[currentwalkpoint].position);
		Player = GameObject.FindGameObjectWithTag("Player").transform;
	}

	/**
	 * Instanciando esta clase.
	 */
	void Start () {
		EnemyAnim = GetComponent<Animator>();
		playui = (PlayUI)FindObjectOfType(typeof(PlayUI));
	}
	
	/**
	 * Cambiando animaciones dependiendo de las acciones del enemigo
	 */
	void Update () {

		if (FollowPlayer) {

			if (Vector3.Distance(this.gameObject.transform.position, Player.position) < 20) { 

				// The state check keeps speed and the Fire bool from being reset every frame once
				// the Fire state is playing.
				if (!EnemyAnim.GetCurrentAnimatorStateInfo (0).IsName ("Fire")) {
					navagent.speed = 0;
					EnemyAnim.SetBool ("Fire", true);
				}
				Debug.Log ("AttackPlayer");

			} else {
				if (!EnemyAnim.GetCurrentAnimatorStateInfo (0).IsName ("Run")) {
					EnemyAnim.SetBool ("Run", true);
					EnemyAnim.SetBool ("Fire", false);
					navagent.speed = 4;
					if (!navagent.enabled) {
						navagent.enabled = true;

					}
				}
				// The destination is refreshed every frame, so the agent tracks a moving player.
				navagent.destination = Player.position;
				Debug.Log ("FollowPlayer");
			}
		} 
	}
	
	/**
	 * Pasar de punto a punto
	 */
	void OnTriggerEnter (Collider other){
		
		if(other.CompareTag("WalkPoint")){
			if(!EnemyAnim.GetCurrentAnimatorStateInfo(0).IsName("Fire") || !EnemyAnim.GetCurrentAnimatorStateInfo(0).IsName("Run")){
				StartCoroutine("StopAndMOveToNextPoint");
			}
		}
	}
	
	IEnumerator StopAndMOveToNextPoint () {
		if (!FollowPlayer) {
			// With three points, reaching index 2 advances to 3, which the check below wraps to 0.
			currentwalkpoint++;
			EnemyAnim.SetBool ("Idle", true);

			 if (currentwalkpoint == WalkingPoint.Length) {
			        Debug.Log("InFinalPoint");
			        currentwalkpoint = 0; 
			       }

			// A disabled agent stays in place during the three-second Idle pause.
			navagent.enabled = false;
			yield return new WaitForSeconds (3);
			EnemyAnim.SetBool ("Idle", false);
			navagent.enabled = true;
			navagent.SetDestination (WalkingPoint [currentwalkpoint].position);
		}
	}
	
	/**
	 * Desactivando enemigo al ser golpeado.
	 */
	public void EnemyHit (){
		// The Animator is disabled only at death, so a dead enemy that is hit again is not counted twice.
		if (!EnemyAnim.enabled) return;
		// The coroutine was started by name, so stopping it by name keeps a pending pause from
		// re-enabling the agent after death.
		StopCoroutine("StopAndMOveToNextPoint");
		FollowPlayer = false;
		EnemyAnim.enabled = false;
		GetComponent<AudioSource> ().volume = 1.0f;
		GetComponent<AudioSource> ().PlayOneShot (EnemyDie);
		// Each enemy reports to the UI counter only once, because of the guard above.
		playui.enemyLeft();
		navagent.enabled = false;
		GetComponentInChildren<SpriteRenderer>().enabled = false;
	}

	public void AlertEnemy(){
		Debug.Log ("Alert Enemy");
		EnemyAnim.SetBool ("Run", true);
		// The agent may have been disabled by a patrol pause, so it is switched back on for the
		// chase.
		navagent.enabled = true;
		transform.LookAt(GameObject.FindGameObjectWithTag("Player").transform.position);
		FollowPlayer = true;
	}
	/**
	 * Disparar un tiro 
	 * La probabilidad de que el enemigo falle o acierte es del 50/50%
	 */
	public void FireBullet(){
		Debug.Log ("Called");
		transform.LookAt(GameObject.FindGameObjectWithTag("Player").transform.position);
		
		// Values below 0.5 aim straight at the target (50%), 0.5 to 0.65 offset by (+2, +1, +3)
		// (15%), and the rest by (-2, -1, -3) (35%).
		float value = Random.value;
		
		GameObject firedBullet = (GameObject) Instantiate(Bullet, OwnFirePoint.transform.position,OwnFirePoint.transform.rotation);
		if(value < 0.5){
			GameObject Target = GameObject.FindGameObjectWithTag("Hit");
			transform.LookAt(Target.transform.position);
			firedBullet.transform.LookAt(Target.transform.position);
		}else if(value <0.65){
			GameObject Target = GameObject.FindGameObjectWithTag("Hit");
			transform.LookAt(Target.transform.position);
			firedBullet.transform.LookAt(new Vector3 (Target.transform.position.x+2, Target.transform.position.y+1, Target.transform.position.z+3));
		}else{
			GameObject Target = GameObject.FindGameObjectWithTag("Hit");
			transform.LookAt(Target.transform.position);
			firedBullet.transform.LookAt(new Vector3 (Target.transform.position.x-2, Target.transform.position.y-1, Target.transform.position.z-3));
		}
		GetComponent<AudioSource> ().volume = 0.5f;
		GetComponent<AudioSource> ().PlayOneShot (Shoot);
	}
	
	public void PlayerDied(){
		FollowPlayer = false;
		// The animator bools are reset only if the enemy was firing or running.
		if (EnemyAnim.GetCurrentAnimatorStateInfo (0).IsName ("Fire") || EnemyAnim.GetCurrentAnimatorStateInfo (0).IsName ("Run")) {
						
			EnemyAnim.SetBool ("Fire", false);
			EnemyAnim.SetBool ("Run", false);
			EnemyAnim.SetBool ("Idle", true);
			Debug.Log("Player is dying");
		}
	}

}
