using System;
using UnityEngine;
using System.Collections;
using System.Runtime.InteropServices;

public class HistoryLoadModel : MonoBehaviour
{
    //-------------
    //  iOS & unity
    //   交互代码
    //-------------

#if UNITY_IPHONE
    [DllImport("__Internal")]

    private static extern void sendMessageToiOS(string lastShownObjName);
#endif

    //--------------
    //  unity 初始化
    //--------------
    void Start()
    {
        sendMessageToAndroid("historySceneStarted");
    }

    void Update()
    {

    }

    //清除前一个对象
    private void ClearLastObject()
    {
        transform.localPosition = new Vector3(0, 0, 0);
        transform.localRotation = Quaternion.Euler(0, 0, 0);
        transform.localScale = new Vector3(1f, 1f, 1f);

        GameObject oldObj = transform.GetChild(0).gameObject;
        DestroyImmediate(oldObj);
        oldObj = null;
        Resources.UnloadUnusedAssets();
        Caching.CleanCache();
        System.GC.Collect();
        Debug.Log("销毁对象");
    }

#region 静态
    public void LoadStatic3D(String path)
    {
        if (transform.childCount > 0)
        {
            DestroyImmediate(transform.GetChild(0).gameObject);
            Resources.UnloadUnusedAssets();
            Caching.CleanCache();
            System.GC.Collect();
        }

        Examples obj = GetComponent<Examples>();
        obj.url = "file://" + path;
        obj.historyLoadModel = this;
        obj.Example6();
    }

    #endregion

#region 动态
    public void LoadDynamic3D(String path)
    {
        StartCoroutine(loadModel("file://" + path));
    }

    public void onLoaded(GameObject obj)
    {
        obj.transform.parent = transform;
        obj.transform.localPosition = gameObject.transform.localPosition;
        obj.transform.localRotation = Quaternion.Euler(-90, 0, -180);
        obj.transform.localScale = new Vector3(1f, 1f, 1f);

        Vector3 size;
        if (obj.transform.childCount == 0)
        {
            size = obj.GetComponent<MeshFilter>().mesh.bounds.size;
        }
        else
        {
            size = obj.GetComponentInChildren<MeshFilter>().mesh.bounds.size;
        }
        float maxSize = Mathf.Max(size.x, size.y, size.z);
        Debug.Log("obj max=" + maxSize);
        float scale = 1f / maxSize;
        obj.transform.localScale = new Vector3(scale, scale, scale);
    }

    private IEnumerator loadModel(string path)
    {
        using (WWW www = new WWW(path))
        {
            yield return www;
            if (www.error != null)
            {
                throw new Exception("WWW download had an error:" + www.error);
            }

            AssetBundle bundle = www.assetBundle;

            AssetBundleRequest request = bundle.LoadAllAssetsAsync<GameObject>();

            yield return request;
            GameObject perfab = request.asset as GameObject;

            if (transform.childCount > 0)
            {
                DestroyImmediate(transform.GetChild(0).gameObject);
            }
            GameObject obj = (GameObject)Instantiate(perfab); 
            obj.transform.parent = transform;
            obj.transform.localPosition = perfab.transform.position;
            obj.transform.localRotation = perfab.transform.localRotation;
            obj.transform.localScale = perfab.transform.localScale;

            //释放
            bundle.Unload(false);
            sendMessageToAndroid("historyLoadFinished", "Dynamic3D");
        }
    }

    private void sendMessageToAndroid(string method, params object[] args)
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call(method, args);
    }
#endregion
}
