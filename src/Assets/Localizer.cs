/*
 * Loads a language file of key=value lines into a shared dictionary, then writes the matching
 * value into every TextMesh in the scene, using each object's name as the key. Awake copies the
 * inspector fields into statics so that Translate and GetText can run without an instance. On a
 * first launch it picks the file whose name matches the system language and saves its index; if
 * none matches, it uses the default file. After that, Awake and in-game changes go through
 * Translate, which reads the saved index.
 */
using UnityEngine;
using System.Collections.Generic;

public class Localizer : MonoBehaviour {
	
	public TextAsset defaultLang;
	
	public TextAsset[] langs;
	public static TextAsset[] languages;
	
	static string[] langText;
	static TextMesh[] allTexts;
	
	static Dictionary<string, string> dict = new Dictionary<string, string>();
	
	public TextMesh ldg;
	static TextMesh loading;
		
	// Use this for initialization
	void Awake() {
		languages = langs;
		loading = ldg;
		if(!PlayerPrefs.HasKey("Language")) {
			string systemLang = Application.systemLanguage.ToString();
			for (int i=0; i<languages.Length; i++) {
				if(systemLang.Equals(languages[i].name)) {
					langText = languages[i].text.Split(new string[] { "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
					PlayerPrefs.SetInt("Language", i);
					break;
				} else {
					langText = defaultLang.text.Split(new string[] { "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
				}
			}
			dict.Clear();
			foreach (string s in langText) {				
				string[] splitted = s.Split(new string[] { "=" }, System.StringSplitOptions.RemoveEmptyEntries);
				// Keys starting with // mark comment lines. Because empty pieces are dropped, a
				// value containing = keeps only the text between the first and second =.
				if(splitted[0].Remove(2) != "//")
					dict.Add(splitted[0].Trim(), splitted[1].Trim());
			}
			allTexts = FindObjectsOfType<TextMesh>();
			foreach (TextMesh t in allTexts) {
				t.text = GetText(t.name);
			}
			loading.text = GetText(loading.name);
		} else {
			Translate();
		}
	}
	
	// retrive localized text
	public static string GetText (string textKey) {
		string val;
	
		// A missing key leaves val null, so a TextMesh without an entry gets null text.
		dict.TryGetValue(textKey, out val);
		
		return val;
	}
	
	// change language if it was changed in game
	public static void Translate () {
		
		dict.Clear();
		
		int id = PlayerPrefs.GetInt("Language");
		langText = languages[id].text.Split(new string[] { "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
		foreach (string s in langText) {
			string[] splitted = s.Split(new string[] { "=" }, System.StringSplitOptions.RemoveEmptyEntries);
			if(splitted[0].Remove(2) != "//")
				dict.Add(splitted[0].Trim(), splitted[1].Trim());
		}
		allTexts = FindObjectsOfType<TextMesh>();
		foreach (TextMesh t in allTexts) {
			t.text = GetText(t.name);
		}
		loading.text = GetText(loading.name);
	}
	
}
