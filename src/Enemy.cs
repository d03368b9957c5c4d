/*
 * Moves one zombie through the maze and chases the player. Every checkTime seconds ChooseDirection
 * box-casts in four directions: walls closer than 0.7 units rule a direction out, and sighting the
 * player starts a chase. FixedUpdate pushes along moveDir while wandering or toward the player
 * while chasing, and in range it plays the attack animation. Attack reports a hit to the Control2D
 * on the main camera only if the player is still within attackDistance.
 */
using UnityEngine;
using System.Collections.Generic;

public class Enemy : MonoBehaviour {
	
	public float speed;
	public float agressiveSpeed;
	public float attackDistance;
	public float checkTime;
	/// <summary>
	/// Starts at 0, so the first Update picks a direction at once.
	/// </summary>
	private float counter;
	private Vector2 moveDir;
	private float angle;
	private Transform player;
	public AudioClip zombieAttack;
	public AudioClip zombieNormal;
	public AudioSource au;
	public SpriteRenderer handRenderer;
	public SpriteRenderer headRenderer;
	public Sprite[] handSprites;
	public Sprite[] headSprites;
	private float soundCounter;
	
	private void Start () {
		// Each enemy gets its own interval, up to 1.5 times the set value, so they do not all
		// rethink on the same frame.
		checkTime = Random.Range(checkTime, checkTime*1.5f);
		au.pitch = Random.Range(0.7f, 1.3f);
		// An integer roll of 6 to 19 seconds between idle groans.
		soundCounter = Random.Range(6, 20);
		handRenderer.sprite = handSprites[Random.Range(0, handSprites.Length)];
		headRenderer.sprite = headSprites[Random.Range(0, headSprites.Length)];
	}
	
	private void Update () {
		counter -= Time.deltaTime;
		if (counter <= 0) {
			ChooseDirection();
			counter = checkTime;
		}
		soundCounter -= Time.deltaTime;
		if (soundCounter <= 0) {
			au.PlayOneShot(zombieNormal);
			soundCounter = Random.Range(6, 20);
		}
	}
	
	private void FixedUpdate () {
		rigidbody2D.MoveRotation(Mathf.LerpAngle(transform.eulerAngles.z, angle, Time.deltaTime * 10));
		if (player == null) {
			rigidbody2D.AddForce (moveDir * speed);
		}else if (Vector2.Distance(transform.position, player.position) > attackDistance) {
			rigidbody2D.AddForce ((player.position - transform.position).normalized * agressiveSpeed);
			transform.up = (player.position - transform.position).normalized;
		}else if(!animation.IsPlaying("ZombieAttack")){
			animation.Play("ZombieAttack");
			animation.PlayQueued("ZombieWalk");
		}
	}
	
	private void ChooseDirection () {
		Vector2 pos = transform.position;
		LayerMask walls = 1<<LayerMask.NameToLayer("Walls");
		LayerMask pl = 1<<LayerMask.NameToLayer("Player");
		
		if (player != null) {
			// While chasing, a 4-unit ray along the facing drops the chase if it hits a wall or
			// nothing.
			RaycastHit2D hit = Physics2D.Raycast(pos, transform.up, 4, walls|pl);
			if(hit.collider == null || hit.collider.tag != "Player"){
				player = null;
			}
		}else{
			bool find = false;
			Vector2 lastDir = moveDir;
			Vector2 boxScale = Vector2.one*0.3f;
			RaycastHit2D hitRight = Physics2D.BoxCast(pos, boxScale, 0, Vector2.right, 3, walls|pl);
			RaycastHit2D hitLeft = Physics2D.BoxCast(pos, boxScale, 0, -Vector2.right, 3, walls|pl);
			RaycastHit2D hitUp = Physics2D.BoxCast(pos, boxScale, 0, Vector2.up, 3, walls|pl);
			RaycastHit2D hitDown = Physics2D.BoxCast(pos, boxScale, 0, -Vector2.up, 3, walls|pl);
			
			List<Vector2> posDirs = new List<Vector2> (new Vector2[4]{Vector2.right, -Vector2.right, Vector2.up, -Vector2.up});
			
			// A wall farther than 0.7 units leaves that direction open. If the player is seen in
			// more than one direction, the last one checked sets moveDir.
			if (hitRight.collider != null && hitRight.collider.tag != "Player" && (hitRight.point-pos).magnitude < 0.7f) {
				posDirs.Remove(Vector2.right);
			} else if (hitRight.collider != null && hitRight.collider.tag == "Player") {
				find = true; moveDir = Vector2.right; 
				if(player == null){ au.PlayOneShot(zombieAttack); }
				player = hitRight.collider.transform; 
			}
			if (hitLeft.collider != null && hitLeft.collider.tag != "Player" && (hitLeft.point-pos).magnitude < 0.7f) {
				posDirs.Remove(-Vector2.right);
			} else if (hitLeft.collider != null && hitLeft.collider.tag == "Player") {
				find = true; moveDir = -Vector2.right; 
				if(player == null){ au.PlayOneShot(zombieAttack); }
				player = hitLeft.collider.transform; 
			}
			if (hitUp.collider != null && hitUp.collider.tag != "Player" && (hitUp.point-pos).magnitude < 0.7f) {
				posDirs.Remove(Vector2.up);
			} else if (hitUp.collider != null && hitUp.collider.tag == "Player") {
				find = true; moveDir = Vector2.up; 
				if(player == null){ au.PlayOneShot(zombieAttack); }
				player = hitUp.collider.transform; 
			}
			if (hitDown.collider != null && hitDown.collider.tag != "Player" && (hitDown.point-pos).magnitude < 0.7f) {
				posDirs.Remove(-Vector2.up);
			} else if (hitDown.collider != null && hitDown.collider.tag == "Player") {
				find = true; moveDir = -Vector2.up; 
				if(player == null){ au.PlayOneShot(zombieAttack); }
				player = hitDown.collider.transform; 
			}
			if (!find) {
				player = null;
				if(posDirs.Count > 1){
					// Going back the way it came is allowed only at a dead end. Heading right in a
					// corridor, left is removed, so right is kept.
					posDirs.Remove(-lastDir);
				}
				int dirIndex = Random.Range(0, posDirs.Count);
				// With all four directions blocked, the old moveDir is kept.
				if(posDirs.Count > 0){
					moveDir = posDirs[dirIndex];
				}              
			}
			
			if (moveDir == Vector2.right) {
				angle = -90;
			} else if (moveDir == -Vector2.right) {
				angle = 90;
			} else if (moveDir == Vector2.up) {
				angle = 0;
			} else if (moveDir == -Vector2.up) {
				angle = 180;
			}
		}
	}
	
	/// <summary>
	/// Plays the attack sound and checks the distance again, because the player may have moved away
	/// during the swing.
	/// </summary>
	private void Attack () {
		au.PlayOneShot(zombieAttack);
		if(player != null && Vector2.Distance(transform.position, player.position) <= attackDistance){
			Control2D ctrl = Camera.main.GetComponent<Control2D>();
			ctrl.PlayerAttacked();
		}
	}
}
