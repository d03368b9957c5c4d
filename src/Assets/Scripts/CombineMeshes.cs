using UnityEngine;
using System.Collections.Generic;

public class CombineMeshes : MonoBehaviour {

	// join the meshes of the maze parts into this object's mesh, so the walls draw as one
	public void CombineInOneMesh () {
		MeshFilter[] filters = GetComponentsInChildren<MeshFilter>();
		List<CombineInstance> combine = new List<CombineInstance>();
		Matrix4x4 toLocal = transform.worldToLocalMatrix;
		foreach (MeshFilter f in filters) {
			if(f.transform == transform || f.mesh == null) {
				continue;
			}
			CombineInstance c = new CombineInstance();
			c.mesh = f.mesh;
			c.transform = toLocal * f.transform.localToWorldMatrix;
			combine.Add(c);
			f.renderer.enabled = false;
		}
		Mesh mesh = new Mesh();
		mesh.CombineMeshes(combine.ToArray());
		GetComponent<MeshFilter>().mesh = mesh;
	}
}
