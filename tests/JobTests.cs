using System.Globalization;
using System.Text.RegularExpressions;
using Example;
using GooglePlayGames;
using UnityEngine;
using Xunit;

// one test a job of shared/JOBS.md, played through the example's scene
public class JobTests {

	[Theory]
	[InlineData("C.UTF-8", "Sound on")]
	[InlineData("ru_RU.UTF-8", "Звук вкл")]
	public void OpenTheGame (string locale, string soundOn) {
		string shown = Game.Process(locale, "show\ntap ButtonSettings\nshow\n");
		Assert.Contains("buttons: ButtonPlay, ButtonSet, ButtonSettings, ButtonTop, ButtonQuit", shown);
		Assert.Contains("sounds: Music", shown);
		Assert.Contains("SoundText: " + soundOn, shown);
	}

	[Fact]
	public void OpenTheGameTwiceInALanguageNotBundled () {
		CultureInfo lang = CultureInfo.CurrentUICulture;
		CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
		try {
			Scene.Build();
			Host.Frame();
			Scene.Build();
			Host.Frame();
			Game.Run("tap ButtonPlay");
			Assert.Contains("LoadingText: Loading...", Program.Show());
		} finally {
			CultureInfo.CurrentUICulture = lang;
		}
	}

	[Fact]
	public void PlayTheCampaign () {
		Game.Start();
		Game.Play("tap ButtonPlay");
		Game.Run("wait 0.5");
		Assert.Equal(6, Game.Ctrl.mazeSize);
		Assert.Equal(new Vector2(-2.5f, 2.5f), (Vector2)Game.Player.position);
		Assert.InRange(Game.Main.itemsOnLevel, 1, 3);
		string shown = Program.Show();
		Assert.Contains("BubleText: Level 1", shown);
		Assert.Contains("AmmoText: 6", shown);
		Assert.Contains("MarkCountText: 2", shown);
	}

	[Fact]
	public void CreateAMazeByHand () {
		Game.Start();
		Game.Run("tap ButtonSet", "tap ButtonCancel", "wait 0.5");
		Assert.DoesNotContain("dialog:", Program.Show());
		Game.Run("tap ButtonSet", "tap BtnSizeUp", "tap BtnZombieUp", "tap BtnFlareUp", "tap BtnTracesDwn", "tap BtnKeyUp");
		Assert.Contains("SizeText: 8\nZombieText: 1\nFlaresText: 1\nMarkText: 2\nKeyText: No", Program.Show());
		Game.Play("tap ButtonPlay");
		Game.Run("wait 0.5");
		Assert.Equal(8, Game.Ctrl.mazeSize);
		Assert.Single(GameObject.FindGameObjectsWithTag("Enemy"));
		Assert.Null(GameObject.Find("ItemKey(Clone)"));
		Assert.Contains("LightText: 1\nMarkCountText: 2\nBubleText: Your level is created", Program.Show());
	}

	[Fact]
	public void Settings () {
		Game.Start();
		Game.Run("tap ButtonSettings", "tap BtnRunUp", "tap BtnCtrlDwn", "tap BtnSoundUp", "tap BtnLangUp");
		Assert.Equal(new[] { 1, 1, 0, 1 }, new[] { PlayerPrefs.GetInt("RunButtonSide"), PlayerPrefs.GetInt("ControlType"), PlayerPrefs.GetInt("Audio"), PlayerPrefs.GetInt("Language") });
		Assert.Equal(0, AudioListener.volume);
		Assert.Contains("RunButtonText: Слева\nControlText: Наклон\nSoundText: Звук выкл", Program.Show());
		Game.Run("tap BtnLangDwn");
		Assert.Equal("Sound off", Game.Text("SoundText"));
		Game.Run("tap BtnLangDwn", "tap ButtonCancel", "wait 0.5");
		Assert.Equal(1, PlayerPrefs.GetInt("Language"));
		Assert.DoesNotContain("dialog:", Program.Show());
		// tilt walks him now, with the shoot buttons on the right
		Game.Play("tap ButtonPlay");
		Assert.True(Game.Ctrl.actionBtnRight.gameObject.activeSelf);
		Vector3 start = Game.Player.position;
		Game.Run(Game.Open(start, Vector2.right) ? "tilt 1 0 0.5" : "tilt 0 -1 0.5");
		Assert.True(Vector2.Distance(start, Game.Player.position) > 0.8f);
	}

	[Fact]
	public void Walk () {
		Game.Start();
		Game.Play("tap ButtonPlay");
		Vector3 start = Game.Player.position;
		Game.Run("hold ButtonUp 0.5");
		Assert.InRange(Game.Player.position.y - start.y, 0.1f, 0.21f);
		Assert.Equal(180, Game.Player.eulerAngles.z, 0);
		Game.Run(Game.Open(start, Vector2.right) ? "hold ButtonRight 0.5" : "hold ButtonDown 0.5", "wait 1");
		Assert.True(Vector2.Distance(start, Game.Player.position) > 0.8f);
		Assert.True(Vector2.Distance(Camera.main.transform.position, Game.Player.position) < 0.3f);
	}

	[Fact]
	public void Shoot () {
		Game.Start();
		Game.Play("tap ButtonSet", "tap BtnZombieUp", "tap ButtonPlay");
		GameObject zombie = GameObject.FindGameObjectWithTag("Enemy");
		zombie.transform.position = Game.Player.position - new Vector3(0, 0.3f, 0);
		Game.Run("tap ButtonShoot");
		Assert.True(zombie == null);
		Assert.NotNull(GameObject.FindGameObjectWithTag("Blood"));
		Assert.Contains("AmmoText: 5", Program.Show());
		Game.Run("tap ButtonShoot", "tap ButtonShoot", "tap ButtonShoot", "tap ButtonShoot", "tap ButtonShoot");
		Assert.False(Game.Ctrl.noammo.isPlaying);
		Game.Run("tap ButtonShoot");
		Assert.Equal(0, Game.Ctrl.ammoCount);
		Assert.True(Game.Ctrl.noammo.isPlaying);
	}

	[Fact]
	public void Flare () {
		Game.Start();
		Game.Play("tap ButtonSet", "tap BtnFlareUp", "tap ButtonPlay");
		Game.Run("tap ButtonLight");
		Assert.Equal(0, Game.Ctrl.lightRocketCount);
		Assert.NotNull(GameObject.Find("Flare(Clone)"));
		Game.Run("tap ButtonLight");
		Assert.True(Game.Ctrl.noammo.isPlaying);
		Game.Run("wait 4");
		Assert.Null(GameObject.Find("Flare(Clone)"));
	}

	[Fact]
	public void Mark () {
		Game.Start();
		Game.Play("tap ButtonPlay");
		Game.Run("tap ButtonMark", "tap ButtonMark");
		Assert.Equal(1, Game.Ctrl.markCount);
		GameObject mark = GameObject.Find("Mark(Clone)");
		Assert.Equal((Vector2)Game.Player.position, (Vector2)mark.transform.position);
		Assert.Single(System.Array.FindAll(GameObject.FindGameObjectsWithTag("MazePart"), g => g.name == "Mark(Clone)"));
	}

	[Fact]
	public void PickUp () {
		Game.Start();
		Game.Play("tap ButtonPlay");
		GameObject[] items = Camera.main.GetComponent<MazeGenerator2d>().itemPrefabs;
		GameObject gold = Game.Spawn(items[0], Game.Player.position);
		Game.Run("wait 0.1");
		Assert.False(gold.GetComponent<Renderer>().enabled);
		Assert.True(Game.Ctrl.goldCollected > 0);
		Assert.Matches("FlyText\\(Clone\\): \\+" + Game.Ctrl.goldCollected + "\\$", Program.Show());
		Game.Spawn(items[3], Game.Player.position);
		Game.Run("wait 0.1");
		Assert.Equal(1, Game.Ctrl.lightRocketCount);
		Assert.Equal(2, Game.Ctrl.itemsCollected);
	}

	[Fact]
	public void ReachTheExit () {
		Game.Start();
		Game.PlayWithKey("tap ButtonPlay");
		Game.Run("wait 0.5");
		Game.Player.position = Game.Ctrl.exitPos;
		Game.Run("wait 1");
		Assert.Contains("BubleText: Find the key first", Program.Show());
		Game.Finish();
		Assert.Contains("GoldLevelText: 0$\nGoldTotalText: 0$", Program.Show());
		Assert.Contains("dialog: FinalDialog\nstars: 1", Program.Show());
		Assert.Equal(1, PlayerPrefs.GetInt("ProgressLevel"));
		Game.Play("tap ButtonNextLevel");
		Game.Run("wait 0.5");
		Assert.Contains("BubleText: Level 2", Program.Show());
		Game.Finish();
		Game.Run("tap ButtonMenu", "wait 0.5");
		Assert.False(Game.Ctrl.enabled);
		Assert.Contains("buttons: ButtonPlay,", Program.Show());
	}

	[Fact]
	public void Zombies () {
		Game.Start();
		Game.Play("tap ButtonSet", "tap BtnZombieUp", "tap ButtonPlay");
		Game.Hold(GameObject.FindGameObjectWithTag("Enemy").transform, Game.Player.position + new Vector3(0.15f, 0, 0));
		Game.Run("wait 1");
		Assert.False(Game.Player.renderer.enabled);
		Assert.Contains("BubleText: You are dead", Program.Show());
		Assert.Contains("dialog: DeathDialog", Program.Show());
		Game.Play("tap ButtonReplay");
		Assert.True(Game.Player.renderer.enabled);
		Assert.Single(GameObject.FindGameObjectsWithTag("Enemy"));
	}

	[Fact]
	public void Pause () {
		Game.Start();
		Game.Play("tap ButtonPlay");
		Vector3 start = Game.Player.position;
		Game.Run("tap ButtonOpenMenu", "hold ButtonRight 0.5", "hold ButtonDown 0.5");
		Assert.Contains("dialog: QuestionDialog", Program.Show());
		Assert.Equal(start, Game.Player.position);
		Game.Run("tap ButtonOpenMenu", "hold ButtonRight 0.5", "hold ButtonDown 0.5");
		Assert.DoesNotContain("dialog:", Program.Show());
		Assert.NotEqual(start, Game.Player.position);
		Game.Run("tap ButtonOpenMenu", "tap ButtonMenu", "wait 0.5");
		Assert.Contains("buttons: ButtonPlay,", Program.Show());
	}

	[Fact]
	public void TopPlayers () {
		Game.Start();
		Game.Run("tap ButtonTop");
		Assert.True(PlayGamesPlatform.Instance.IsAuthenticated());
	}

	[Fact]
	public void Quit () {
		Game.Start();
		Game.Run("tap ButtonTop", "tap ButtonQuit");
		Assert.True(Host.quitting);
		Assert.False(PlayGamesPlatform.Instance.IsAuthenticated());
	}

	[Fact]
	public void FpsCounter () {
		Game.Start();
		Game.Run("wait 0.6");
		Assert.Matches("^FPS: [0-9]+ fps\n", Program.Show());
	}

	[Fact]
	public void EffectsEnd () {
		Game.Start();
		Game.Play("tap ButtonPlay");
		Game.Spawn(Camera.main.GetComponent<MazeGenerator2d>().itemPrefabs[0], Game.Player.position);
		GameObject blood = Game.Spawn(Game.Player.GetComponentInChildren<Bullet>().blood.gameObject, Vector3.zero);
		Game.Run("wait 1");
		Assert.NotNull(GameObject.Find("FlyText(Clone)"));
		Game.Run("wait 1");
		Assert.Null(GameObject.Find("FlyText(Clone)"));
		Assert.True(blood != null);
		Game.Run("wait 8.5");
		Assert.True(blood == null);
	}

	[Fact]
	public void Maze3d () {
		string small = Program.Maze3d(4), large = Program.Maze3d(6);
		Assert.Contains("CoreCube(Clone) scale (2.2, 2.2, 2.2)", small);
		Assert.Equal(4, Regex.Matches(large, "Glass").Count);
		Assert.Matches("[0-9]+ WallX\\(Clone\\)\n *[0-9]+ WallY\\(Clone\\)\n *[0-9]+ WallZ", large);
		Assert.NotEqual(small.Substring(small.IndexOf(" Wall") - 4), large.Substring(large.IndexOf(" Wall") - 4));
	}
}
