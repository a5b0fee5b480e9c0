/*
 * Loads an OBJ model from url and hands the new GameObject (named after the file, with a
 * MeshFilter holding the mesh ObjImporter builds and a MeshRenderer) to whichever of loadObj and
 * historyLoadModel was set. A download error ends the coroutine with an exception, so nothing is
 * handed on.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections;

public class Examples : MonoBehaviour {

	public string url;
	public LoadObj loadObj;
	public HistoryLoadModel historyLoadModel;

	public void Example6(){
		StartCoroutine(load());
	}

	IEnumerator load(){
		using (WWW www = new WWW(url))
		{
			yield return www;
			if (www.error != null)
			{
				throw new Exception("WWW download had an error:" + www.error);
			}

			GameObject obj = new GameObject(Path.GetFileNameWithoutExtension(url));
			obj.AddComponent<MeshFilter>().mesh = new ObjImporter().ImportText(www.text);
			obj.AddComponent<MeshRenderer>();

			if (loadObj != null) {
				loadObj.onLoaded(obj);
			} else if (historyLoadModel != null) {
				historyLoadModel.onLoaded(obj);
			}
		}
	}
}
