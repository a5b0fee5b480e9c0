/*
 * At start, adds a renderer and a filter holding a new empty mesh to this object, so it draws
 * nothing until vertices are assigned.
 */
using UnityEngine;
public class TestObj : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Mesh mesh = new Mesh ();
		ObjImporter objImporter = new ObjImporter();
		MeshRenderer meshRenderer = gameObject.AddComponent<MeshRenderer>();
		MeshFilter meshFilter = gameObject.AddComponent<MeshFilter>();
		meshFilter.mesh = mesh;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
