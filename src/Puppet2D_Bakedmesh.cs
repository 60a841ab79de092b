/*
 * Each frame, also in edit mode, bakes the skinned mesh and moves child i to vertex i, skipping
 * NaN vertices with a warning; there must be no more children than vertices.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Puppet2D_Bakedmesh : MonoBehaviour {

	public SkinnedMeshRenderer			skin;
	

	void Start () {
		
		skin			= GetComponent<SkinnedMeshRenderer>();
	
	}

	void Update () {
	
		if(skin) {
		
			Mesh frozenMesh = new Mesh();
			skin.BakeMesh(frozenMesh);
			
			int count = 0;
			foreach(Transform child in transform ) {
				
				if(float.IsNaN(frozenMesh.vertices[count].x) == false) {
					
					child.localPosition = frozenMesh.vertices[count];
				} else {
					
					Debug.LogWarning("vertex " + count + " is corrupted");
				}
				count++;
			}
			
			DestroyImmediate(frozenMesh);
		}
	}
}
