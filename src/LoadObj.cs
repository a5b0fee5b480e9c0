using UnityEngine;

public class LoadObj : MonoBehaviour {

	public GameObject mark;

	public void load(string path){

		Examples examples = GetComponent<Examples>();

		examples.url = "file://" + path;

		examples.loadObj = this;
		examples.Example6();
	}

	public void onLoaded(GameObject obj){
		// Only child 0 is destroyed before unused assets are unloaded and memory is collected.
		if (transform.childCount > 0) {
            DestroyImmediate(transform.GetChild(0).gameObject);
            Resources.UnloadUnusedAssets ();
            Caching.CleanCache ();
            System.GC.Collect ();
		}

		obj.transform.parent = this.transform;

        obj.transform.localPosition = this.gameObject.transform.localPosition;
        obj.transform.localRotation = Quaternion.Euler(-90,0,-180);
        obj.transform.localScale = new Vector3 (1, 1, 1);

		Vector3 obj_size;

		if(obj.transform.childCount == 0){
			obj_size = obj.GetComponent<MeshFilter> ().mesh.bounds.size;
		}else{
			obj_size = obj.GetComponentInChildren<MeshFilter> ().mesh.bounds.size;
		}
			
		float obj_max = Mathf.Max (obj_size.x, obj_size.y, obj_size.z);
		Debug.Log ("obj max=" + obj_max);
		float target_min = 0;

        Vector3 targetSize = GameObject.Find("CloudRecognition").GetComponent<SimpleCloudRecoHandle>().targetSize;

			  target_min = Mathf.Min (targetSize.x, targetSize.y);
					Debug.Log("taget min= "+target_min);
					Debug.Log("sizeMark= "+targetSize);
		// For example, a 480x360 target gives min 360, and 360/240 = 1.5. A zero minimum falls
		// back to 1. The model's largest mesh extent is then scaled to that value.
		target_min = target_min / 240;
		target_min = target_min == 0 ? 1 : target_min;
		float scale = target_min / obj_max;
		obj.transform.localScale = new Vector3 (scale, scale, scale);

        GameObject.Find("MessageReceiver").SendMessage("onLoadFinished");
	}
}
