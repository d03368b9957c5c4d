/*
 * Runs the menu and dialog flow of the maze game. Update turns taps into collider hits while a
 * menu or a setup dialog is open, and passes each hit's name to WaitAndRun, which waits briefly
 * and then dispatches on that name. The menu and setDialog flags decide which taps Update handles.
 * The dialog methods and WaitAndRun flip these flags, and WaitAndRun sometimes reschedules itself
 * so a closing panel can animate first. PlayGame clears the previous maze and generates a new one,
 * either from the setup dialog's values or from a size and zombie count chosen by saved progress.
 */
using UnityEngine;
using System.Collections;

public class MainControl : MonoBehaviour {

	public Promo promoScr;

	public ParticleSystem menuParticles;
	
	/// <summary>
	/// While set, Update raycasts for main-menu buttons. Dialog openers and result dialogs set it;
	/// OpenQuestionDialog toggles it.
	/// </summary>
	private bool menu = true;
	
	public MazeGenerator2d mazeGenScript;

	public Transform menuGUI;
	public Transform controlGUI;
	
	public Transform finalDialog;
	public Transform createMazeDialog;
	public Transform settingsDialog;
	public Transform deathDialog;
	public Transform questionDialog;	
	
	public TextMesh gCountText;
	public TextMesh gAllText;
	
	public SpriteRenderer backSprite;

	public Animation star1;
	public Animation star2;
	public Animation star3;
	
	private int ammoCount;
	
	[System.NonSerialized]
	public int zombiesOnLevel;
	
	/// <summary>
	/// Not assigned in this class. OpenFinalDialog divides the collected item count by it to award
	/// stars.
	/// </summary>
	[System.NonSerialized]
	public int itemsOnLevel;
	
	public AudioSource clickSound;
	
	public TextMesh sizeText;
	/// <summary>
	/// Side length for a hand-made maze. The setup buttons keep it even and between 6 and 60.
	/// </summary>
	private int mazeSizeSet;
	
	public TextMesh zombieText;
	/// <summary>
	/// Kept between 0 and 25 by the setup buttons. Flares stay in 0 to 20 and marks in 0 to 40.
	/// </summary>
	private int zombieCountSet;
	
	public TextMesh flaresText;
	private int flaresCountSet;

	public TextMesh markText;
	private int markCountSet;

	public TextMesh keyText;
	private bool keySet;
	
	/// <summary>
	/// True while the maze setup or settings dialog is open. Update then reacts only to colliders
	/// tagged GameControl.
	/// </summary>
	private bool setDialog;
	
	/// <summary>
	/// Set when play starts from the setup dialog. PlayGame uses it to choose the dialog's values
	/// over progress-based ones, and the start notice uses it to pick the hand-made bubble.
	/// </summary>
	private bool handMade;
	
	public TextMesh runButtonText;
	/// <summary>
	/// True is stored as RunButtonSide 0. In the same way, controlButtons true is ControlType 0
	/// (buttons) and false is 1 (tilt).
	/// </summary>
	private bool runButtonRight;
	
	public TextMesh controlText;
	private bool controlButtons;
	
	public TextMesh soundText;
	private bool soundOn;

	// Use this for initialization
	void Awake () {
		// The first launch stores sound as on. A stored 0 mutes the whole listener before the
		// music starts.
		if(!PlayerPrefs.HasKey("Audio")) {
			PlayerPrefs.SetInt("Audio", 1);
		} else {
			if(PlayerPrefs.GetInt("Audio") == 0) {
				AudioListener.volume = 0;
			}
		}
		
		//play background music
		GetComponent<Control2D>().music.Play();
		
	}

	// Update is called once per frame
	void Update () {
		// when game was on in main menu - check taps on buttons
		if(menu) {
			// Any tap on a collider schedules WaitAndRun with its name. The press animation and
			// click sound play only for colliders that have an Animation and are not tagged
			// GameControl.
			if(Input.GetMouseButtonDown(0)) {
				// A raycast with a zero direction tests just the world point under the tap,
				// converted from screen space by the main camera.
				RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
				if(hit.collider != null) {
					//run animation
					if(hit.collider.animation != null) {
						if(hit.collider.tag != "GameControl") {
							hit.collider.animation.Play("SimpleButton");
							clickSound.Play();
						}
					}
					StartCoroutine(WaitAndRun(hit.collider.name));
				}
			}
		}
		
		//if settings dialog is opened and player tap the screen - detect where in ortho camera projection he tapped and check buttons
		else if(setDialog) {
			// In dialog mode only GameControl-tagged colliders respond, and they animate here
			// instead of in the menu branch.
			if(Input.GetMouseButtonDown(0)) {
				RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
				if(hit.collider != null) {
					if(hit.collider.tag == "GameControl") {
						if(hit.collider.animation != null) {
							hit.collider.animation.Play("SimpleButton");
							clickSound.Play();
						}
						// Dialog names such as ButtonPlay or ButtonCancel are handled by
						// WaitAndRun. The arrow names below match no WaitAndRun branch, so only
						// this switch acts on them, without delay.
						StartCoroutine(WaitAndRun(hit.collider.name));
						switch(hit.collider.name) {
						case "BtnSizeUp":
							//sertain size of the maze, for example 6x6, 8x8
							//to avoid maze of 7x9 sides always increments with step 2
							if(mazeSizeSet <= 58) {
								mazeSizeSet += 2;
							}
							SetDialogUpdate();
							break;
						case "BtnSizeDwn":
							// Stops at 6, which is also the value the dialog opens with.
							if(mazeSizeSet > 6) {
								mazeSizeSet -= 2;
							}
							SetDialogUpdate();
							break;
						case "BtnZombieUp":
							if(zombieCountSet < 25) {
								zombieCountSet ++;
							}
							SetDialogUpdate();
							break;
						case "BtnZombieDwn":
							if(zombieCountSet > 0) {
								zombieCountSet--;
							}
							SetDialogUpdate();
							break;
						case "BtnFlareUp":
							if(flaresCountSet < 20) {
								flaresCountSet++;
							}
							SetDialogUpdate();
							break;
						case "BtnFlareDwn":
							if(flaresCountSet > 0) {
								flaresCountSet--;
							}
							SetDialogUpdate();
							break;
						case "BtnTracesUp":
							if(markCountSet < 40) {
								markCountSet++;
							}
							SetDialogUpdate();
							break;
						case "BtnTracesDwn":
							if(markCountSet > 0) {
								markCountSet--;
							}
							SetDialogUpdate();
							break;
						case "BtnKeyUp":
						case "BtnKeyDwn":
							// Both arrows flip the same yes/no option.
							keySet = !keySet;
							SetDialogUpdate();
							break;
						case "BtnRunUp":
						case "BtnRunDwn":
							// The settings toggles go through SettingsDialogUpdate, which saves
							// them to PlayerPrefs right away.
							runButtonRight = !runButtonRight;
							SettingsDialogUpdate();
							break;
						case "BtnCtrlUp":
						case "BtnCtrlDwn":
							controlButtons = !controlButtons;
							SettingsDialogUpdate();
							break;
						case "BtnSoundUp":
						case "BtnSoundDwn":
							soundOn = !soundOn;
							SettingsDialogUpdate();
							break;
						case "BtnLangUp":
							// Moves forward through Localizer.languages and wraps from the last
							// index to 0; with 3 languages, index 2 becomes 0. Translate reloads
							// the dictionary and every TextMesh before the buttons are relabelled.
							int current = PlayerPrefs.GetInt("Language");
							if(current != Localizer.languages.Length - 1) {
								current ++;
							} else {
								current = 0;
							}
							PlayerPrefs.SetInt("Language", current);
							Localizer.Translate();
							SettingsDialogUpdate();
							break;
						case "BtnLangDwn":
							// Moves backward, with index 0 wrapping to the last language.
							int current1 = PlayerPrefs.GetInt("Language");
							if(current1 != 0) {
								current1 --;
							} else {
								current1 = Localizer.languages.Length - 1;
							}
							PlayerPrefs.SetInt("Language", current1);
							Localizer.Translate();
							SettingsDialogUpdate();
							break;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Runs a named action after 0.2 seconds so a button animation can finish. Several branches
	/// close a panel and then schedule themselves again by name, which adds another 0.2 seconds
	/// before the real action.
	/// </summary>
	IEnumerator WaitAndRun(string actionName) {
		yield return new WaitForSeconds(0.2F);
		//time to play animation
		
		//first layer, main menu pressed buttons
		if(actionName == "ButtonPlay") {
			// if game wason settings dialog - start game
			if(!menu) {
				// From the setup dialog, menu is false. This closes the panel, sets menu so the
				// rescheduled call starts PlayGame, and marks the game as hand-made.
				menu = true;
				createMazeDialog.animation.Play("PanelOff");
				StartCoroutine(WaitAndRun("ButtonPlay"));
				handMade = true;
			} else {
				StartCoroutine(PlayGame());
			}
		} else if (actionName == "ButtonCancel") {
			menu = true;
			handMade = false;
			// The open dialog is found as the one sitting at local position zero.
			if(createMazeDialog.localPosition == Vector3.zero) {
				createMazeDialog.animation.Play("PanelOff");
			} else if(settingsDialog.localPosition == Vector3.zero) {
				settingsDialog.animation.Play("PanelOff");
			}
		} else if (actionName == "ButtonTop") {
			//open promo script window
			LoadTop();
		} else if (actionName == "ButtonSet") {
			//show maze setup dialog
			OpenSetDialog();
		} else if (actionName == "ButtonSettings") {
			//show settings dialog
			OpenSettingsDialog();
		} else if (actionName == "ButtonQuit") {
			//quit game
			Quit();
			
			//second layer, dead or win dialogs pressed buttons
		} else if (actionName == "ButtonReplay") {
			//restart current level
			if(menu) {
				// From the death or question dialog, menu is set. This closes whichever panel is
				// open and reschedules. The repeat starts PlayGame only if menu has been cleared
				// in the meantime; otherwise it runs this branch again.
				if(deathDialog.localPosition == Vector3.zero) 
					deathDialog.animation.Play("PanelOff");
				else if (questionDialog.localPosition == Vector3.zero) 
					questionDialog.animation.Play("PanelOff");
				StartCoroutine(WaitAndRun("ButtonReplay"));
			} else {
				StartCoroutine(PlayGame());
			}
			
		} else if (actionName == "ButtonMenu") {
			// return to main menu
			if(menu) {
				// Checks the three result dialogs in this order and closes the first one found at
				// local position zero.
				if (finalDialog.localPosition == Vector3.zero)
					finalDialog.animation.Play("PanelOff");
				else if(deathDialog.localPosition == Vector3.zero)
					deathDialog.animation.Play("PanelOff");
				else if (questionDialog.localPosition == Vector3.zero) 
					questionDialog.animation.Play("PanelOff");
				StartCoroutine(WaitAndRun("ButtonMenu"));
				// Clearing menu, along with handMade, lets the rescheduled call reach
				// BackToMainScreen.
				handMade = menu = false;
			} else {
				BackToMainScreen();
			}
			
			// only for victory 
		} else if (actionName == "ButtonNextLevel") {
			// NextLevel is scheduled before the panel closes, so PanelOff gets 0.2 seconds before
			// PlayGame runs.
			StartCoroutine(WaitAndRun("NextLevel"));
			
			finalDialog.animation.Play("PanelOff");
			menu = false;
		} else if( actionName == "NextLevel") {
			StartCoroutine(PlayGame());
			
		} else if (actionName == "ShowStartBuble") {
			// short notice about character to player
			Control2D scr = GetComponent<Control2D>();
			// Hand-made games show a different opening notice.
			if(!handMade) {
				scr.ShowStartBuble();
			} else {
				scr.ShowHandmadeBuble();
			}
		} else if (actionName == "Death") {
			GetComponent<Control2D>().ShowDeathBuble();
		} else if (actionName == "OneStar") {
			// Star animations are chained with PlayQueued so that two or three stars appear one
			// after another.
			star1.Play();
		} else if (actionName == "TwoStar") {
			star1.Play();
			star2.PlayQueued("Star2");
		} else if (actionName == "ThreeStar") {
			star1.Play();
			star2.PlayQueued("Star2");
			star3.PlayQueued("Star3");
		}
		
	}
	
	/// <summary>
	/// Lets callers outside this class schedule a named action through the same delayed dispatch.
	/// </summary>
	public void CoroutineStarter(string actionName) {
		StartCoroutine(WaitAndRun(actionName));
	}
	
	// start game and generate maze
	public IEnumerator PlayGame () {
		// Coming from a menu, the menu GUI moves 10 units up; BackToMainScreen moves it back down.
		if(menu) {
			menu = false;
			menuGUI.position += Vector3.up * 10;
		}
		// Passing true leaves the control GUI where it is for the next room.
		ClearMaze(true);
		
		// Waiting for the next fixed update gives the objects destroyed by ClearMaze time to be
		// removed before the new maze is built.
		yield return new WaitForFixedUpdate();
		
		//chose if it is handmadelevel with set character or random maze between 'easy' and 'hard' levels
		if(handMade) {
			// The dialog's flare and mark counts go to Control2D; its size, zombie count and key
			// option go to the generator.
			Control2D scr = GetComponent<Control2D>();
			scr.handMade = true;
			scr.lightRocketCount = flaresCountSet;
			scr.markCount = markCountSet;
			mazeGenScript.GenerateMaze(mazeSizeSet, zombieCountSet, keySet);
		} else {
			GetComponent<Control2D>().handMade = false;
			
			// Saved progress picks size and zombie range in bands: levels 0 to 2 give size 6,
			// levels 3 to 9 give size 8, and from level 10 the size grows by 2 every five levels,
			// up to 60 at level 135 and above. Integer Random.Range excludes its upper bound, so
			// level 12 gives a size-10 maze with 2 or 3 zombies. A missing key reads as 0.
			int level = PlayerPrefs.GetInt("ProgressLevel");
			if(level < 3) {
				mazeGenScript.GenerateMaze(6, 0, true);
			} else if(level >= 3 && level < 10) {
				mazeGenScript.GenerateMaze(8, 1, true);
			} else if (level >= 10 && level < 15) {
				mazeGenScript.GenerateMaze(10, Random.Range(2, 4), true);
			} else if (level >= 15 && level < 20) {
				mazeGenScript.GenerateMaze(12, Random.Range(2, 4), true);
			} else if (level >= 20 && level < 25) {
				mazeGenScript.GenerateMaze(14, Random.Range(2, 5), true);
			} else if (level >= 25 && level < 30) {
				mazeGenScript.GenerateMaze(16, Random.Range(3, 5), true);
			} else if (level >= 30 && level < 35) {
				mazeGenScript.GenerateMaze(18, Random.Range(3, 5), true);
			} else if (level >= 35 && level < 40) {
				mazeGenScript.GenerateMaze(20, Random.Range(4, 6), true);
			} else if (level >= 40 && level < 45) {
				mazeGenScript.GenerateMaze(22, Random.Range(4, 7), true);
			} else if (level >= 45 && level < 50) {
				mazeGenScript.GenerateMaze(24, Random.Range(4, 7), true);
			} else if (level >= 50 && level < 55) {
				mazeGenScript.GenerateMaze(26, Random.Range(5, 8), true);
			} else if (level >= 55 && level < 60) {
				mazeGenScript.GenerateMaze(28, Random.Range(5, 8), true);
			} else if (level >= 60 && level < 65) {
				mazeGenScript.GenerateMaze(30, Random.Range(5, 9), true);
			} else if (level >= 65 && level < 70) {
				mazeGenScript.GenerateMaze(32, Random.Range(6, 9), true);
			} else if (level >= 70 && level < 75) {
				mazeGenScript.GenerateMaze(34, Random.Range(6, 9), true);
			} else if (level >= 75 && level < 80) {
				mazeGenScript.GenerateMaze(36, Random.Range(6, 10), true);
			} else if (level >= 80 && level < 85) {
				mazeGenScript.GenerateMaze(38, Random.Range(7, 12), true);
			} else if (level >= 85 && level < 90) {
				mazeGenScript.GenerateMaze(40, Random.Range(7, 12), true);
			} else if (level >= 90 && level < 95) {
				mazeGenScript.GenerateMaze(42, Random.Range(8, 14), true);
			} else if (level >= 95 && level < 100) {
				mazeGenScript.GenerateMaze(44, Random.Range(8, 14), true);
			} else if (level >= 100 && level < 105) {
				mazeGenScript.GenerateMaze(46, Random.Range(9, 15), true);
			} else if (level >= 105 && level < 110) {
				mazeGenScript.GenerateMaze(48, Random.Range(9, 15), true);
			} else if (level >= 110 && level < 115) {
				mazeGenScript.GenerateMaze(50, Random.Range(10, 15), true);
			} else if (level >= 115 && level < 120) {
				mazeGenScript.GenerateMaze(52, Random.Range(10, 15), true);
			} else if (level >= 120 && level < 125) {
				mazeGenScript.GenerateMaze(54, Random.Range(11, 16), true);
			} else if (level >= 125 && level < 130) {
				mazeGenScript.GenerateMaze(56, Random.Range(11, 16), true);
			} else if (level >= 130 && level < 135) {
				mazeGenScript.GenerateMaze(58, Random.Range(12, 18), true);
			} else if (level >= 135) {
				mazeGenScript.GenerateMaze(60, Random.Range(13, 20), true);
			}
		}
	}
	
	// open settings dialog and update buttons textes
	void OpenSettingsDialog () {
		// Loads the stored settings into the flags. A stored 0 means sound off, button controls
		// and run button on the right, and missing keys read as 0.
		menu = false;
		setDialog = true;
		if(PlayerPrefs.GetInt("Audio") == 0) {
			soundOn = false;
		} else {
			soundOn = true;
		}
		if(PlayerPrefs.GetInt("ControlType") == 0) {
			controlButtons = true;
		} else {
			controlButtons = false;
		}
		if(PlayerPrefs.GetInt("RunButtonSide") == 0) {
			runButtonRight = true;
		} else {
			runButtonRight = false;
		}
		// Writes the values back and applies the volume before the panel slides in.
		SettingsDialogUpdate();
		settingsDialog.animation.Play("PanelOn");
	}
	
	// update texts on buttons
	void SettingsDialogUpdate () {
		// Each flag relabels its button and saves its PlayerPrefs key, so every toggle is stored
		// at once. Sound also sets the global listener volume.
		if(soundOn) {
			soundText.text = Localizer.GetText("SoundOnText");
			PlayerPrefs.SetInt("Audio", 1);
			AudioListener.volume = 1;
		} else {
			soundText.text = Localizer.GetText("SoundOffText");
			PlayerPrefs.SetInt("Audio", 0);
			AudioListener.volume = 0;
		}
		
		if(controlButtons) {
			controlText.text = Localizer.GetText("ButtonsText");
			PlayerPrefs.SetInt("ControlType", 0);
		} else {
			controlText.text = Localizer.GetText("TiltText");
			PlayerPrefs.SetInt("ControlType", 1);
		}
		
		if(runButtonRight) {
			runButtonText.text = Localizer.GetText("FromRightText");
			PlayerPrefs.SetInt("RunButtonSide", 0);
		} else {
			runButtonText.text = Localizer.GetText("FromLeftText");
			PlayerPrefs.SetInt("RunButtonSide", 1);
		}
	}
	
	// open dialog where player could set maze size, flares count, zombie count etc for hand made levels
	void OpenSetDialog () {
		menu = false;
		setDialog = true;
		// Every opening resets the setup to a size-6 maze with no zombies or flares, 3 marks and a
		// key.
		mazeSizeSet = 6;
		zombieCountSet = 0;
		flaresCountSet = 0;
		markCountSet = 3;
		keySet = true;
		SetDialogUpdate();
		createMazeDialog.animation.Play("PanelOn");
	}
	
	//update number values after button tap in dialog
	void SetDialogUpdate () {
		sizeText.text = mazeSizeSet.ToString();
		zombieText.text = zombieCountSet.ToString();
		flaresText.text = flaresCountSet.ToString();
		markText.text = markCountSet.ToString();
		if(keySet) {
			keyText.text = Localizer.GetText("YesText");
		} else {
			keyText.text = Localizer.GetText("NoText");
		}
	}
	
	public void FinalDialogClosed () {
		// Acts only when menu is set; BackToMainScreen then sets menu again.
		if(menu) {
			menu = false;
			BackToMainScreen();
		}
	}

	public void DialogClosed () {
		// Clears menu unless a setup or settings dialog was open. In that case menu is set again
		// and setDialog cleared, so Update returns to the main-menu branch.
		menu = false;
		if(setDialog) {
			menu = true;
			setDialog = false;
		}
	}

	//open victory dialog and fill it with information about collected items
	public void OpenFinalDialog (int items) {
		// This run's gold is added to the stored total before both numbers are formatted.
		int localCount = GetComponent<Control2D>().goldCollected;
		int totalCount = PlayerPrefs.GetInt("Gold");
		totalCount += localCount;
		PlayerPrefs.SetInt("Gold", totalCount);
		
		string localCountString = localCount.ToString();
		string totalCountString = totalCount.ToString();
		
		// Inserts dots as thousands separators: 1234567 becomes 1234.567 (length 8), then
		// 1.234.567. A value such as 12345 stops at 12.345.
		if(localCountString.Length > 3) {
			localCountString = localCountString.Insert(localCountString.Length - 3, ".");
		}
		if(localCountString.Length > 7) {
			localCountString = localCountString.Insert(localCountString.Length - 7, ".");
		}
		if(totalCountString.Length > 3) {
			totalCountString = totalCountString.Insert(totalCountString.Length - 3, ".");
		}
		if(totalCountString.Length > 7) {
			totalCountString = totalCountString.Insert(totalCountString.Length - 7, ".");
		}
		
		gCountText.text = localCountString+"$";
		gAllText.text = totalCountString+"$";
		
		finalDialog.animation.Play("PanelOn");
		
		// Setting menu lets Update handle the taps on the dialog's buttons.
		menu = true;
		
		// The collected fraction picks the stars: up to 0.34 gives one, up to 0.67 gives two,
		// above that three. For example, 5 of 8 is 0.625, so two stars. With itemsOnLevel at zero,
		// 0 items gives NaN and matches no branch.
		float accuracy = (float)items / itemsOnLevel;
		if(accuracy <= 0.34f) {
			StartCoroutine(WaitAndRun("OneStar"));
		} else if (accuracy > 0.34f && accuracy <= 0.67f) {
			StartCoroutine(WaitAndRun("TwoStar"));
		} else if (accuracy > 0.67f) {
			StartCoroutine(WaitAndRun("ThreeStar"));
		}
	}
	
	//open dialog where player has to choose if he want to end death session or give up
	public void OpenDeathDialog () {
		deathDialog.animation.Play("PanelOn");
		menu = true;
	}
	
	//open dialog where player has to choose if he want to end game or give up
	public void OpenQuestionDialog () {
		// During play this opens the question panel; if menu is already set, it closes the panel
		// instead.
		if(!menu) {
			questionDialog.animation.Play("PanelOn");
			menu = true;
		} else {
			questionDialog.animation.Play("PanelOff");
			menu = false;
		}
	}
	
	/// <summary>
	/// Moves the menu and control GUIs down 10 units, undoing PlayGame's upward shift of the menu
	/// GUI, and restores the menu background.
	/// </summary>
	public void BackToMainScreen () {
		menu = true;
		ClearMaze(false);
		menuGUI.position -= Vector3.up * 10;
		controlGUI.position -= Vector3.up * 10;
		
		menuParticles.Play();
		
		backSprite.enabled = true;
	}
	
	/// <summary>
	/// Clears the Maze mesh and destroys every object tagged MazePart, Enemy, Blood or Player.
	/// Passing false also resets the control GUI through Control2D.
	/// </summary>
	private void ClearMaze (bool forNextRoom) {
		//destroy all walls, enemies and player
		GameObject.FindGameObjectWithTag("Maze").GetComponent<MeshFilter>().mesh = null;
		GameObject[] parts = GameObject.FindGameObjectsWithTag("MazePart");
		GameObject[] enemiesOnLevel = GameObject.FindGameObjectsWithTag("Enemy");
		GameObject[] bloods = GameObject.FindGameObjectsWithTag("Blood");
		if(parts.Length > 0) {
			foreach (GameObject g in parts) {
				Destroy(g);
			}
		}
		
		if(enemiesOnLevel.Length > 0) {
			foreach (GameObject g in enemiesOnLevel) {
				Destroy(g);
			}
		}
		
		if(bloods.Length > 0) {
			foreach (GameObject g in bloods) {
				Destroy(g);
			}
		}
		
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		
		Control2D scr = GetComponent<Control2D>();
		if(!forNextRoom) {
			//if player gave up - return control buttons to place after start
			//if it is end session call - let buttons be on their places
			scr.PlaceControlGUI(false);
		}
		// start game music
		if(!scr.music.isPlaying) {
			scr.music.Play();
		}
		
		// stop ambient effects
		if(scr.ambient.isPlaying) {
			scr.ambient.Stop();
		}
		
		// stop door sounds (to prevent of permanent creaking doors) 
		if(scr.doorOpen.isPlaying) {
			scr.doorOpen.Stop();
		}
		// Control2D is left disabled; nothing in this class enables it again.
		scr.enabled = false;
		
		if(player != null)
			Destroy(player);
		
		//reset reward stars to null state
		star1.Play("Zero");
		star2.Play("Zero");
		star3.Play("Zero");
		
	}
	
	private void LoadTop () {
		promoScr.Open();
	}
	
	/// <summary>
	/// Signs out of the promo service before quitting.
	/// </summary>
	private void Quit () {
		promoScr.SignOut();
		Application.Quit();
	}
}
