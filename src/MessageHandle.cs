/*
 * Receives string messages that name what to display, and routes each one to its display object.
 * Each onLoad handler clears isLoaded, records the target in lastShownObj, hides every display
 * through disableAll, activates the target and starts its loader. The loader later calls
 * onLoadFinished. That call sets isLoaded, resizes through ChangeSizeToAdapt, reveals video after
 * a delay, and calls loadFinished on the Android activity with the shown object's name. clear runs
 * on every application pause; it hides everything and releases what lastShownObj held.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;
using System.Runtime.InteropServices;

public class MessageHandle : MonoBehaviour {

    public GameObject imageView;       //图片      单张静态图片
    public GameObject static3D;        //静态3D
    public GameObject gifView;         //GIF图片   单张动态gif图片
    public GameObject multipleImage;   //图集      多张静态图片
    public GameObject video;           //视频      
    public GameObject dynamic3D;     //动态3D    序列帧图

	//当前显示的对象
    public GameObject lastShownObj { get; private set; }

    /// <summary>
    /// True from onLoadFinished until the next onLoad handler runs.
    /// </summary>
    public bool isLoaded {get; private set;}

    public GameObject changeSizeObj;
    /// <summary>
    /// Read by LoadMultiplePicture while tracking. setMagnification sets it, and disableAll resets
    /// it to 1.
    /// </summary>
    [HideInInspector]
    public float magnification = 1.0f;
    private ChangeSizeToAdapt changeSizeScript;

    private OrientationHandle orientationScript;

    void Start() {
        changeSizeScript = changeSizeObj.GetComponent<ChangeSizeToAdapt>();
        orientationScript = GameObject.Find("OrientationController").GetComponent<OrientationHandle>();
    }

    void setMagnification(string magnification) {
        float value;
        // Parsed with the invariant culture. An unparsable string keeps the previous value.
        if (float.TryParse(magnification, NumberStyles.Float, CultureInfo.InvariantCulture, out value)) { this.magnification = value; }
        Debug.Log("wy***" + this.magnification);
    }

    // 显示图集
    void onLoadMultipleImage(string args)
    {
        isLoaded = false;
        lastShownObj = multipleImage;
        // disableAll runs after lastShownObj is set and before the target is activated, so the
        // target ends up as the only active display. It also discards any magnification set before
        // this call.
        disableAll();
        multipleImage.SetActive(true);
        multipleImage.SendMessage("loadPictures", args);
    }

    // 显示图片
    void onLoadPicture(string path){
        isLoaded = false;
        lastShownObj = imageView;
        disableAll();
        imageView.SetActive(true);
        imageView.SendMessage("loadPicture", path);
    }

    //显示gif
    void onLoadGif(string path){
        isLoaded = false;
        lastShownObj = gifView;
        disableAll();
        gifView.SetActive(true);
        // FilePath must be assigned before Init, which starts the gif player.
        gifView.GetComponent<AnimatedGifPlayer.AnimatedGifPlayer>().FilePath = path;
        gifView.GetComponent<AnimatedGifPlayer.AnimatedGifPlayer>().Init();
    }

    // 加载静态模型
    void onLoadObj(string path){
        isLoaded = false;
        lastShownObj = static3D;
        disableAll();
        static3D.SetActive(true);
        static3D.GetComponent<LoadObj>().load(path);
    }

    /// 加载视频
    void onLoadVideo(string path){
        // The video and Icon renderers are hidden first. showVideo reveals the main renderer again
        // after loading finishes.
        video.GetComponent<Renderer>().enabled = false;
        GameObject icon = video.transform.Find("Icon").gameObject;
        icon.GetComponent<Renderer>().enabled = false;

        // The path's last character is a type flag. "0" selects Mobile/Diffuse, "1" selects the
        // filter shader, and any other value keeps the current shader. For example, "/x/clip.mp40"
        // plays "/x/clip.mp4" unfiltered.
        string videoType = path.Substring(path.Length - 1, 1);
        path = path.Substring(0, path.Length - 1);
        Debug.Log("videoType:" + videoType);
        Debug.Log("videopath:" + path);

        isLoaded = false;
        lastShownObj = video;
        disableAll();
        video.SetActive(true);

        if (videoType.Equals("0"))
        {
            // Mobile/Diffuse 无滤镜
            video.GetComponent<MeshRenderer>().material.shader = Shader.Find("Mobile/Diffuse");
        }
        else if (videoType.Equals("1"))
        {
            // VideoShader/FilterfColor 有滤镜
            video.GetComponent<MeshRenderer>().material.shader = Shader.Find("VideoShader/FilterfColor");
        }
        // The path with the flag removed is handed to VideoPlaybackBehaviour.
        video.GetComponent<VideoPlaybackBehaviour>().m_path = path;
    }

    // 加载动态模型
    void onLoad3D(string path) {
        isLoaded = false;
        lastShownObj = dynamic3D;
        disableAll();
        dynamic3D.SetActive(true);
        dynamic3D.SendMessage("load3D", path);
    }

    // OnLoadFinished在文件载入完成后被调用
    public void onLoadFinished() {
        isLoaded = true;
        changeSizeScript.changeAROSize();


        // For video, the Video object is sent pause, and the renderer reappears 0.3 seconds later
        // through the coroutine.
        if (lastShownObj == video)
        {
            StartCoroutine(showVideo());
            GameObject.Find("Video").SendMessage("pause", string.Empty);
        }

        //发送载入完成消息至安卓
        sendMessageToAndroid("loadFinished", lastShownObj.name);
    }

    IEnumerator showVideo() {
        yield return new WaitForSeconds(0.3f);
        video.GetComponent<Renderer>().enabled = true;
    }

    // 隐藏所有显示对象
    public void disableAll() {
        // Resetting here means each new load starts at magnification 1.
        magnification = 1.0f;

        imageView.SetActive(false);
        static3D.SetActive(false);
        gifView.SetActive(false);
        multipleImage.SetActive(false);
        video.SetActive(false);
        dynamic3D.SetActive(false);
    }

    // 释放当前显示对象占用的资源
    void clear() {
        disableAll();

        // Returns early when nothing has been shown yet. The hiding above has already happened.
        if (lastShownObj == null) { return; }

        // The 3D displays get their transforms reset to identity and their loaded children
        // destroyed.
        if (lastShownObj == dynamic3D)
        {
            dynamic3D.transform.localPosition = new Vector3(0, 0, 0);
            dynamic3D.transform.localRotation = Quaternion.Euler(0, 0, 0);
            dynamic3D.transform.localScale = new Vector3(1, 1, 1);

            if (dynamic3D.transform.childCount > 0) {
                GameObject obj = dynamic3D.transform.GetChild(0).gameObject;
                Destroy(obj);
            }
        }
        else if (lastShownObj == static3D)
        {
            static3D.transform.localPosition = new Vector3(0, 0, 0);
            static3D.transform.localRotation = Quaternion.Euler(0, 0, 0);
            static3D.transform.localScale = new Vector3(1, 1, 1);
            // Iterating from the last index keeps the remaining indices valid while
            // DestroyImmediate removes children.
            for (int i = static3D.transform.childCount - 1; i >= 0; i--) {
                GameObject obj = static3D.transform.GetChild(i).gameObject;
                Destroy(obj.GetComponent<MeshRenderer>());
                Destroy(obj.GetComponent<MeshFilter>());
                DestroyImmediate(obj);
                obj = null;
            }
            
        }
        else if (lastShownObj == video)
        {
            // The seek position is rewound, the player stopped and the init flags cleared, so the
            // next video load initializes again.
            video.GetComponent<VideoPlaybackBehaviour>().mSeekPosition = 0;
            video.GetComponent<VideoPlaybackBehaviour>().VideoPlayer.Stop();
            video.GetComponent<VideoPlaybackBehaviour>().mIsInited = false;
            video.GetComponent<VideoPlaybackBehaviour>().mInitInProgess = false;
            video.GetComponent<Renderer>().material.mainTexture = null;
        }
        else if (lastShownObj == multipleImage)
        {
            // The list on LoadMultiplePicture is emptied in place, so its next load starts from an
            // empty list.
            var textureList = multipleImage.GetComponent<LoadMultiplePicture>().list;
            textureList.Clear();
            textureList = null;
            multipleImage.GetComponent<Renderer>().material.mainTexture = null;
        }
        else if (lastShownObj == imageView)
        {
            imageView.GetComponent<Renderer>().material.mainTexture = null;
        }
        else if (lastShownObj == gifView)
        {
            gifView.GetComponent<Renderer>().material.mainTexture = null;
        }
            // Unloading, cache cleaning and collection run after every clear that passes the null
            // check.
            Resources.UnloadUnusedAssets();
            Caching.CleanCache();
            System.GC.Collect();
       
    }

    // 恢复显示最后载入的对象
    public void enableLastShown(){
        if (lastShownObj != null){
            lastShownObj.SetActive(true);
        }
    }

    // 重置3Model为初始状态
    public void reset3D(){
        // Forwarded by SendMessage to the components on whichever object was shown last.
        lastShownObj.SendMessage("reset3D");
    }

    // 重新进入识别
    public void initCloudReco(){
        // Reloads the scene at build index 0.
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
    }

    // 向Android发送消息
    void sendMessageToAndroid(string method, params object[] args) {
        // Calls the named instance method on the Unity player's current Activity through JNI,
        // passing args.
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
        
            // 获取当前Activity
            using (AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
                activity.Call(method, args);
            }
        }
    }

    [DllImport("__Internal")]
    private static extern void sendMessageToiOS(string lastShownObjName);

    /// <summary>
    /// Called with true on pause and false on resume. clear runs in both cases.
    /// </summary>
    void OnApplicationPause(bool pause) {
        clear();
    }
}
