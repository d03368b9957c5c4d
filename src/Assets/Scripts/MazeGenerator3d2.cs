/*
 * Builds a three-dimensional maze in one frame inside Start, carving only the outer shell of a
 * size-cubed grid because the inner cells are marked visited first. Awake fills three wall lists;
 * Start marks the core, carves from the exit cell until endGeneration is set, instantiates the
 * remaining walls and calls Collect. Collect centres everything under mazeParent and adds a scaled
 * core cube and four glass panes.
 */
using UnityEngine;
using System.Collections.Generic;

public class MazeGenerator3d2 : MonoBehaviour {

	public bool randomize;
	public int size;
	private int number;

	private Vector3 curPoint, 
					lastPoint,
					endPoint,
					startPoint;

	private bool endGeneration;

	/// <summary>
	/// By offset axis, wallsY holds midpoints offset along x, wallsX along y and wallsZ along z.
	/// </summary>
	private List <Vector3> wallsY = new List <Vector3>();
	private List <Vector3> wallsX = new List <Vector3>();
	private List <Vector3> wallsZ = new List <Vector3>();
	private List <Vector3> visPoints = new List <Vector3>();
	private List <Vector3> crossPoints = new List <Vector3>();

	public GameObject wallX;
	public GameObject wallY;
	public GameObject wallZ;

	public GameObject startPrefab;
	public GameObject endPrefab;

	public Transform mazeParent;
	public Transform coreCube;
	public Transform glass;


	/// <summary>
	/// size must already be set, since BuildWalls loops over it before Start runs.
	/// </summary>
	private void Awake () {
		
		BuildWalls ();
	}
		
	private void Start () {

		startPoint = new Vector3 (0, size - 1, 0);
		endPoint = new Vector3 (size - 1, 0, size - 1);

		Instantiate (startPrefab, startPoint, Quaternion.identity);
		Instantiate (endPrefab, endPoint, Quaternion.identity);

		// Marking the core first keeps ContinueBuild out of it, so every passage lies on the
		// surface.
		MarkCore();

		curPoint = endPoint;

		// Each call carves one passage or, after any backtracking, ends generation; all of it
		// finishes this frame.
		while (!endGeneration) {

			ContinueBuild();
		}
				
		while (number >= 0) {
			number--;
		}

		PlaceWalls();
		
		Collect();
	
		// Logs seconds since startup once the maze is built.
		print (Time.realtimeSinceStartup);
	}

	/// <summary>
	/// Six-neighbour carving step; when stuck it takes a random branch cell and calls itself at
	/// once rather than returning.
	/// </summary>
	private void ContinueBuild () {
		
		Vector3[] points = new Vector3[6];
		
		int n = 0;
		Vector3 right = curPoint + Vector3.right;
		Vector3 left = curPoint - Vector3.right;
		Vector3 up = curPoint + Vector3.up;
		Vector3 down = curPoint - Vector3.up;
		Vector3 forward = curPoint + Vector3.forward;
		Vector3 backwards = curPoint - Vector3.forward;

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
		if (forward.z < size && !VisitedPoint (forward)) {
			points[n] = forward;
			n++;
		}
		if (backwards.z >= 0 && !VisitedPoint (backwards)) {
			points[n] = backwards;
			n++;
		}
		
		if (n > 0) {
			if (n > 1) {
				n = Random.Range (0, n);
				// A pick matching one of these tests against lastPoint is drawn again from the
				// entries before it (index 0 stays).
				if (randomize) {
					if (points [n] == right && curPoint - Vector3.right == lastPoint) {
						n = Random.Range (0, n);
					} else if (points [n] == left && curPoint + Vector3.right == lastPoint) {
						n = Random.Range (0, n);
					} else if (points [n] == up && curPoint - Vector3.up == lastPoint) {
						n = Random.Range (0, n);
					} else if (points [n] == down && curPoint + Vector3.up == lastPoint) {
						n = Random.Range (0, n);
					} else if (points [n] == forward && curPoint + Vector3.forward == lastPoint) {
						n = Random.Range (0, n);
					} else if (points [n] == backwards && curPoint - Vector3.forward == lastPoint) {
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
			
			if (curPoint == right) {
				wallsY.Remove(lastPoint + Vector3.right * 0.5f);
			} else if (curPoint == left) {
				wallsY.Remove(lastPoint - Vector3.right * 0.5f);
			} else if (curPoint == up) {
				wallsX.Remove(lastPoint + Vector3.up * 0.5f);
			} else if (curPoint == down) {
				wallsX.Remove(lastPoint - Vector3.up * 0.5f);
			} else if (curPoint == forward) {
				wallsZ.Remove(lastPoint + Vector3.forward * 0.5f);
			} else if (curPoint == backwards) {
				wallsZ.Remove(lastPoint - Vector3.forward * 0.5f);
			}

			number++;

			visPoints.Add(curPoint);
		} else if (crossPoints.Count > 0) {
			int cr = Random.Range(0, crossPoints.Count);

			curPoint = crossPoints[cr];
			crossPoints.RemoveAt(cr);

			ContinueBuild();			

		} else {
			endGeneration = true;
		}
	}

	private bool VisitedPoint (Vector3 point) {
		
		bool visited = false;
		
		foreach (Vector3 cur in visPoints) {
			if (cur == point) {
				visited = true;
				break;
			}
		}
		return visited;
	}

	/// <summary>
	/// Fills the lists with inner faces only, none on the cube's outside, leaving out faces that
	/// touch a core cell, where Collect's core cube sits. Each loop resets i to -1 to begin a new
	/// row or layer.
	/// </summary>
	private void BuildWalls () {

		float x = 0.0f;
		float y = 0.5f;
		float z = 0.0f;

		for (int i = 0; i < size ; i++) {
			Vector3 temp = new Vector3 (x, y, z);
			if (!((z > 0) && (z < size - 1) && (x > 0) && (x < size - 1))) {
				wallsX.Add(temp);
			}
			x += 1.0f;
			// Rows run y 0.5..size-1.5, one between each pair of layers; after the last row the
			// second test moves to the next z layer.
			if (x == size && y < size - 2) {
				x = 0;
				i = -1;
				y += 1;
			} else if ((x == size) && (y > size - 2) && (z < size - 1)) {
				x = 0;
				y = 0.5f;
				i = -1;
				z += 1;
			}
		}
		
		x = 0.5f;
		y = 0.0f;
		z = 0.0f;

		for (int i = 0; i <= size - 2; i++) {
			Vector3 temp = new Vector3 (x, y, z);
			if (!((y > 0) && (y < size - 1) && (z > 0) && (z < size - 1))) {
				wallsY.Add(temp);
			}
			x += 1.0f;

			if (temp != Vector3.zero) {
				if (x == size - 0.5f && y < size - 1) {
					x = 0.5f;
					i = -1;
					y += 1;
				} else if (x == size - 0.5f && y == size - 1 && z < size - 1) {
					x = 0.5f;
					y = 0;
					i = -1;
					z += 1;
				}
			}
		}

		x = 0.0f;
		y = 0.0f;
		z = 0.5f;

		for (int i = 0; i < size ; i++) {
			Vector3 temp = new Vector3(x, y, z);
			if (!((y > 0) && (y < size - 1) && (x > 0) && (x < size - 1))) {
				wallsZ.Add(temp);
			}
			x += 1.0f;
			if (x == size && y < size - 1) {
				x = 0f;
				i = -1;
				y ++;
			} else if ((x == size) && (y == size - 1) && (z < size - 1.5f)) {
				x = 0;
				y = 0;
				i = -1;
				z += 1;
			}
		}
	}
	
	/// <summary>
	/// Marks each cell with all coordinates in 1..size-2: (size-2)³ cells, 27 of 125 for size 5.
	/// </summary>
	private void MarkCore () {
		
		float x = 1.0f;
		float y = 1.0f;
		float z = 1.0f;
		
		for (int i = 0; i < size - 2; i++) {
			Vector3 temp = new Vector3 (x, y, z);
			visPoints.Add(temp);
			x += 1.0f;
			if (x == size - 1 && y < size - 2) {
				x = 1;
				i = -1;
				y += 1;
			} else if ((x == size - 1 ) && (y == size - 2) && (z < size - 2)) {
				x = 1;
				y = 1;
				i = -1;
				z += 1;
			}
		}
	}
	
	private void PlaceWalls () {
		
		foreach (Vector3 item in wallsX) {
			Instantiate(wallX, item, Quaternion.identity);
		}

		foreach (Vector3 item in wallsY) {
			Instantiate(wallY, item, Quaternion.identity);
		}

		foreach (Vector3 item in wallsZ) {
			Instantiate(wallZ, item, Quaternion.identity);
		}
	}

	private void Collect () {

		GameObject[] mazeParts = GameObject.FindGameObjectsWithTag("MazePart");

		// The parent takes the parts at the grid centre and then moves to zero, shifting each by
		// -(size*0.5-0.5) per axis.
		mazeParent.position = new Vector3(size * 0.5f - 0.5f, size *0.5f - 0.5f, size *0.5f - 0.5f);

		for (int i = 0; i < mazeParts.Length; i++) {
			mazeParts[i].transform.parent = mazeParent;
		}
		mazeParent.position = Vector3.zero;

		Transform coreParent = Instantiate (coreCube, Vector3.zero, Quaternion.identity) as Transform;//телепортируем core внутрь лабиринта
		// Size-2 spans the core; the extra 0.2 overlaps the shell, so size 5 gives 3.2.
		coreParent.localScale = new Vector3(size-2, size-2, size-2) + new Vector3(0.2f, 0.2f, 0.2f);
		coreParent.parent =mazeParent;

		Transform glassParent = Instantiate (glass, Vector3.zero, Quaternion.identity) as Transform;
		glassParent.transform.localScale = new Vector3 (0.15f, size, size + 0.49f);
		// Sits 0.17 past the half-width; for size 5 at x -2.67.
		glassParent.transform.position = Vector3.zero - Vector3.right * size * 0.5f - Vector3.right * 0.17f;
		glassParent.parent = mazeParent;
		
		// Each pane copies the previous one, so the second keeps the x-facing scale and the fourth
		// the z-facing scale set on the third.
		glassParent = Instantiate (glassParent, Vector3.zero, Quaternion.identity) as Transform;
		glassParent.transform.position = Vector3.zero + Vector3.right * size * 0.5f + Vector3.right * 0.17f;
		glassParent.parent = mazeParent;
		
		glassParent = Instantiate (glassParent, Vector3.zero, Quaternion.identity) as Transform;
		glassParent.transform.localScale = new Vector3 (size + 0.49f, size, 0.15f);
		glassParent.transform.position = Vector3.zero + Vector3.forward * size * 0.5f + Vector3.forward * 0.17f;
		glassParent.parent = mazeParent;
		
		glassParent = Instantiate (glassParent, Vector3.zero, Quaternion.identity) as Transform;
		glassParent.transform.position = Vector3.zero - Vector3.forward * size * 0.5f - Vector3.forward * 0.17f;
		glassParent.parent = mazeParent;
	}
}
