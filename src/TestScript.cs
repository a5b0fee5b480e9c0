/*
 * Loads the image at the inspector-set path through a file URL and puts it on this object's main
 * texture once the WWW request completes.
 */
using UnityEngine;
using System.Collections;

public class TestScript : MonoBehaviour {
 	public string path;
	// Use this for initialization
	void Start () {
		StartCoroutine(loadPicture(path));
	}
	
	// Update is called once per frame
	void Update () {
	
	}
 	IEnumerator loadPicture(string path){
		using (WWW w = new WWW("file://"+path)) {
			yield return w;
			GetComponent<Renderer>().material.SetTexture("_MainTex",w.texture);
		}
	}
	
}
