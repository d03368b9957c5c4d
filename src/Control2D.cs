/*
 * Drives the player side of a maze level: it reads touch or tilt input, moves and turns the
 * player's 2D rigidbody, keeps the camera following, and handles shooting, light rockets, floor
 * marks, pickups, the exit check and death. Initial resets the per-level counters and finds UI
 * text by tag, and PlaceControlGUI(true) sets playerBody and the control mode; FixedUpdate relies
 * on both. Update turns new touches into CastRay calls and stores finger positions, which
 * FixedUpdate turns into force. The freeze and final flags block input after the menu, death or
 * level end, and results go to a MainControl on the same object.
 */
using UnityEngine;
using System.Collections.Generic;

public class Control2D : MonoBehaviour {

	public float cameraSmooth;
	public float speed;
	public Transform playerPrefab;
	[System.NonSerialized]
	public Transform player;
	public ParticleSystem shootEffect;
	public Transform control;
	public Transform actionBtnLeft;
	public Transform actionBtnRight;
	public Transform bullet;
	public Transform lightRocket;
	public Transform mark;
	public TextMesh ammoText;
	public TextMesh lightCountText;
	public TextMesh markCountText;
	public Transform menuBtn;
	public Transform buble;
	public Transform flyTextPrefab;
	/// <summary>
	/// True when the saved ControlType is 0, which selects the on-screen direction buttons; false
	/// selects accelerometer tilt.
	/// </summary>
	private bool controlButtons;
	private Rigidbody2D playerBody;
	/// <summary>
	/// Force direction applied every physics step; it is set only from 2D values, so z stays 0.
	/// </summary>
	private Vector3 moveDir = Vector2.zero;
	private Vector2 fingerPos;
	/// <summary>
	/// Second touch position. Update resets it to zero every frame, so a lifted second finger stops
	/// steering.
	/// </summary>
	private Vector2 fingerPos1;
	private bool isTouch;
	/// <summary>
	/// Animation of the direction button currently shown as pressed, or null; PlayBtAnim uses it to
	/// release that button.
	/// </summary>
	private Animation lastButtonPlay;
	/// <summary>
	/// Cell centres already marked this level, so the same cell cannot be marked twice.
	/// </summary>
	private List<Vector2> markPos = new List<Vector2>();
	/// <summary>
	/// Target z rotation in degrees that FixedUpdate eases the player toward.
	/// </summary>
	private float angle;
	[System.NonSerialized]
	public int ammoCount = 0;
	[System.NonSerialized]
	public int lightRocketCount = 0;
	[System.NonSerialized]
	public int markCount = 0;
	[System.NonSerialized]
	public int mazeSize = 0;
	private Vector2 lastPos = Vector2.zero;
	private bool freeze;
	/// <summary>
	/// Set on level end or death; after that CastRay ignores every tap, the menu button included.
	/// </summary>
	private bool final;
	[System.NonSerialized]
	public Vector2 exitPos;
	/// <summary>
	/// Counts down to the next exit-distance check, which runs every recalc seconds rather than
	/// every frame.
	/// </summary>
	private float recalcCounter;
	private float recalc = 0.5f;
	/// <summary>
	/// True when a key pickup exists at Initial; key records that it has been picked up.
	/// </summary>
	private bool isKeyNeeded;
	private bool key;
	/// <summary>
	/// Keeps the "key needed" bubble from replaying while the player waits at the exit; it clears
	/// once the player is more than 3 units away.
	/// </summary>
	private bool bubleOn = false;
	private int curLevel;
	[System.NonSerialized]
	public int goldCollected;
	[System.NonSerialized]
	public int itemsCollected;
	public AudioSource music;
	public AudioSource ambient;
	public AudioSource fire;
	public AudioSource noammo;
	public AudioSource running;
	public AudioSource playerDeadSound;
	public AudioSource playerDeadMusic;
	public AudioSource doorOpen;
	public AudioSource doorClose;
	public AudioSource clickSound;
	public AudioSource pickUpSound;
	private int zombieCount;
	[System.NonSerialized]
	public bool handMade;
	/// <summary>
	/// Mark count at level start, used as a divisor in the gold rewards.
	/// </summary>
	private int startMarks;

	public void Initial(){
		lightCountText = GameObject.FindGameObjectWithTag("LightCountText").GetComponent<TextMesh>();
		ammoText = GameObject.FindGameObjectWithTag("AmmoCountText").GetComponent<TextMesh>();
		markCountText = GameObject.FindGameObjectWithTag("MarkCountText").GetComponent<TextMesh>();
		itemsCollected = 0;
		GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
		zombieCount = enemies.Length;
		music.Stop ();
		ambient.Play ();
		doorClose.Play ();
		freeze = isKeyNeeded = key = bubleOn = final = false;
		if (!handMade) {
			// The integer division runs before rounding, so mazeSize 44 gives 44/15 = 2 rockets.
			// Hand-made levels keep their preset counts.
			lightRocketCount = Mathf.RoundToInt (mazeSize / 15);
		}
		lightCountText.text = lightRocketCount.ToString ();
		ammoCount = 6;
		ammoText.text = ammoCount.ToString ();
		if(!handMade){
			// For example, mazeSize 20 gives 6 marks.
			markCount = Mathf.RoundToInt (mazeSize * 0.3f);
		}
		markCountText.text = markCount.ToString ();
		startMarks = markCount;
		shootEffect = GameObject.FindGameObjectWithTag("Shoot").particleSystem;
		bullet = GameObject.FindGameObjectWithTag("Bullet").transform;
		
		markPos.Clear();
		moveDir = Vector2.zero;
		angle = goldCollected = 0;
		
		// If a key clone is in the scene, the exit needs the key.
		if(GameObject.Find("ItemKey(Clone)") != null){
			isKeyNeeded = true;
		}
		
		GetComponent<MainControl>().CoroutineStarter("ShowStartBuble");
		
		curLevel = PlayerPrefs.GetInt ("ProgressLevel");
		
		// One smoothing step toward the player; adding Vector3.forward times the camera z keeps
		// the camera's depth.
		if (player != null) {
			transform.position = Vector3.Lerp (transform.position, player.position + Vector3.forward * transform.position.z, cameraSmooth * Time.deltaTime);
		}
	}
	private void Update () {
		fingerPos1 = Vector2.zero;
		
		// A single touch is handled in both control modes, so action buttons work with tilt. Two
		// touches are handled only with buttons and while not frozen, so one finger can steer
		// while the other presses an action.
		if(Input.touchCount == 1) {
			isTouch = true;
			Touch finger = Input.GetTouch(0);
			if(finger.phase == TouchPhase.Began) { 
				CastRay(finger.position);
			}
			fingerPos = finger.position;
		}else if(Input.touchCount == 2 && !freeze && controlButtons){
			isTouch = true;
			Touch finger = Input.GetTouch(0);
			Touch finger1 = Input.GetTouch(1);
			if(finger.phase == TouchPhase.Began) { 
				CastRay(finger.position);
			}
			if(finger1.phase == TouchPhase.Began) { 
				CastRay(finger1.position);
			}
				fingerPos = finger.position;
				fingerPos1 = finger1.position;
		}else if(Input.touchCount == 0 && isTouch && controlButtons) {
			isTouch = false;
			if(player.animation.IsPlaying("PlayerWalk")){
				player.animation.Stop("PlayerWalk");
				running.Stop ();
			}
		}
		
		recalcCounter -= Time.deltaTime;
		if (recalcCounter <= 0) {
			recalcCounter = recalc;
			CalcExitDistance();
		}
		if (player != null) {
			transform.position = Vector3.Lerp (transform.position, player.position + Vector3.forward * transform.position.z, cameraSmooth * Time.deltaTime);
		}
	}
	
	private void FixedUpdate () {
		// LerpAngle takes the shortest way across 0/360 degrees, so turning from 270 to 0 goes
		// through 315, not 135.
		playerBody.MoveRotation(Mathf.LerpAngle(player.eulerAngles.z, angle, Time.deltaTime * 12));
		if(controlButtons){
			if(isTouch && playerBody && !freeze) {
				// The first finger has priority; the second is tried only when the first is not on
				// a direction button.
				moveDir = CalcMoveDir(fingerPos);
				if (moveDir == Vector3.zero) {
					moveDir = CalcMoveDir (fingerPos1);
				}
			} else if (lastButtonPlay != null) {
				PlayBtAnim(null);
				moveDir = Vector2.zero;
			}
		}else if(!freeze){
			moveDir.x = Input.acceleration.x;
			moveDir.y = Input.acceleration.y;
			// Dead zone of 0.05 per axis. A tilt of (0.03, 0.2) passes on y, is scaled to (0.3,
			// 2), and is then normalized below because its sqrMagnitude exceeds 1.
			if (moveDir.x > 0.05f || moveDir.y > 0.05f || moveDir.x < -0.05f || moveDir.y < -0.05f) {
				moveDir *= 10;
				CalcAngle ();
				if(!running.isPlaying){
					running.Play();
				}
				player.animation.Play("PlayerWalk");
			} else {
				player.animation.Stop("PlayerWalk");
				moveDir = Vector2.zero;
				if(running.isPlaying){
					running.Stop();
				}
			}
			// Caps the force at speed; small tilts that stay under length 1 after scaling give a
			// weaker push.
			if (moveDir.sqrMagnitude > 1) {
				moveDir.Normalize ();
			}
		}else if(freeze){
			moveDir = Vector2.zero;
			player.animation.Stop("PlayerWalk");
			if(running.isPlaying){
				running.Stop();
			}
		}
		playerBody.AddForce(moveDir * speed);
	}
	
	/// <summary>
	/// Snaps moveDir to one of four facings by rounding its normalized parts, with x checked first:
	/// (0.6, 0.8) rounds to x 1 and gives 90. A zero vector leaves both parts 0 and gives 0.
	/// </summary>
	private void CalcAngle () {
		float calcAngle = 0;
		int x = Mathf.RoundToInt(moveDir.normalized.x);
		int y = Mathf.RoundToInt(moveDir.normalized.y);
		if (x == 1) {
			calcAngle = 90;
		} else if (x == -1) {
			calcAngle = 270;
		} else if (y == 1) {
			calcAngle = 180;
		} else if (y == -1) {
			calcAngle = 0;
		}
		angle = calcAngle;
	}
	
	/// <summary>
	/// Casts a zero-length ray at the touch point against layer mask 512. Any GameControl-tagged
	/// collider except the three action buttons counts as the direction pad, and its name picks the
	/// direction. A miss clears isTouch, stops the running sound, releases the button and returns
	/// zero.
	/// </summary>
	private Vector2 CalcMoveDir (Vector2 inputPos) {
		Vector2 dir = Vector2.zero;
		RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(inputPos), Vector2.zero, 0, 512);
		if (hit.collider != null && hit.collider.tag == "GameControl" && hit.collider.name != "ButtonShoot" && 
		    hit.collider.name != "ButtonLight" && hit.collider.name != "ButtonMark") {
			player.animation.Play("PlayerWalk");
			if(!running.isPlaying){
				running.Play();
			}
			Collider2D button = hit.collider;
			if (button.name == "ButtonDown") {
				PlayBtAnim(button.animation);
				dir = -Vector2.up;
			} else if (button.name == "ButtonUp") {
				PlayBtAnim(button.animation);
				dir = Vector2.up;
			} else if (button.name == "ButtonRight") {
				PlayBtAnim(button.animation);
				dir = Vector2.right;
			} else if (button.name == "ButtonLeft") {
				PlayBtAnim(button.animation);
				dir = -Vector2.right;
			} 
			// CalcAngle reads the moveDir field, which still holds the previous step's direction
			// here, not dir.
			CalcAngle ();
		} else {
			isTouch = false;
			running.Stop();
			PlayBtAnim(null);
		}
		return dir;
	}
	
	/// <summary>
	/// Runs only on touch-began. The menu button toggles freeze before the action checks run, so a
	/// tap that freezes also blocks the actions in the same call.
	/// </summary>
	private void CastRay (Vector2 pos) {
		if(!final){
			RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(pos), Vector2.zero, 100, 512);
			if (hit.collider != null) {
				if(hit.collider.name == "ButtonOpenMenu"){
					freeze = !freeze;
					hit.collider.animation.Play("SimpleButton");
					clickSound.Play();
					GetComponent<MainControl>().OpenQuestionDialog();
				}
				if(!freeze && hit.collider.name == "ButtonShoot"){
					hit.collider.animation.Play ("ShootButton");
					Shoot();
				}else if(!freeze && hit.collider.name == "ButtonLight"){
					hit.collider.animation.Play ("ShootButton");
					LightShot();
				}else if(!freeze && hit.collider.name == "ButtonMark"){
					hit.collider.animation.Play ("ShootButton");
					PlaceMark();
				}
			}
		}
	}
	
	/// <summary>
	/// Gold formula example: roll 3, mazeSize 10 gives 3*50 = 150; with 9 zombies, times 3 gives
	/// 450; needing a key gives 675; startMarks 3 gives divisor RoundToInt(2.5) = 2, because halves
	/// round to even, and 675/2 = 337.
	/// </summary>
	public void EnterInTrigger (Collider2D coll) {
		if (coll.name == "ItemGold(Clone)" || coll.name == "ItemGold1(Clone)") {
			itemsCollected++;
			coll.particleSystem.Play ();
			// The integer Random.Range excludes its upper bound, so the roll is 1 to 6.
			int goldAdd = Random.Range (1, 7)*Mathf.RoundToInt((float)mazeSize*mazeSize*0.5f);
			if(zombieCount > 7){
				goldAdd *= zombieCount-6;
			}
			if (isKeyNeeded) {
				goldAdd = Mathf.RoundToInt(goldAdd*1.5f);
			}
			goldAdd /= Mathf.RoundToInt(startMarks*0.5f+1);
			Transform flyText = (Transform)Instantiate (flyTextPrefab, coll.transform.position, Quaternion.identity);
			flyText.GetComponent<TextMesh>().text = "+" + goldAdd + "$";
			coll.renderer.enabled = false;
			coll.enabled = false;
			goldCollected += goldAdd;
		} else if (coll.name == "ItemAmmo(Clone)") {
			itemsCollected++;
			coll.particleSystem.Play ();
			// Ammo is taken only below the cap of 6; at full ammo the pickup becomes gold with a 1
			// to 4 roll.
			if(ammoCount < 6) {ammoCount++; ammoText.text = ammoCount.ToString();  
				coll.renderer.enabled = false; coll.enabled = false;
			}else{
				int goldAdd = Random.Range (1, 5)*Mathf.RoundToInt((float)mazeSize*mazeSize*0.5f);
				if(zombieCount > 7){
					// This branch multiplies by the whole zombieCount, while the gold branch uses
					// zombieCount-6.
					goldAdd *= zombieCount;
				}
				if (isKeyNeeded) {
					goldAdd = Mathf.RoundToInt(goldAdd*1.5f);
				}
				goldAdd /= Mathf.RoundToInt(startMarks*0.5f+1);
				Transform flyText = (Transform)Instantiate (flyTextPrefab, coll.transform.position, Quaternion.identity);
				flyText.GetComponent<TextMesh>().text = "+" + goldAdd + "$";
				coll.renderer.enabled = false;
				coll.enabled = false;
				goldCollected += goldAdd;
			}
		} else if (coll.name == "ItemRocket(Clone)"){
			itemsCollected++;
			coll.particleSystem.Play ();
			lightRocketCount ++; lightCountText.text = lightRocketCount.ToString(); coll.renderer.enabled = false; coll.enabled = false;
		} else if (coll.name == "ItemKey(Clone)"){
			coll.particleSystem.Play ();
			key = true; coll.renderer.enabled = false; coll.enabled = false;
		}
		// Plays for every trigger passed in, including names that match no branch.
		pickUpSound.Play ();
	}
	
	public void ShowStartBuble () {
		buble.animation.Play("Buble");
		TextMesh text = buble.GetComponentInChildren<TextMesh>();
		// curLevel counts from zero, so the text shows it plus one.
		int level = curLevel + 1;
		text.text = Localizer.GetText("LevelText") + " " + level.ToString();
	}
	
	public void ShowHandmadeBuble () {
		buble.animation.Play ("Buble");
		TextMesh text = buble.GetComponentInChildren<TextMesh>();
		text.text = Localizer.GetText("LevelCreatedText");
	}
	
	public void ShowDeathBuble () {
		buble.animation.Play ("Buble");
		TextMesh text = buble.GetComponentInChildren<TextMesh>();
		text.text = Localizer.GetText("DeathText");
	}
	
	/// <summary>
	/// Within 0.45 units of the exit, the level ends if no key is needed or the key is held;
	/// otherwise the key bubble shows once.
	/// </summary>
	private void CalcExitDistance () {
		float dist = Vector2.Distance(player.position, exitPos);
		if (dist < 0.45f){
			if(isKeyNeeded && key){
				if(!freeze)
					Final();
			}else if(!isKeyNeeded){
				if(!freeze)
					Final();
			}else if(!bubleOn){
				buble.animation.Play("Buble");
				TextMesh text = buble.GetComponentInChildren<TextMesh>();
				text.text = Localizer.GetText("KeyNeededText");
				bubleOn = true;
			}
		}else if(dist > 3 && bubleOn){
		   	bubleOn = false;
		}
	}
	
	/// <summary>
	/// Only one direction button shows as pressed. Passing the same animation again does nothing,
	/// so it is not restarted every physics step; null releases the current one.
	/// </summary>
	private void PlayBtAnim (Animation anim) {
		if(anim != null) {
			if (lastButtonPlay != anim) {
				anim.Play("ButtonOn");
				if (lastButtonPlay != null) { lastButtonPlay.Play("ButtonOff"); }
				lastButtonPlay = anim;
			} 
		} else if(lastButtonPlay != null){
			lastButtonPlay.Play("ButtonOff"); lastButtonPlay = null;
		}
	}
	
	/// <summary>
	/// camSize*aspect is half the view width, so the offsets place the controls inside the corners.
	/// For example, orthographicSize 5 and aspect 1.5 put the left action button at (-6, -3.5).
	/// placeIn false hides all the controls 40 units below.
	/// </summary>
	public void PlaceControlGUI (bool placeIn) {
		if (PlayerPrefs.GetInt("ControlType") == 0) {
			controlButtons = true;
		} else {
			controlButtons = false;
		}
		if (placeIn) {
			// FixedUpdate uses playerBody, so PlaceControlGUI(true) must run first.
			playerBody = player.rigidbody2D;
			float camSize = camera.orthographicSize;
			if (PlayerPrefs.GetInt ("RunButtonSide") == 0) {
				if(controlButtons){
					control.localPosition = new Vector2 (camSize * camera.aspect - 2, -camSize + 2);
				}
				actionBtnLeft.localPosition = new Vector2 (-camSize * camera.aspect + 1.5f, -camSize + 1.5f);
				actionBtnLeft.gameObject.SetActive(true);
				actionBtnRight.gameObject.SetActive(false);
			} else {
				if(controlButtons){
					control.localPosition = new Vector2 (-camSize * camera.aspect + 1.7f, -camSize + 1.7f);
				}
				actionBtnRight.localPosition = new Vector2 (camSize * camera.aspect - 1.5f, -camSize + 1.5f);
				actionBtnRight.gameObject.SetActive(true);
				actionBtnLeft.gameObject.SetActive(false);
			}
			menuBtn.localPosition = new Vector2 (camSize * camera.aspect - 0.7f, camSize - 0.7f);
		} else {
			control.localPosition = menuBtn.localPosition = actionBtnRight.localPosition = actionBtnLeft.localPosition = -Vector2.up * 40;
		}
	}
	
	private void Shoot () {
		if (ammoCount > 0) {
			player.animation.Play("PlayerShoot");
			fire.Play ();
			shootEffect.Play ();
			// Clones the scene object tagged Bullet at its own pose and enables the Bullet
			// component on the clone only.
			Transform bul = (Transform)Instantiate (bullet, bullet.position, bullet.rotation);
			bul.GetComponent<Bullet>().enabled = true;
			ammoCount--;
			ammoText.text = ammoCount.ToString();
		}else{
			noammo.Play ();
		}
	}
	
	private void LightShot () {
		if (lightRocketCount > 0) {
			player.animation.Play ("PlayerShoot");
			// The rocket is spawned rotated angle+90 degrees.
			Instantiate(lightRocket, player.position, Quaternion.Euler(0,0,angle+90));
			lightRocketCount--;
			lightCountText.text = lightRocketCount.ToString();
		}else{
			noammo.Play ();
		}
	}
	
	private void PlaceMark () {
		bool createNew = false;
		if (markCount > 0) {
			// Snaps to the cell centre at half-integers: x 2.3 gives RoundToInt(2.8) - 0.5 = 2.5.
			Vector2 pos = new Vector2(Mathf.RoundToInt(player.position.x + 0.5f) - 0.5f, Mathf.RoundToInt(player.position.y + 0.5f) - 0.5f);
			foreach (Vector2 p in markPos) {
				if (pos == p) {
					// createNew is true when the cell is already marked; then nothing is placed,
					// no mark is spent and no sound plays.
					createNew = true;
					break;
				}
			}
			if(!createNew){
				Instantiate(mark, pos, Quaternion.identity);
				markPos.Add(pos);
				markCount--;
				markCountText.text = markCount.ToString();
			}
		}else{
			noammo.Play();
		}
	}
	
	/// <summary>
	/// The freeze guard stops a second death while frozen. The player's renderers are hidden, its
	/// body made kinematic, its collider disabled and its layer set to Default, so enemy casts on
	/// the Player layer no longer find it.
	/// </summary>
	public void PlayerAttacked () {
		if(!freeze){
			playerDeadSound.Play (5000);
			playerDeadMusic.Play(60000);
			Renderer[] rs = player.GetComponentsInChildren<Renderer>();
			for(int i=0; i<rs.Length; i++){
				rs[i].enabled = false;
			}
			playerBody.isKinematic = true;
			player.collider2D.enabled = false;
			player.gameObject.layer = LayerMask.NameToLayer("Default");
			playerBody.Sleep();
			final = freeze = true;
			GetComponent<MainControl>().OpenDeathDialog();
			GetComponent<MainControl>().CoroutineStarter("Death");
		}
	}
	
	private void Final () {
		doorOpen.Play ();
		player.collider2D.enabled = false;
		final = freeze = true;
		// Saves the next level index before the final dialog opens.
		PlayerPrefs.SetInt ("ProgressLevel", curLevel + 1);
		GetComponent<MainControl>().OpenFinalDialog(itemsCollected);
	}
}
