/*
 * Receives the scan line's active and deactive messages from SimpleCloudRecoHandle: shows and
 * hides the line by its renderer, so the object stays active and can still receive active.
 */
using UnityEngine;

public class ScanLineHandle : MonoBehaviour {

	void active(){
		GetComponent<Renderer>().enabled = true;
	}

	void deactive(){
		GetComponent<Renderer>().enabled = false;
	}
}
