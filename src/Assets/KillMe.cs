using UnityEngine;

public class KillMe : MonoBehaviour {

	/// <summary>
	/// Seconds until the object is destroyed; zero or negative destroys it on the first frame.
	/// </summary>
	public float delay;
	
	// Update is called once per frame
	void Update () {
		delay -= Time.deltaTime;
		if(delay <= 0f)
			Destroy(gameObject);
	}
}
