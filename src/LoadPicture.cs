/*
 * Loads an image file in a coroutine, sends its width-to-height ratio to the size controller,
 * signals completion, then sets it as this object's main texture.
 */
using UnityEngine;
using System.Collections;

public class LoadPicture : MonoBehaviour {


    //载入贴图
	void loadPicture(string path){
        StartCoroutine(load(path));
	}

    IEnumerator load(string path) 
    {
        
        WWW www = new WWW("file://" + path);
        yield return www;

        
        int height = www.texture.height;
        int width = www.texture.width;

        // Float division, e.g. 1920x1080 gives about 1.78.
        float scale = width * 1.0f / height;


        //生成的ARO的大小
        GameObject.Find("AROSizeController").SendMessage("setAroOriginalScale", scale);

        GameObject.Find("MessageReceiver").SendMessage("onLoadFinished");

        this.GetComponent<Renderer>().material.SetTexture("_MainTex", www.texture);
        
	}//end
}
