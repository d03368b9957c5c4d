using UnityEngine;

public class Bullet : MonoBehaviour {

	public float speed;
	public Transform blood;

	// fly the way the player faces (his sprite looks down) until the first wall or zombie on the way
	void FixedUpdate () {
		float step = speed * Time.deltaTime;
		Vector3 dir = -transform.up;
		int mask = 1<<LayerMask.NameToLayer("Walls") | 1<<LayerMask.NameToLayer("Enemy");
		RaycastHit2D hit = Physics2D.Raycast(transform.position, dir, step, mask);
		if(hit.collider != null) {
			if(hit.collider.tag == "Enemy") {
				Instantiate(blood, hit.collider.transform.position, Quaternion.identity);
				Destroy(hit.collider.gameObject);
			}
			Destroy(gameObject);
		} else {
			transform.position += dir * step;
		}
	}
}
