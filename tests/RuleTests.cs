using System.Collections.Generic;
using System.Threading.Tasks;
using Example;
using UnityEngine;
using Xunit;

// the rules that the jobs rest on
public class RuleTests {
	static readonly Vector2[] directions = { Vector2.right, -Vector2.right, Vector2.up, -Vector2.up };

	static void Taps (string button, int count) {
		for (int i = 0; i < count; i++) Game.Run("tap " + button);
	}

	[Fact]
	public void CreateMazeDialogKeepsItsBounds () {
		Game.Start();
		Game.Run("tap ButtonSet", "tap BtnSizeDwn", "tap BtnZombieDwn", "tap BtnFlareDwn");
		Taps("BtnTracesDwn", 4);
		Assert.Contains("SizeText: 6\nZombieText: 0\nFlaresText: 0\nMarkText: 0\nKeyText: Yes", Program.Show());
		Taps("BtnSizeUp", 28);
		Taps("BtnZombieUp", 26);
		Taps("BtnFlareUp", 21);
		Taps("BtnTracesUp", 41);
		Game.Run("tap BtnKeyDwn");
		Assert.Contains("SizeText: 60\nZombieText: 25\nFlaresText: 20\nMarkText: 40\nKeyText: No", Program.Show());
	}

	[Fact]
	public void CampaignMazesGrowWithTheProgressLevel () {
		int[,] levels = { { 2, 6, 0, 0 }, { 3, 8, 1, 1 }, { 10, 10, 2, 3 }, { 135, 60, 13, 19 } };
		for (int i = 0; i < levels.GetLength(0); i++) {
			Game.Start();
			PlayerPrefs.SetInt("ProgressLevel", levels[i, 0]);
			Game.Play("tap ButtonPlay");
			Assert.Equal(levels[i, 1], Game.Ctrl.mazeSize);
			Assert.InRange(GameObject.FindGameObjectsWithTag("Enemy").Length, levels[i, 2], levels[i, 3]);
		}
	}

	[Fact]
	public async Task MazeReachesEveryCellWithItemsKeyAndZombiesInPlace () {
		Game.Start();
		Game.Run("tap ButtonSet", "tap BtnSizeUp", "tap BtnSizeUp");
		Taps("BtnZombieUp", 5);
		Game.PlayWithKey("tap ButtonPlay");
		Vector2 start = Game.Player.position;
		HashSet<Vector2> reached = new HashSet<Vector2> { start };
		Queue<Vector2> next = new Queue<Vector2>(reached);
		while (next.Count > 0) {
			Vector2 cell = next.Dequeue();
			foreach (Vector2 d in directions)
				if (Game.Open(cell, d) && reached.Add(cell + d)) next.Enqueue(cell + d);
		}
		Assert.Equal(100, reached.Count);
		int items = 0;
		foreach (GameObject part in GameObject.FindGameObjectsWithTag("MazePart"))
			if (part.name.StartsWith("Item") && part.name != "ItemKey(Clone)") items++;
		Assert.InRange(items, 1, 5);
		Assert.Equal(items, Game.Main.itemsOnLevel);
		Vector2 key = GameObject.Find("ItemKey(Clone)").transform.position;
		Assert.Single(System.Array.FindAll(directions, d => Game.Open(key, d)));
		Assert.True(Vector2.Distance(key, start) > 5);
		GameObject[] zombies = GameObject.FindGameObjectsWithTag("Enemy");
		Assert.Equal(5, zombies.Length);
		foreach (GameObject z in zombies) Assert.True(Vector2.Distance(z.transform.position, start) > 5);
		// a maze too small for a spot 5 from the entrance still places its zombie
		Game.Start();
		Task small = Task.Run(() => { Game.Main.mazeGenScript.GenerateMaze(4, 1, true); Game.Play(); });
		Assert.Same(small, await Task.WhenAny(small, Task.Delay(5000)));
		Assert.Single(GameObject.FindGameObjectsWithTag("Enemy"));
	}

	static int Pick (int item) {
		int gold = Game.Ctrl.goldCollected;
		Game.Spawn(Camera.main.GetComponent<MazeGenerator2d>().itemPrefabs[item], Game.Player.position);
		Game.Run("wait 0.1");
		return Game.Ctrl.goldCollected - gold;
	}

	static int[] Points (int die, int each) {
		int[] points = new int[die];
		for (int i = 0; i < die; i++) points[i] = (i + 1) * each;
		return points;
	}

	[Fact]
	public void GoldAndAmmoRules () {
		// a 6x6 maze with no key and three marks: 18 a die's point, halved for the marks
		Game.Start();
		Game.Play("tap ButtonSet", "tap BtnKeyUp", "tap ButtonPlay");
		Assert.Contains(Pick(0), Points(6, 9));
		Assert.Contains(Pick(2), Points(4, 9));
		Assert.Equal(6, Game.Ctrl.ammoCount);
		Game.Run("tap ButtonShoot");
		Assert.Equal(0, Pick(2));
		Assert.Equal(6, Game.Ctrl.ammoCount);
		// 10x10: 50 a point, twice for eight zombies, half again when a key is needed, halved for the marks
		Game.Start();
		Game.Run("tap ButtonSet", "tap BtnSizeUp", "tap BtnSizeUp");
		Taps("BtnZombieUp", 8);
		Game.Play("tap ButtonPlay");
		Assert.Contains(Pick(1), Points(6, GameObject.Find("ItemKey(Clone)") != null ? 75 : 50));
	}

	[Fact]
	public void FinalDialogDotsThousandsAndCountsStars () {
		Game.Start();
		Game.Play("tap ButtonPlay");
		PlayerPrefs.SetInt("Gold", 1234567);
		Game.Ctrl.goldCollected = 1500;
		Game.Finish();
		Assert.Contains("GoldLevelText: 1.500$\nGoldTotalText: 1.236.067$", Program.Show());
		Assert.Contains("stars: 1", Program.Show());
		// a third of the items or less gives one star, two thirds or less two, more three
		Game.Main.itemsOnLevel = 3;
		for (int items = 1; items <= 3; items++) {
			foreach (Animation star in new[] { Game.Main.star1, Game.Main.star2, Game.Main.star3 }) star.Play("Zero");
			Game.Main.OpenFinalDialog(items);
			Game.Run("wait 1");
			Assert.Contains("stars: " + items, Program.Show());
		}
	}

	[Fact]
	public void SoundPrefOffMutesTheGame () {
		Scene.Build();
		PlayerPrefs.SetInt("Language", 0);
		PlayerPrefs.SetInt("Audio", 0);
		Host.Frame();
		Assert.Equal(0, AudioListener.volume);
	}

	[Fact]
	public void ZombieWandersSeesInLineAndMissesOutOfReach () {
		// the key keeps the exit shut while the player stands there
		Game.Start();
		Game.PlayWithKey("tap ButtonSet", "tap BtnZombieUp", "tap ButtonPlay");
		Transform zombie = GameObject.FindGameObjectWithTag("Enemy").transform;
		Vector3 from = zombie.position;
		float farthest = 0;
		for (int i = 0; i < 150; i++) {
			Host.Frame();
			farthest = System.Math.Max(farthest, Vector2.Distance(from, zombie.position));
		}
		Assert.True(farthest > 0.8f);
		// an attack that ends with the player gone out of reach does nothing
		zombie.position = Game.Player.position + new Vector3(0.15f, 0, 0);
		for (int i = 0; i < 100 && !zombie.animation.IsPlaying("ZombieAttack"); i++) Host.Frame();
		Game.Player.position = Game.Ctrl.exitPos;
		Game.Run("wait 1");
		Assert.True(Game.Player.renderer.enabled);
		// a zombie held a cell away in an open line until it looks sees him, comes and kills him
		Vector2 exit = Game.Ctrl.exitPos;
		Game.Hold(zombie, exit + (Game.Open(exit, -Vector2.right) ? -Vector2.right : Vector2.up));
		Game.Run("wait 2");
		Assert.False(Game.Player.renderer.enabled);
	}
}
