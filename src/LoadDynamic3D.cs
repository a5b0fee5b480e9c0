/*
 * Loads a GameObject from a local asset bundle and puts it under this object as its only child.
 * load3D first unloads any previously kept bundle and then starts the coroutine. The coroutine
 * removes the current child, waits for the file, instantiates the first loaded asset and then
 * messages the MessageReceiver object.
 */
using System;
using UnityEngine;
using System.Collections;

public class LoadDynamic3D : MonoBehaviour
{
    private AssetBundle bundle;

    void Start()
    {

    }
    void Update()
    {
    }

    private void load3D(string path)
    {
        Debug.Log("file://" + path);
        if (bundle != null)
        {
            bundle.Unload(true);
            Debug.Log("Unload");
        }
        StartCoroutine(loadModel("file://" + path));
    }

    private IEnumerator loadModel(string path)
    {
        Debug.Log("loadModel");
        if (transform.childCount > 0)
        {
            // Removed at once, so the new instance becomes child 0.
            DestroyImmediate(transform.GetChild(0).gameObject);
        }
        using (WWW www = new WWW(path))
        {
            yield return www;
            if (www.error != null)
            {
                // Throwing ends the coroutine, so no completion message is sent.
                throw new Exception("WWW download had an error:" + www.error);
            }

            bundle = www.assetBundle;

            AssetBundleRequest request = bundle.LoadAllAssetsAsync<GameObject>();

            yield return request;
            // With LoadAllAssetsAsync, asset is the first of the loaded assets.
            GameObject perfab = request.asset as GameObject;

            GameObject obj = (GameObject)Instantiate(perfab);
            obj.transform.parent = transform;
            obj.transform.localPosition = perfab.transform.position;
            obj.transform.localRotation = perfab.transform.localRotation;
            obj.transform.localScale = perfab.transform.localScale;
            //释放
            bundle.Unload(false);

            //通知模型已加载完毕
            GameObject.Find("MessageReceiver").SendMessage("onLoadFinished");
        }
    }
}
