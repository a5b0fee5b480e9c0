/*
 * At start, passes a fixed model file path to the LoadObj component on the same object.
 */
using UnityEngine;

public class TestSimpleObj : MonoBehaviour {

	// Use this for initialization
	void Start () {
		GetComponent<LoadObj>().load("E:/21/feiji.obj");
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
