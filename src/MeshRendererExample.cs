/*
 * Turns the object about its Y axis at 50 degrees per second, reversing direction at set values of
 * the rotation quaternion's y component.
 */
using UnityEngine;

public class MeshRendererExample : MonoBehaviour {
	float dir = 1;
	// Update is called once per frame
	void Update ()
	{
		transform.Rotate (new Vector3(0,dir,0  )*50 * Time.deltaTime);
		// For a pure Y rotation y is the sine of half the angle, so 0.8 is about 106 degrees and
		// 0.3 about 35 degrees; starting from 0 it turns forward first.
		if(transform.rotation.y > 0.8){
			dir = -1;
		}
		if(transform.rotation.y<0.3){
			dir = 1;
		}
	}
}
