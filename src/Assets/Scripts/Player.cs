using UnityEngine;

public class Player : MonoBehaviour {

	// hand each trigger the player enters (gold, ammo, flares, the key) to the game's control
	void OnTriggerEnter2D (Collider2D coll) {
		Camera.main.GetComponent<Control2D>().EnterInTrigger(coll);
	}
}
