/*
 * Floats a text mesh upward, starts fading it after 0.7 seconds, and destroys its object once it
 * is fully transparent.
 */
using UnityEngine;

public class FlyText : MonoBehaviour {

	TextMesh text;
	Color32 endColor;
	
	float delay = 0.7f;

	// Use this for initialization
	void Start () {
		text = GetComponent<TextMesh>();
		// Keeps the starting RGB so that only transparency changes during the fade.
		endColor = new Color(text.color.r, text.color.g, text.color.b, 0f);
	
	}
	
	// Update is called once per frame
	void Update () {
		transform.Translate(Vector2.up * Time.deltaTime * 0.5f);
		if(delay <= 0f) {
			text.color = Color32.Lerp(text.color, endColor, Time.deltaTime*  5f);
		}
		delay -= Time.deltaTime;
		if(text.color.a <= 0f) {
			Destroy(gameObject);
		}
	}
}
