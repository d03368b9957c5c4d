// The start: runs the game's scene as Unity would, playing a player's commands from standard input
// (tap NAME, hold NAME SECONDS, tilt X Y SECONDS, wait SECONDS, show), or builds the 3D maze's scene (3d SIZE).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Example {

	/// <summary>
	/// Drives the game headlessly: Main picks the 3D build or the command loop, Run turns each
	/// input line into touches, tilts and frames, and Show with Maze turn the scene back into text.
	/// </summary>
	public static class Program {

		public static void Main (string[] args) {
			// Only exactly two arguments with "3d" first take the 3D path; a size that is not an
			// integer throws from int.Parse here, outside the loop's catch.
			if (args.Length == 2 && args[0] == "3d") {
				Console.WriteLine(Maze3d(int.Parse(args[1])));
				return;
			}
			Scene.Build();
			Host.Frame();
			string line;
			// The loop ends at the end of input or as soon as Host.quitting is set, whichever
			// comes first.
			while (!Host.quitting && (line = Console.ReadLine()) != null) {
				try {
					string said = Run(line);
					if (said != "") Console.WriteLine(said);
				} catch (FormatException) {
					Console.WriteLine("not a number in: " + line);
				}
			}
		}

		// builds the 3D maze's scene and runs its first frame; says what stands under the maze parent
		public static string Maze3d (int size) {
			MazeGenerator3d2 gen = Scene.Build3d(size);
			Host.Frame();
			Dictionary<string, int> walls = new Dictionary<string, int>();
			StringBuilder s = new StringBuilder("3D maze of size " + size + " under " + gen.mazeParent.name + ":");
			// GetComponentsInChildren also yields the parent's own Transform, which the else
			// branch skips by comparing with mazeParent.
			foreach (Transform t in gen.mazeParent.GetComponentsInChildren<Transform>()) {
				if (t.name.StartsWith("Wall")) {
					int n;
					// Counts are keyed by the full name, so each distinct name starting with Wall
					// gets its own line after the other children; TryGetValue leaves n at 0 for a
					// new name, so its first sighting stores 1.
					walls.TryGetValue(t.name, out n);
					walls[t.name] = n + 1;
				} else if (t != gen.mazeParent) {
					s.Append("\n  " + t.name + " scale " + t.localScale);
				}
			}
			foreach (KeyValuePair<string, int> w in walls) s.Append("\n  " + w.Value + " " + w.Key);
			return s.ToString();
		}

		static void Frames (float seconds) {
			// The frame count is round(seconds / deltaTime), recomputed on each pass: with a
			// deltaTime of 0.02, "wait 1" runs 50 frames, and a wait under half a frame runs none.
			// Passing Time.deltaTime itself gives one frame unless quitting.
			for (int i = 0; i < Mathf.RoundToInt(seconds / Time.deltaTime) && !Host.quitting; i++) Host.Frame();
		}

		static float Number (string s) {
			// The invariant culture keeps "0.5" readable whatever the machine's locale; text that
			// is no number throws the FormatException that Main reports.
			return float.Parse(s, CultureInfo.InvariantCulture);
		}

		// one command of the player's; returns what it has to say
		public static string Run (string line) {
			string[] w = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0) return "";
			// The key joins the verb with the word count, so a verb with the wrong number of words
			// falls to the unknown-command answer: "hold ButtonUp 2" gives "hold/3" and matches,
			// while "hold ButtonUp" gives "hold/2" and does not.
			switch (w[0] + "/" + w.Length) {
			case "tap/2":
			case "hold/3":
				// Tap and hold share the press; Spot gives null when no enabled collider of that
				// exact name is on screen, and then no frame runs.
				Vector3? at = Spot(w[1]);
				if (at == null) return "cannot tap " + w[1] + ": it is not on the screen";
				Host.Finger(at.Value, TouchPhase.Began);
				// This frame lets the game see the Began phase before the finger either stays or
				// lifts.
				Host.Frame();
				if (w[0] == "hold") {
					Host.Finger(at.Value, TouchPhase.Stationary);
					Frames(Number(w[2]));
				}
				Host.Lift();
				// After the lift, a tap runs half a second of frames and a hold runs one frame.
				Frames(w[0] == "tap" ? 0.5f : Time.deltaTime);
				return "";
			case "tilt/4":
				Host.Tilt(new Vector3(Number(w[1]), Number(w[2]), 0));
				Frames(Number(w[3]));
				// The tilt goes back to zero and one more frame runs, so no tilt carries into the
				// next command.
				Host.Tilt(Vector3.zero);
				Frames(Time.deltaTime);
				return "";
			case "wait/2":
				Frames(Number(w[1]));
				return "";
			case "show/1":
				return Show();
			}
			return "unknown command: " + line + " (tap NAME, hold NAME SECONDS, tilt X Y SECONDS, wait SECONDS, show)";
		}

		static bool OnScreen (Vector3 world) {
			Vector3 p = Camera.main.WorldToScreenPoint(world);
			return p.x >= 0 && p.x <= UnityEngine.Screen.width && p.y >= 0 && p.y <= UnityEngine.Screen.height;
		}

		// where on the screen the button named so shows, the one nearest the camera first
		static Vector3? Spot (string name) {
			Collider2D best = null;
			foreach (Collider2D c in UnityEngine.Object.FindObjectsOfType<Collider2D>())
				if (c.name == name && c.enabled && OnScreen(c.transform.position) && (best == null || c.transform.position.z < best.transform.position.z))
					best = c;
			if (best == null) return null;
			return Camera.main.WorldToScreenPoint(best.transform.position);
		}

		// what the screen shows, in text
		public static string Show () {
			StringBuilder s = new StringBuilder();
			foreach (GUIText g in UnityEngine.Object.FindObjectsOfType<GUIText>())
				if (!string.IsNullOrEmpty(g.text)) s.Append(g.name + ": " + g.text + "\n");
			Transform buble = Camera.main.GetComponent<Control2D>().buble;
			// Texts under the buble are listed only while its Buble clip plays, so a finished
			// message drops out even though its text stays set.
			foreach (TextMesh t in UnityEngine.Object.FindObjectsOfType<TextMesh>())
				if (!string.IsNullOrEmpty(t.text) && OnScreen(t.transform.position) && (t.transform.parent != buble || buble.animation.IsPlaying("Buble")))
					s.Append(t.name + ": " + t.text + "\n");
			List<string> buttons = new List<string>();
			// Only names starting with B count, and each name is listed once, so ButtonCancel,
			// present in two dialogs, appears a single time.
			foreach (Collider2D c in UnityEngine.Object.FindObjectsOfType<Collider2D>())
				if (c.name.StartsWith("B") && c.enabled && OnScreen(c.transform.position) && !buttons.Contains(c.name)) buttons.Add(c.name);
			s.Append("buttons: " + string.Join(", ", buttons) + "\n");
			MainControl main = Camera.main.GetComponent<MainControl>();
			// A dialog counts as open when its local position equals zero, where PanelOn leaves
			// it; closed dialogs rest at y 20.
			foreach (Transform d in new Transform[] { main.createMazeDialog, main.settingsDialog, main.deathDialog, main.questionDialog, main.finalDialog })
				if (d.localPosition == Vector3.zero) s.Append("dialog: " + d.name + "\n");
			int stars = 0;
			// Stars are counted by being on screen: they wait at y 40 and their clips bring them
			// to y 2.
			foreach (Animation star in new Animation[] { main.star1, main.star2, main.star3 })
				if (OnScreen(star.transform.position)) stars++;
			if (stars > 0) s.Append("stars: " + stars + "\n");
			List<string> sounds = new List<string>();
			foreach (AudioSource a in UnityEngine.Object.FindObjectsOfType<AudioSource>())
				if (a.isPlaying) sounds.Add(a.name);
			if (sounds.Count > 0) s.Append("sounds" + (AudioListener.volume == 0 ? " (muted)" : "") + ": " + string.Join(", ", sounds) + "\n");
			// The maze text comes last, and trailing newlines are trimmed so the answer ends on
			// its last line.
			return s.Append(Maze()).ToString().TrimEnd('\n');
		}

		// the maze in characters: # walls, P the player, Z zombies, $ gold, a ammo, f flares, k the key, . marks, E the exit
		static string Maze () {
			Control2D ctrl = Camera.main.GetComponent<Control2D>();
			int n = ctrl.mazeSize;
			// In the menu, with Control2D disabled or no player yet, nothing is drawn.
			if (!ctrl.enabled || ctrl.player == null) return "";
			// The grid is 2n+1 square: odd indices are cells and even ones the lines between them,
			// where walls and corners go; for n 4 it is 9 by 9.
			char[,] grid = new char[2 * n + 1, 2 * n + 1];
			for (int y = 0; y <= 2 * n; y++)
				for (int x = 0; x <= 2 * n; x++) grid[x, y] = ' ';
			foreach (Collider2D c in UnityEngine.Object.FindObjectsOfType<Collider2D>())
				if (c.gameObject.layer == Scene.Walls && c.enabled) Put(grid, n, c.transform.position, '#');
			// Corner points, with both indices even, turn to # when any wall segment touches them,
			// which joins the segments into lines.
			for (int y = 0; y <= 2 * n; y += 2)
				for (int x = 0; x <= 2 * n; x += 2)
					if ((x > 0 && grid[x - 1, y] == '#') || (x < 2 * n && grid[x + 1, y] == '#') || (y > 0 && grid[x, y - 1] == '#') || (y < 2 * n && grid[x, y + 1] == '#'))
						grid[x, y] = '#';
			// Names match as prefixes, so clones and ItemGold1 count too, ItemGold1 showing as $;
			// a later object in the same cell overwrites the earlier mark.
			string[] names = { "ExitCell", "Mark", "ItemGold", "ItemAmmo", "ItemRocket", "ItemKey", "Zombie" };
			string marks = "E.$afkZ";
			foreach (Renderer r in UnityEngine.Object.FindObjectsOfType<Renderer>())
				for (int i = 0; i < names.Length; i++)
					if (r.enabled && r.name.StartsWith(names[i])) Put(grid, n, r.transform.position, marks[i]);
			// Enemy-tagged objects are drawn after the renderers and the player last, so P shows
			// over anything sharing its cell.
			foreach (GameObject z in GameObject.FindGameObjectsWithTag("Enemy")) Put(grid, n, z.transform.position, 'Z');
			Vector2 cell = Put(grid, n, ctrl.player.position, 'P');
			StringBuilder s = new StringBuilder(string.Format("maze {0}x{0}: the player in cell ({1}, {2}) at {3}\n", n, cell.x, cell.y, (Vector2)ctrl.player.position));
			for (int y = 2 * n; y >= 0; y--) {
				for (int x = 0; x <= 2 * n; x++) s.Append(grid[x, y]);
				s.Append('\n');
			}
			return s.ToString();
		}

		// the maze stands centred on the origin, a cell a unit: walls stand between the cells; returns the cell
		static Vector2 Put (char[,] grid, int n, Vector3 world, char c) {
			// Shifting by n/2 puts the maze's corner at 0. A wall on a cell's right side, at u =
			// i+1, doubles and rounds to the even column 2i+2; other things take the odd index of
			// their cell. With n 4, a zombie at (0.3, -1.2) gives u 2.3, v 0.8, grid (5, 1) and
			// cell (2, 0).
			float u = world.x + n * 0.5f, v = world.y + n * 0.5f;
			int x = c == '#' ? Mathf.RoundToInt(u * 2) : 2 * (int)Math.Floor(u) + 1, y = c == '#' ? Mathf.RoundToInt(v * 2) : 2 * (int)Math.Floor(v) + 1;
			// Points outside the grid are not drawn, but a cell is still returned.
			if (x >= 0 && y >= 0 && x <= 2 * n && y <= 2 * n) grid[x, y] = c;
			return new Vector2((x - 1) / 2, (y - 1) / 2);
		}
	}
}
