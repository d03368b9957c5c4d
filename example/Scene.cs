// The game's scene and prefabs, built in code as Unity's scene files would hold them. The art is blank:
// named sprites, materials and clips with no pixels or sound.
using System.IO;
using UnityEngine;

namespace Example {

	/// <summary>
	/// Builds every object the game scripts expect and wires each script's fields as a scene would,
	/// so Program can drive the game; Build makes the 2D game and Build3d the 3D maze, each
	/// starting with Host.Reset.
	/// </summary>
	public static class Scene {
		/// <summary>
		/// These numbers must match the names table in LayerMask (8 Walls, 9 Controls, 10 Player,
		/// 11 Enemy), since Bullet builds its ray mask from names there and Program.Maze checks the
		/// Walls number.
		/// </summary>
		public const int Walls = 8, Controls = 9, PlayerLayer = 10, EnemyLayer = 11;

		/// <summary>
		/// Parenting comes before the position, so x and y are local to the parent; z is always 0.
		/// </summary>
		public static GameObject Make (string name, Transform parent, float x, float y, string tag = "Untagged", int layer = 0) {
			GameObject go = new GameObject(name);
			go.tag = tag;
			go.layer = layer;
			go.transform.parent = parent;
			go.transform.localPosition = new Vector3(x, y, 0);
			return go;
		}

		/// <summary>
		/// A prefab is a root object, tagged MazePart unless told otherwise, and handed to
		/// Host.Prefab.
		/// </summary>
		static GameObject Prefab (string name, string tag = "MazePart", int layer = 0) {
			GameObject go = Make(name, null, 0, 0, tag, layer);
			Host.Prefab(go);
			return go;
		}

		static BoxCollider2D Box (GameObject go, float w, float h, bool trigger = false) {
			BoxCollider2D box = go.AddComponent<BoxCollider2D>();
			box.size = new Vector2(w, h);
			box.isTrigger = trigger;
			return box;
		}

		static SpriteRenderer Sprite (GameObject go) {
			SpriteRenderer r = go.AddComponent<SpriteRenderer>();
			r.sprite = new Sprite { name = go.name };
			return r;
		}

		/// <summary>
		/// end, when given, is the local position stored on the clip, which Dialog and the stars
		/// use for where their object rests; evt adds one event calling the method of that name.
		/// </summary>
		static AnimationClip Clip (string name, float length, Vector3? end = null, string evt = null) {
			AnimationClip clip = new AnimationClip { length = length, localPosition = end };
			if (evt != null) clip.AddEvent(new AnimationEvent { functionName = evt });
			clip.name = name;
			return clip;
		}

		/// <summary>
		/// Each clip is added under its own name, so a Play by that name finds it; auto sets
		/// playAutomatically.
		/// </summary>
		static Animation Anim (GameObject go, bool auto, params AnimationClip[] clips) {
			Animation a = go.AddComponent<Animation>();
			a.playAutomatically = auto;
			foreach (AnimationClip c in clips) a.AddClip(c, c.name);
			return a;
		}

		static TextMesh Text (string name, Transform parent, float x, float y, string tag = "Untagged") {
			return Make(name, parent, x, y, tag).AddComponent<TextMesh>();
		}

		/// <summary>
		/// Every button gets a 1.4 by 0.9 box collider, which is what Program.Spot and Show look
		/// for by name, plus its press clip and ButtonOff.
		/// </summary>
		static GameObject Button (string name, Transform parent, float x, float y, string tag = "Untagged", string clip = "SimpleButton", int layer = 0) {
			GameObject b = Make(name, parent, x, y, tag, layer);
			Box(b, 1.4f, 0.9f);
			Sprite(b);
			Anim(b, false, Clip(clip, 0.1f), Clip("ButtonOff", 0.1f));
			return b;
		}

		/// <summary>
		/// The clip bears the object's name and lasts length seconds, 1 by default.
		/// </summary>
		static AudioSource Sound (string name, Transform parent, bool loop = false, float length = 1) {
			AudioSource s = Make(name, parent, 0, 0).AddComponent<AudioSource>();
			s.clip = new AudioClip { name = name, length = length };
			s.loop = loop;
			return s;
		}

		// a dialog under the camera: PanelOn brings it to the centre, PanelOff takes it away and ends in IfClose
		static Transform Dialog (string name, Transform cam, bool final = false) {
			// It starts at y 20 under the camera, off screen; PanelOn ends at local zero, which
			// Program.Show reads as open, and PanelOff returns it to y 20.
			GameObject d = Make(name, cam, 0, 20);
			d.AddComponent<Panel>().isFinalPanel = final;
			Anim(d, false, Clip("PanelOn", 0.1f, Vector3.zero), Clip("PanelOff", 0.1f, new Vector3(0, 20, 0), "IfClose"));
			return d.transform;
		}

		/// <summary>
		/// The down button sits on the left at x -2.5 and the up button on the right at 2.5, both
		/// tagged GameControl.
		/// </summary>
		static void Row (string up, string down, Transform dialog, float y) {
			Button(down, dialog, -2.5f, y, "GameControl");
			Button(up, dialog, 2.5f, y, "GameControl");
		}

		/// <summary>
		/// The text is an embedded resource named exactly as given; GetManifestResourceStream gives
		/// null for an unknown name, and the StreamReader constructor then throws
		/// ArgumentNullException.
		/// </summary>
		public static TextAsset Language (string name) {
			using (StreamReader r = new StreamReader(typeof(Scene).Assembly.GetManifestResourceStream(name)))
				return new TextAsset(r.ReadToEnd()) { name = name };
		}

		// one cell of the maze: a wall on each named side, each a collider with a mesh
		static GameObject Cell (string name, bool right, bool left, bool up, bool down) {
			// Walls go on layer Walls, where Bullet's ray and Program.Maze find them, and all
			// walls of one cell share one quad mesh.
			GameObject cell = Prefab(name);
			Mesh quad = new Mesh { name = "Wall", vertices = new Vector3[] { new Vector3(-0.5f, -0.5f, 0), new Vector3(-0.5f, 0.5f, 0), new Vector3(0.5f, 0.5f, 0), new Vector3(0.5f, -0.5f, 0) }, triangles = new int[] { 0, 1, 2, 0, 2, 3 } };
			// Each row is x, y, width and height for right, left, up and down, the order of has;
			// walls are 1.1 long and 0.1 thick, so neighbours overlap at the corners.
			float[,] sides = { { 0.5f, 0, 0.1f, 1.1f }, { -0.5f, 0, 0.1f, 1.1f }, { 0, 0.5f, 1.1f, 0.1f }, { 0, -0.5f, 1.1f, 0.1f } };
			bool[] has = { right, left, up, down };
			for (int i = 0; i < 4; i++) {
				if (!has[i]) continue;
				GameObject wall = Make("Wall", cell.transform, sides[i, 0], sides[i, 1], "Untagged", Walls);
				Box(wall, sides[i, 2], sides[i, 3]);
				wall.AddComponent<MeshFilter>().mesh = quad;
				wall.AddComponent<MeshRenderer>();
			}
			return cell;
		}

		/// <summary>
		/// Items are 0.5 by 0.5 triggers, so the player passes through them and Player's
		/// OnTriggerEnter2D hands each one to Control2D.
		/// </summary>
		static GameObject Item (string name) {
			GameObject item = Prefab(name);
			Sprite(item);
			Box(item, 0.5f, 0.5f, true);
			item.AddComponent<ParticleSystem>();
			return item;
		}

		/// <summary>
		/// The player prefab is tagged Player on layer 10, with drag 10 and a 0.5 box; its Bullet
		/// and ShootEffect children sit at y -0.4, in front of a sprite that faces down.
		/// </summary>
		static Transform Player () {
			GameObject p = Prefab("Player", "Player", PlayerLayer);
			Sprite(p);
			p.AddComponent<Rigidbody2D>().drag = 10;
			Box(p, 0.5f, 0.5f);
			Anim(p, false, Clip("PlayerWalk", 0.5f), Clip("PlayerShoot", 0.2f));
			p.AddComponent<global::Player>();
			GameObject blood = Prefab("Blood", "Blood");
			Sprite(blood);
			// Blood is its own prefab, given to the bullet to instantiate on a zombie hit, with
			// KillMe's delay set to 10.
			blood.AddComponent<KillMe>().delay = 10;
			GameObject bullet = Make("Bullet", p.transform, 0, -0.4f, "Bullet");
			Sprite(bullet);
			Bullet b = bullet.AddComponent<Bullet>();
			b.speed = 10;
			b.blood = blood.transform;
			// The bullet starts disabled, so its FixedUpdate does not move it while it hangs under
			// the player.
			b.enabled = false;
			Make("ShootEffect", p.transform, 0, -0.4f, "Shoot").AddComponent<ParticleSystem>();
			return p.transform;
		}

		static Transform Zombie () {
			// The Enemy tag matters: Bullet destroys only colliders tagged Enemy, and Program.Maze
			// draws Enemy-tagged objects as Z.
			GameObject z = Prefab("Zombie", "Enemy", EnemyLayer);
			z.AddComponent<Rigidbody2D>().drag = 10;
			Box(z, 0.5f, 0.5f);
			// Walking plays by itself; the attack clip fires an Attack event.
			Anim(z, true, Clip("ZombieWalk", 0.5f), Clip("ZombieAttack", 0.4f, null, "Attack"));
			Enemy e = z.AddComponent<Enemy>();
			e.speed = 10;
			e.agressiveSpeed = 25;
			e.attackDistance = 0.7f;
			e.checkTime = 0.5f;
			e.zombieAttack = new AudioClip { name = "ZombieAttack" };
			e.zombieNormal = new AudioClip { name = "ZombieNormal" };
			e.au = z.AddComponent<AudioSource>();
			e.handRenderer = Sprite(Make("Hand", z.transform, 0, -0.2f));
			e.headRenderer = Sprite(Make("Head", z.transform, 0, 0));
			e.handSprites = new Sprite[] { new Sprite { name = "Hand1" }, new Sprite { name = "Hand2" } };
			e.headSprites = new Sprite[] { new Sprite { name = "Head1" }, new Sprite { name = "Head2" } };
			return z.transform;
		}

		// the game's scene: the main camera with the game's scripts, the menu, the dialogs, the controls and the prefabs
		public static Camera Build () {
			Host.Reset();
			// The camera sits at z -10 and carries MazeGenerator2d, MainControl, Control2D and
			// Localizer, so scripts reach them through Camera.main; Control2D starts disabled, and
			// while it is, Program.Maze draws nothing.
			GameObject camObj = Make("Main Camera", null, 0, 0, "MainCamera");
			camObj.transform.position = new Vector3(0, 0, -10);
			Camera cam = camObj.AddComponent<Camera>();
			Transform c = camObj.transform;
			MazeGenerator2d gen = camObj.AddComponent<MazeGenerator2d>();
			MainControl main = camObj.AddComponent<MainControl>();
			main.mazeGenScript = gen;
			Control2D ctrl = camObj.AddComponent<Control2D>();
			ctrl.enabled = false;
			Localizer loc = camObj.AddComponent<Localizer>();
			gen.reverb = camObj.AddComponent<AudioReverbZone>();

			// Music is a looped 120 second clip; Click is shared by Control2D and MainControl.
			ctrl.music = Sound("Music", c, true, 120);
			ctrl.ambient = Sound("Ambient", c, true);
			ctrl.running = Sound("Running", c, true);
			ctrl.fire = Sound("Fire", c);
			ctrl.noammo = Sound("NoAmmo", c);
			ctrl.playerDeadSound = Sound("PlayerDead", c, false, 2);
			ctrl.playerDeadMusic = Sound("PlayerDeadMusic", c, false, 10);
			ctrl.doorOpen = Sound("DoorOpen", c, false, 2);
			ctrl.doorClose = Sound("DoorClose", c, false, 2);
			ctrl.pickUpSound = Sound("PickUp", c);
			ctrl.clickSound = main.clickSound = Sound("Click", c, false, 0.2f);
			ctrl.cameraSmooth = 5;
			ctrl.speed = 30;

			// the menu
			Transform menu = main.menuGUI = Make("MenuGUI", c, 0, 0).transform;
			// The menu sits at local z 2, behind the dialogs at z 0, so Program.Spot prefers a
			// dialog's ButtonPlay over the menu's when both are on screen.
			menu.localPosition = new Vector3(0, 0, 2);
			string[] items = { "ButtonPlay", "ButtonSet", "ButtonSettings", "ButtonTop", "ButtonQuit" };
			// Five buttons from y 2.4 down in steps of 1.2: 2.4, 1.2, 0, -1.2 and -2.4.
			for (int i = 0; i < items.Length; i++) Button(items[i], menu, 0, 2.4f - i * 1.2f);
			main.promoScr = Make("Promo", menu, 0, 0).AddComponent<Promo>();
			main.menuParticles = gen.backEffect = Make("MenuParticles", c, 0, 0).AddComponent<ParticleSystem>();
			main.backSprite = gen.back = Sprite(Make("Back", c, 0, 0));
			GameObject loading = Make("Loading", c, 0, -4);
			gen.loadingLine = Make("LoadingLine", loading.transform, 0, 0).transform;
			loc.ldg = Text("LoadingText", loading.transform, 0, 0.5f);
			// The loading bar is built and wired to the generator and Localizer, then hidden.
			loading.SetActive(false);
			loc.defaultLang = Language("English");
			// English is the default and the first entry in langs; both names must be embedded
			// resources, or Language throws.
			loc.langs = new TextAsset[] { loc.defaultLang, Language("Russian") };

			// the dialogs
			Transform set = main.createMazeDialog = Dialog("CreateMazeDialog", c);
			string[] rows = { "Size", "Zombie", "Flare", "Traces", "Key" };
			// Five rows from y 3 down by 1.2, each level with its text below: Size 3, Zombie 1.8,
			// Flare 0.6, Traces -0.6, Key -1.8.
			for (int i = 0; i < rows.Length; i++) Row("Btn" + rows[i] + "Up", "Btn" + rows[i] + "Dwn", set, 3 - i * 1.2f);
			main.sizeText = Text("SizeText", set, 0, 3);
			main.zombieText = Text("ZombieText", set, 0, 1.8f);
			main.flaresText = Text("FlaresText", set, 0, 0.6f);
			main.markText = Text("MarkText", set, 0, -0.6f);
			main.keyText = Text("KeyText", set, 0, -1.8f);
			Button("ButtonPlay", set, -1.5f, -3.6f, "GameControl");
			// ButtonCancel appears in both this dialog and the settings one; Program.Show lists
			// the name once.
			Button("ButtonCancel", set, 1.5f, -3.6f, "GameControl");

			Transform settings = main.settingsDialog = Dialog("SettingsDialog", c);
			rows = new string[] { "Run", "Ctrl", "Sound", "Lang" };
			for (int i = 0; i < rows.Length; i++) Row("Btn" + rows[i] + "Up", "Btn" + rows[i] + "Dwn", settings, 3 - i * 1.2f);
			main.runButtonText = Text("RunButtonText", settings, 0, 3);
			main.controlText = Text("ControlText", settings, 0, 1.8f);
			main.soundText = Text("SoundText", settings, 0, 0.6f);
			Button("ButtonCancel", settings, 0, -3.6f, "GameControl");

			main.deathDialog = Dialog("DeathDialog", c);
			main.questionDialog = Dialog("QuestionDialog", c);
			// The death and question dialogs get the same two buttons at the same spots.
			foreach (Transform d in new Transform[] { main.deathDialog, main.questionDialog }) {
				Button("ButtonReplay", d, -1.5f, -1);
				Button("ButtonMenu", d, 1.5f, -1);
			}
			// Only the final dialog sets isFinalPanel.
			Transform final = main.finalDialog = Dialog("FinalDialog", c, true);
			Button("ButtonNextLevel", final, 1.5f, -3);
			Button("ButtonMenu", final, -1.5f, -3);
			main.gCountText = Text("GoldLevelText", final, 0, 0.5f);
			main.gAllText = Text("GoldTotalText", final, 0, -0.7f);
			Animation[] stars = new Animation[3];
			for (int i = 0; i < 3; i++) {
				// Stars stand at x -1.5, 0 and 1.5, y 40, off screen; StarN ends at y 2 and Zero
				// takes the star back to 40, so Program.Show counts the stars that are shown.
				GameObject star = Make("Star" + (i + 1), final, i * 1.5f - 1.5f, 40);
				Sprite(star);
				stars[i] = Anim(star, false, Clip("Star" + (i + 1), 0.3f, new Vector3(i * 1.5f - 1.5f, 2, 0)), Clip("Zero", 0, new Vector3(i * 1.5f - 1.5f, 40, 0)));
			}
			main.star1 = stars[0];
			main.star2 = stars[1];
			main.star3 = stars[2];

			// the controls in the game, on layer 9, away until a maze is up
			ctrl.control = Make("Control", c, 0, -40).transform;
			// The direction buttons stand 1.1 from the group's centre and use the ButtonOn clip.
			Button("ButtonUp", ctrl.control, 0, 1.1f, "GameControl", "ButtonOn", Controls);
			Button("ButtonDown", ctrl.control, 0, -1.1f, "GameControl", "ButtonOn", Controls);
			Button("ButtonLeft", ctrl.control, -1.1f, 0, "GameControl", "ButtonOn", Controls);
			Button("ButtonRight", ctrl.control, 1.1f, 0, "GameControl", "ButtonOn", Controls);
			ctrl.actionBtnLeft = Make("ActionButtonsLeft", c, 0, -40).transform;
			ctrl.actionBtnRight = Make("ActionButtonsRight", c, 0, -40).transform;
			foreach (Transform side in new Transform[] { ctrl.actionBtnLeft, ctrl.actionBtnRight }) {
				// dir mirrors the mark button, at x 1.6 in the left group and -1.6 in the right;
				// shoot is at 0 and light at y 1.6 in both.
				float dir = side == ctrl.actionBtnLeft ? 1 : -1;
				// Each count text is a child of its button, 0.6 above it, with a tag such as
				// AmmoCountText; with two groups, every such tag is on two objects.
				Text("AmmoText", Button("ButtonShoot", side, 0, 0, "GameControl", "ShootButton", Controls).transform, 0, 0.6f, "AmmoCountText");
				Text("LightText", Button("ButtonLight", side, 0, 1.6f, "GameControl", "ShootButton", Controls).transform, 0, 0.6f, "LightCountText");
				Text("MarkCountText", Button("ButtonMark", side, dir * 1.6f, 0, "GameControl", "ShootButton", Controls).transform, 0, 0.6f, "MarkCountText");
			}
			ctrl.menuBtn = Make("MenuButton", c, 0, -40).transform;
			Button("ButtonOpenMenu", ctrl.menuBtn, 0, 0, "GameControl", "SimpleButton", Controls);
			// The buble at y 3.5 holds one text; its Buble clip lasts 2 seconds, and Program.Show
			// prints the text only while that clip plays.
			ctrl.buble = Make("Buble", c, 0, 3.5f).transform;
			Anim(ctrl.buble.gameObject, false, Clip("Buble", 2));
			Text("BubleText", ctrl.buble, 0, 0);
			main.controlGUI = Make("ControlGUI", c, 0, 0).transform;
			GameObject fps = Make("FPS", c, -8, 4.5f);
			fps.AddComponent<GUIText>();
			fps.AddComponent<FPSCounter>();

			// the maze parent and its materials
			GameObject maze = Make("Maze", null, 0, 0, "Maze");
			maze.AddComponent<MeshFilter>();
			maze.AddComponent<MeshRenderer>();
			maze.AddComponent<CombineMeshes>();
			gen.mazeParent = maze.transform;
			gen.wallsStone = new Material { name = "WallsStone" };
			gen.wallsWood = new Material { name = "WallsWood" };
			gen.wallsSand = new Material { name = "WallsSand" };

			// the prefabs
			gen.noWallsCell = Cell("NoWallsCell", false, false, false, false);
			gen.rightCell = Cell("RightCell", true, false, false, false);
			gen.leftCell = Cell("LeftCell", false, true, false, false);
			gen.upCell = Cell("UpCell", false, false, true, false);
			gen.downCell = Cell("DownCell", false, false, false, true);
			gen.rightLeftCell = Cell("RightLeftCell", true, true, false, false);
			gen.rightUpCell = Cell("RightUpCell", true, false, true, false);
			gen.rightDownCell = Cell("RightDownCell", true, false, false, true);
			gen.leftUpCell = Cell("LeftUpCell", false, true, true, false);
			gen.leftDownCell = Cell("LeftDownCell", false, true, false, true);
			gen.upDownCell = Cell("UpDownCell", false, false, true, true);
			gen.closedRightCell = Cell("ClosedRightCell", true, false, true, true);
			gen.closedLeftCell = Cell("ClosedLeftCell", false, true, true, true);
			gen.closedUpCell = Cell("ClosedUpCell", true, true, true, false);
			gen.closedDownCell = Cell("ClosedDownCell", true, true, false, true);
			GameObject[] doors = new GameObject[6];
			string[] doorNames = { "EnterCellStone", "EnterCellWood", "EnterCellSand", "ExitCellStone", "ExitCellWood", "ExitCellSand" };
			// The six doors are sprites only, with no collider.
			for (int i = 0; i < 6; i++) Sprite(doors[i] = Prefab(doorNames[i]));
			gen.enterCellStone = doors[0];
			gen.enterCellWood = doors[1];
			gen.enterCellSand = doors[2];
			gen.exitCellStone = doors[3];
			gen.exitCellWood = doors[4];
			gen.exitCellSand = doors[5];
			gen.torchPrefab = Prefab("Torch");
			Sprite(gen.torchPrefab);
			// ItemGold1 starts with ItemGold, so Program.Maze draws it as $ too.
			gen.itemPrefabs = new GameObject[] { Item("ItemGold"), Item("ItemGold1"), Item("ItemAmmo"), Item("ItemRocket") };
			gen.keyPrefab = Item("ItemKey");
			ctrl.playerPrefab = Player();
			gen.zombie = Zombie();
			// The flare is tagged Untagged rather than MazePart, and plays its 4 second Flare clip
			// on its own, ending in a kill event.
			GameObject flare = Prefab("Flare", "Untagged");
			Sprite(flare);
			flare.AddComponent<KillByAnim>();
			Anim(flare, true, Clip("Flare", 4, null, "kill"));
			ctrl.lightRocket = flare.transform;
			GameObject mark = Prefab("Mark");
			Sprite(mark);
			ctrl.mark = mark.transform;
			GameObject fly = Prefab("FlyText", "Untagged");
			fly.AddComponent<TextMesh>();
			fly.AddComponent<FlyText>();
			ctrl.flyTextPrefab = fly.transform;
			return cam;
		}

		// the 3D maze's own scene: the generator with its prefabs and the maze parent
		public static MazeGenerator3d2 Build3d (int size) {
			// The 3D maze is a scene of its own; its prefabs are bare objects, so Program.Maze3d
			// counts walls by name and lists the rest by name and scale.
			Host.Reset();
			GameObject gen = Make("MazeGenerator", null, 0, 0);
			MazeGenerator3d2 maze = gen.AddComponent<MazeGenerator3d2>();
			maze.size = size;
			maze.randomize = true;
			maze.wallX = Prefab("WallX");
			maze.wallY = Prefab("WallY");
			maze.wallZ = Prefab("WallZ");
			maze.startPrefab = Prefab("Start", "Untagged");
			maze.endPrefab = Prefab("End", "Untagged");
			maze.coreCube = Prefab("CoreCube", "Untagged").transform;
			maze.glass = Prefab("Glass", "Untagged").transform;
			maze.mazeParent = Make("Maze", null, 0, 0).transform;
			return maze;
		}
	}
}
