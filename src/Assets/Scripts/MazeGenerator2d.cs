/*
 * Builds a random square maze over several frames, then fills it with cell prefabs, items,
 * torches, the player and zombies. GenerateMaze resets the shared lists, picks one of three themes
 * and starts WaitAndContinue, which runs one ContinueBuild step per frame and scales the loading
 * bar by the share of visited cells. Walls are stored as edge midpoints between cell centres, and
 * carving a passage removes one midpoint. When carving stops, PlaceCells turns the remaining walls
 * into prefabs and Collect places items and characters, recentres the maze and hands it to
 * Control2D.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MazeGenerator2d : MonoBehaviour {

	public AudioReverbZone reverb;

	public Material wallsStone, 
					wallsWood,
					wallsSand;

	public GameObject enterCellStone, 
					enterCellWood,
					enterCellSand;
	public GameObject exitCellStone,
					exitCellWood,
					exitCellSand;

	private bool randomize;
	private bool cycling;

	private int size;
	private int zombies;

	/// <summary>
	/// Each wall is the midpoint of its edge: the wall between cells (2,3) and (3,3) is the
	/// vertical entry (2.5,3).
	/// </summary>
	private List <Vector2> wallsVert = new List <Vector2>();
	private List <Vector2> wallsHoriz = new List <Vector2>();
	private List <Vector2> visPoints = new List <Vector2>();
	/// <summary>
	/// Cells that had two or more open neighbours when left; ContinueBuild jumps back to a random
	/// one when it gets stuck.
	/// </summary>
	private List <Vector2> crossPoints = new List <Vector2>();
	private List <Vector2> deadEnds = new List <Vector2>();

	
	public Transform loadingLine;
	public SpriteRenderer back;
	public ParticleSystem backEffect;

	public GameObject 
			torchPrefab;
	public GameObject[]
			 itemPrefabs;
	public GameObject 
			keyPrefab;
	public GameObject 
			noWallsCell,
			rightCell,
			leftCell,
			upCell,
			downCell,
			rightLeftCell,
			rightUpCell,
			rightDownCell,
			leftUpCell,
			leftDownCell,
			upDownCell,
			closedRightCell,
			closedLeftCell,
			closedUpCell,
			closedDownCell;

	
	public Transform mazeParent;
	public Transform zombie;

	private Vector2 curPoint, 
					lastPoint,
					endPoint,
					startPoint;

	private bool endGeneration;

	private int itemCount, startItemCount;
	/// <summary>
	/// Cleared before each ContinueBuild call and set again at its end, so the coroutine starts at
	/// most one step per frame.
	/// </summary>
	private bool endLoop;
	private bool keyState;

	/// <summary>
	/// 0, 1 or 2 picks stone, wood or sand for the entry and exit prefabs, the reverb preset and
	/// later the wall material in Collect.
	/// </summary>
	private int dungeonType;


	private GameObject startCell, endCell;

	public void GenerateMaze (int mazeSize, int zombieCount, bool keyOn) {

		keyState = keyOn;

		back.enabled = true;
		
		if (!backEffect.isPlaying) {
			backEffect.Play();
		}

		loadingLine.parent.gameObject.SetActive(true);

		startItemCount = 0;

		// Half the side, rounded to even on ties: size 10 gives 5 items, size 5 gives 2, size 7
		// gives 4.
		itemCount = Mathf.RoundToInt(mazeSize * 0.5f);
		

		wallsVert.Clear();
		wallsHoriz.Clear();
		visPoints.Clear();
		crossPoints.Clear();
		deadEnds.Clear();

		curPoint = lastPoint = endPoint = startPoint = Vector2.zero;

		endGeneration = false;

		size = mazeSize;
		zombies = zombieCount;

		BuildWalls ();

		startPoint = new Vector2 (0, size - 1);
		endPoint = new Vector2 (size - 1, 0);

		dungeonType = Random.Range(0, 3);

		

		if (dungeonType == 0) {
			startCell = Instantiate (enterCellStone, startPoint, Quaternion.identity) as GameObject;
			endCell = Instantiate (exitCellStone, endPoint, Quaternion.identity) as GameObject;
			reverb.reverbPreset = AudioReverbPreset.StoneCorridor;
		} else if (dungeonType == 1) {
			startCell = Instantiate (enterCellWood, startPoint, Quaternion.identity) as GameObject;
			endCell = Instantiate (exitCellWood, endPoint, Quaternion.identity) as GameObject;
			reverb.reverbPreset = AudioReverbPreset.Livingroom;
		} else if (dungeonType == 2) {
			startCell = Instantiate (enterCellSand, startPoint, Quaternion.identity) as GameObject;
			endCell = Instantiate (exitCellSand, endPoint, Quaternion.identity) as GameObject;
			reverb.reverbPreset = AudioReverbPreset.Dizzy;
		}

		// Carving starts at a random cell, not at the entry; integer Random.Range excludes its
		// maximum, so each coordinate is 0..size-1.
		curPoint = new Vector2 (Random.Range (0, size), Random.Range (0, size));

		endLoop = true;
		StartCoroutine ( WaitAndContinue() );
	}
		
	/// <summary>
	/// One carving step: gather in-bounds unvisited neighbours and move to one, removing the wall
	/// between; with none open, jump to a random branch cell without carving. Only when stuck with
	/// no branch cells left is endGeneration set.
	/// </summary>
	private void ContinueBuild () {

		Vector2[] points = new Vector2[4];

		int n = 0;
		Vector2 right = curPoint + Vector2.right;
		Vector2 left = curPoint - Vector2.right;
		Vector2 up = curPoint + Vector2.up;
		Vector2 down = curPoint - Vector2.up;

		if (right.x < size && !VisitedPoint (right)) {
			points[n] = right;
			n++;
		}
		if (left.x >= 0 && !VisitedPoint (left)) {
			points[n] = left;
			n++;
		}
		if (up.y < size && !VisitedPoint (up)) {
			points[n] = up;
			n++;
		}
		if (down.y >= 0 && !VisitedPoint (down)) {
			points[n] = down;
			n++;
		}

		if (n > 0) {
			if (n > 1) {
				n = Random.Range (0, n);
				// With randomize set, a pick that keeps going straight in the last step's
				// direction is drawn again from the entries before it (index 0 stays), favouring
				// turns.
				if (randomize) {
					if (points [n] == right && curPoint - Vector2.right == lastPoint) {
						n = Random.Range (0, n);
					} else if (points [n] == left && curPoint + Vector2.right == lastPoint) {
						n = Random.Range (0, n);
					} else if (points [n] == up && curPoint - Vector2.up == lastPoint) {
						n = Random.Range (0, n);
					} else if (points [n] == down && curPoint + Vector2.up == lastPoint) {
						n = Random.Range (0, n);
					}
				}

				crossPoints.Add(curPoint);

				lastPoint = curPoint;
				curPoint = points [n];
			} else {
				lastPoint = curPoint;
				curPoint = points [0];
			}

			// The direction moved is found by comparing the new cell with each neighbour; moving
			// from (2,3) to (3,3) removes vertical wall (2.5,3).
			if (curPoint == right) {
				wallsVert.Remove(lastPoint + Vector2.right * 0.5f);
			} else if (curPoint == left) {
				wallsVert.Remove(lastPoint - Vector2.right * 0.5f);
			} else if (curPoint == up) {
				wallsHoriz.Remove(lastPoint + Vector2.up * 0.5f);
			} else if (curPoint == down) {
				wallsHoriz.Remove(lastPoint - Vector2.up * 0.5f);
			}
		
			visPoints.Add(curPoint);
		} else if (crossPoints.Count > 0) {
			// The branch cell is removed here; the next step adds it back only if it still has two
			// or more open neighbours.
			int cr = Random.Range(0, crossPoints.Count);

			curPoint = crossPoints[cr];
			crossPoints.RemoveAt(cr);
						

		} else {
			endGeneration = true;
		}
		                
		endLoop = true;
	}

	private bool VisitedPoint (Vector2 point) {
		bool visited = false;

		foreach (Vector2 cur in visPoints) {
			if (cur == point) {
				visited = true;
				break;
			}
		}
		return visited;
	}

	/// <summary>
	/// Fills both lists for a fully closed grid, borders included: horizontal walls at x 0..size-1,
	/// y -0.5..size-0.5, vertical walls at x -0.5..size-0.5, y 0..size-1. Resetting i to -1 starts
	/// the next row, so each list gets size*(size+1) entries, 12 for size 3.
	/// </summary>
	private void BuildWalls () {

		float x = 0.0f;
		float y = -0.5f;

		for (int i = 0; i < size; i++) {
			Vector2 temp = new Vector2 (x, y);
			wallsHoriz.Add(temp);
			x += 1.0f;
			if (x == size && y < size - 1) {
				x = 0;
				i = -1;
				y += 1;
			}
		}

		x = -0.5f;
		y = 0.0f;

		for (int i = 0; i <= size; i++) {
			Vector2 temp = new Vector2 (x, y);
			wallsVert.Add(temp);
			x += 1.0f;
			if (i == size && y < size - 1) {
				x = -0.5f;
				i = -1;
				y += 1;
			}
		}
	}

	/// <summary>
	/// Picks a prefab per carved cell from which of its four wall midpoints remain; a cell with all
	/// four walls matches no branch and spawns nothing. Three-walled cells become dead ends for
	/// PlaceItem.
	/// </summary>
	private void PlaceCells () {

		foreach (Vector2 point in visPoints) {
			Vector2 right = point + Vector2.right * 0.5f;
			Vector2 left = point - Vector2.right * 0.5f;
			Vector2 up = point + Vector2.up * 0.5f;
			Vector2 down = point - Vector2.up * 0.5f;

			bool rightWall = wallsVert.Contains(right);
			bool leftWall = wallsVert.Contains(left);
			bool upWall = wallsHoriz.Contains(up);
			bool downWall = wallsHoriz.Contains(down);	

			if (!rightWall && !leftWall && !upWall && !downWall) {
				Instantiate(noWallsCell, point, Quaternion.identity);
			}

			if (rightWall && !leftWall && !upWall && !downWall) {
				Instantiate (rightCell, point, Quaternion.identity);
			}
			if (!rightWall && leftWall && !upWall && !downWall) {
				Instantiate (leftCell, point, Quaternion.identity);
			}
			if (!rightWall && !leftWall && upWall && !downWall) {
				Instantiate (upCell, point, Quaternion.identity);
			}
			if (!rightWall && !leftWall && !upWall && downWall) {
				Instantiate (downCell, point, Quaternion.identity);
			}

			if (rightWall && leftWall && !upWall && !downWall) {
				Instantiate (rightLeftCell, point, Quaternion.identity);
			}
			if (rightWall && !leftWall && upWall && !downWall) {
				Instantiate (rightUpCell, point, Quaternion.identity);
			}
			if (rightWall && !leftWall && !upWall && downWall) {
				Instantiate (rightDownCell, point, Quaternion.identity);
			}
			if (!rightWall && leftWall && upWall && !downWall) {
				Instantiate (leftUpCell, point, Quaternion.identity);
			}
			if (!rightWall && leftWall && !upWall && downWall) {
				Instantiate (leftDownCell, point, Quaternion.identity);
			}
			if (!rightWall && !leftWall && upWall && downWall) {
				Instantiate (upDownCell, point, Quaternion.identity);
			}

			if (!rightWall && leftWall && upWall && downWall) {
				deadEnds.Add(point);
				Instantiate (closedLeftCell, point, Quaternion.identity);
			}
			if  (rightWall && !leftWall && upWall && downWall) {
				deadEnds.Add(point);
				Instantiate (closedRightCell, point, Quaternion.identity);
			}
			if (rightWall && leftWall && !upWall && downWall) {
				deadEnds.Add(point);
				Instantiate (closedDownCell, point, Quaternion.identity);
			}
			if (rightWall && leftWall && upWall && !downWall) {
				deadEnds.Add(point);
				Instantiate (closedUpCell, point, Quaternion.identity);
			}

		}
	}

	private void PlaceItem () {
		int n = 0;
		Vector2 point;

		Vector2 keyRoom = Vector2.zero;

		if (keyState) {

			// The key takes the first dead end that is neither entry nor exit and lies more than
			// size/2 from the entry. Breaking right after Remove is required, since changing a
			// list inside foreach makes the next iteration throw.
			foreach (Vector2 item in deadEnds) {
				if (item != startPoint && item != endPoint && Vector2.Distance (startPoint, item) > size * 0.5f) {
					Instantiate (keyPrefab, item, keyPrefab.transform.rotation);
					keyRoom = item;
					deadEnds.Remove(item);
					break;
				}
			}
		}

		while(itemCount > 0) {

			if (deadEnds.Count > 0) {
			
				n = Random.Range (0, deadEnds.Count);
				point = deadEnds [n];

				if (point == startPoint || point == endPoint) {
					deadEnds.RemoveAt (n);
				} else {
				
					int item = Random.Range(0, itemPrefabs.Length);
				
					Instantiate (itemPrefabs[item], point, itemPrefabs[item].transform.rotation);
					deadEnds.RemoveAt (n);
					itemCount --;
					startItemCount++;
				}
			
			} else {
				break;
			}
		}

		// With too few dead ends, exactly one more item goes to a random carved cell other than
		// entry, exit and key cell, and itemCount is zeroed; keyRoom stays (0,0) without a key, so
		// that cell is skipped too.
		if (itemCount > 0) {

			while(itemCount > 0) {
			
				n = Random.Range (0, visPoints.Count);

				point = visPoints [n];

				if (point != startPoint && point != endPoint && point != keyRoom) {
					int item = Random.Range(0, itemPrefabs.Length);
					Instantiate (itemPrefabs[item], point, itemPrefabs[item].transform.rotation);
					itemCount = 0;
					startItemCount++;
					break;
				}


			}
		}
	}
	
	private void Collect () {
		PlaceItem();

		GameObject[] mazeParts = GameObject.FindGameObjectsWithTag("MazePart");
		
		// Placing the parent at the grid centre before parenting and then at the origin shifts
		// every MazePart by -(size*0.5-0.5); for size 10 a cell at (0,9) ends at (-4.5,4.5).
		mazeParent.position = new Vector2(size * 0.5f - 0.5f, size *0.5f - 0.5f);
		
		for (int i = 0; i < mazeParts.Length; i++) {
			mazeParts[i].transform.parent = mazeParent;
		}
		mazeParent.position = Vector2.zero;

		if (dungeonType == 0) {
			mazeParent.renderer.material = wallsStone;
		} else if (dungeonType == 1) {
			mazeParent.renderer.material = wallsWood;
		} else if (dungeonType == 2) {
			mazeParent.renderer.material = wallsSand;
		}

		Vector2 startPos = startCell.transform.position;
		Vector2 endPos = endCell.transform.position;
		Vector3 leftTorchPos = new Vector3(startPos.x - 0.35f, startPos.y + 0.35f, 0f);
		Vector3 rightTorchPos = new Vector3(endPos.x + 0.35f, endPos.y - 0.35f, 0f);

		Instantiate (torchPrefab, leftTorchPos + torchPrefab.transform.position, Quaternion.identity);
		Instantiate (torchPrefab, rightTorchPos + torchPrefab.transform.position, Quaternion.identity);

		Control2D control = this.GetComponent<Control2D>();

		Transform player = Instantiate (control.playerPrefab, startPos, Quaternion.identity) as Transform;
		control.player = player;
		control.mazeSize = size;
		control.exitPos = endPos;
		// Player, maze size and exit are assigned before Control2D is enabled and Initial is
		// called.
		control.PlaceControlGUI(true);

		MainControl mainControl = this.GetComponent<MainControl>();

		mainControl.itemsOnLevel = startItemCount;
		mainControl.zombiesOnLevel = zombies;



		while (zombies > 0) {
			// Casting to int truncates and 0.5 is added; for entry (-4.5,4.5) and exit (4.5,-4.5)
			// each coordinate comes from -3.5..3.5. The loop repeats until every zombie has a
			// position.
			Vector2 zombiePos = new Vector2(0.5f + Random.Range((int)startPos.x, (int)endPos.x), 0.5f + Random.Range((int)endPos.y, (int)startPos.y));
			
			// more than 5 from the entrance; a small maze's farthest spot lies a cell's diagonal short of the exit
			if (Vector2.Distance(zombiePos, startPos) > Mathf.Min(5f, Vector2.Distance(startPos, endPos) - 1.5f)) {
				Instantiate(zombie, zombiePos, Quaternion.identity);
				zombies--;
			}
		}



		this.transform.position = new Vector3(startPos.x, startPos.y, transform.position.z);
		control.enabled = true;
		control.Initial();
	}

	/// <summary>
	/// Each removed wall comes from the horizontal or vertical list with equal chance, border walls
	/// included; an interior removal opens a second route between two cells.
	/// </summary>
	private void DeleteRandomWalls (int count) {
		while (count > 0) {
			
			int n = Random.Range(0, 2);

			int pickPos = 0;

			if (n == 0) {
				pickPos = Random.Range(0, wallsHoriz.Count);
				wallsHoriz.RemoveAt(pickPos);
			}

			if (n == 1) {
				pickPos = Random.Range(0, wallsVert.Count);
				wallsVert.RemoveAt(pickPos);
			}

			count--;
		}
	}


	private IEnumerator WaitAndContinue () {

		yield return new WaitForEndOfFrame();
		// Visited share as a percent: 37 of 100 cells gives bar scale 0.37.
		int progress = Mathf.RoundToInt((float)visPoints.Count / (size * size) * 100);
		loadingLine.localScale = new Vector3(progress * 0.01f, 1, 1);
		int allPoints = size * size;
		if (!endGeneration) {
			if (endLoop) {
				endLoop = false;
				ContinueBuild ();
			}

			if (visPoints.Count < allPoints) {
				StartCoroutine (WaitAndContinue ());
			} else {
				endGeneration = true;
				StartCoroutine (WaitAndContinue ());
			}

		} else {
			// Walls are removed before PlaceCells reads them, PlaceCells runs before Collect needs
			// deadEnds and parts, and meshes combine only after Collect parents the parts.
			if (cycling) {
				DeleteRandomWalls(Mathf.RoundToInt(size * 0.5f));
			}
			PlaceCells ();
			Collect ();

			CombineMeshes combiner = mazeParent.GetComponent<CombineMeshes>();
			combiner.CombineInOneMesh();

			back.enabled = false;

			loadingLine.parent.gameObject.SetActive(false);

			backEffect.Stop();
			backEffect.Clear();

			yield break;
		}
	}

}
