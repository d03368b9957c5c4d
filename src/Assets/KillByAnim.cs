/*
 * Destroys its own game object whenever the private kill method runs.
 */
using UnityEngine;

public class KillByAnim : MonoBehaviour {

	void kill() {
		Destroy(gameObject);
	}
}
