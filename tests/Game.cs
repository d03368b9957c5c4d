using System;
using System.Diagnostics;
using System.IO;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// drives the example's scene as a player does, and reads what the game holds
static class Game {
	public static Control2D Ctrl { get { return Camera.main.GetComponent<Control2D>(); } }
	public static MainControl Main { get { return Camera.main.GetComponent<MainControl>(); } }
	public static Transform Player { get { return Ctrl.player; } }

	// the scene loaded with a language chosen, as on any run after the first
	public static void Start () {
		Scene.Build();
		PlayerPrefs.SetInt("Language", 0);
		Host.Frame();
	}

	public static void Run (params string[] commands) {
		foreach (string c in commands) Assert.Equal("", Program.Run(c));
	}

	// runs the commands, then the game until its maze is up
	public static void Play (params string[] commands) {
		Run(commands);
		for (int i = 0; i < 20000 && !(Ctrl.enabled && Player != null); i++) Host.Frame();
		Assert.True(Ctrl.enabled);
	}

	// plays until the maze has a key: a maze whose dead ends all lie near the entrance has none
	public static void PlayWithKey (params string[] commands) {
		Play(commands);
		while (GameObject.Find("ItemKey(Clone)") == null) {
			Run("tap ButtonOpenMenu", "tap ButtonReplay");
			Play();
		}
	}

	// takes the key if the level has one, then walks into the exit
	public static void Finish () {
		GameObject key = GameObject.Find("ItemKey(Clone)");
		if (key != null) {
			Player.position = key.transform.position;
			Run("wait 0.1");
		}
		Player.position = Ctrl.exitPos;
		Run("wait 1.5");
	}

	// keeps a zombie at a spot for longer than it takes to look around
	public static void Hold (Transform zombie, Vector3 at) {
		for (int i = 0; i < 40; i++) {
			zombie.position = at;
			Host.Frame();
		}
	}

	public static string Text (string name) {
		return GameObject.Find(name).GetComponent<TextMesh>().text;
	}

	public static GameObject Spawn (GameObject prefab, Vector3 at) {
		return (GameObject)UnityEngine.Object.Instantiate(prefab, at, Quaternion.identity);
	}

	// no wall between a cell and the next one in that direction
	public static bool Open (Vector2 cell, Vector2 dir) {
		return Physics2D.Raycast(cell, dir, 1, 1 << Scene.Walls).collider == null;
	}

	// the example run in a process of its own, in the given locale
	public static string Process (string locale, string input) {
		ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "example.dll")) { RedirectStandardInput = true, RedirectStandardOutput = true };
		start.Environment["LANG"] = start.Environment["LC_ALL"] = locale;
		using (Process p = System.Diagnostics.Process.Start(start)) {
			p.StandardInput.Write(input);
			p.StandardInput.Close();
			string output = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			return output;
		}
	}
}
