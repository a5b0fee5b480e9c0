/*
 * Sets a fixed local path on the AnimatedGifPlayer on the same object and calls Init at start; the
 * on-screen button sets the same path and calls Init again, reloading the GIF.
 */
using UnityEngine;

public class TestGif : MonoBehaviour {

	// Use this for initialization
	void Start () {
		GetComponent<AnimatedGifPlayer.AnimatedGifPlayer>().FilePath = 
			"E:/SVN/src/Unity/ARCN/Assets/StreamingAssets/aaac.gif";
		GetComponent<AnimatedGifPlayer.AnimatedGifPlayer>().Init();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	void OnGUI(){
		
		if(GUI.Button( new Rect(20,20,200,50), "disable" )){
			GetComponent<AnimatedGifPlayer.AnimatedGifPlayer>().FilePath = 
				"E:/SVN/src/Unity/ARCN/Assets/StreamingAssets/aaac.gif";
			GetComponent<AnimatedGifPlayer.AnimatedGifPlayer>().Init();
		}
	}
	
}
