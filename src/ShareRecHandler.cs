/*
 * Starts and stops ShareREC screen recording and reports each outcome to the host's current
 * Android activity by method name.
 */
using UnityEngine;
using cn.sharerec;
using UnityEngine.UI;

public class ShareRecHandler : MonoBehaviour {

    void Start () {

    }

    void Update () {

    }

    public void startRecorderView()
    {
        if (ShareREC.IsAvailable())
        {
            // The started callback is registered before recording begins, so the start is reported
            // to the host.
            ShareREC.OnRecorderStartedHandler = onRecorderStarted;
            ShareREC.StartRecorder();
        }
        else {

            sendMessageToAndroid("onUnityStartRecorderError");
        }
       
    }

    public void stopRecorderView()
    {
        ShareREC.OnRecorderStoppedHandler = OnRecorderStopped;
        ShareREC.StopRecorder();

    }

    public void onRecorderStarted()
    {
        sendMessageToAndroid("onUnityRecorderStarted");
        
    }

    public void OnRecorderStopped()
    {
        // The last id in the list is taken as the recording just made; with no local videos the
        // host is sent nothing.
        long[] videos = ShareREC.ListLocalVideos();
        if (videos.Length > 0)
        {   
            string recorderPath = ShareREC.GetLocalVideoPath(videos[videos.Length - 1]);
            sendMessageToAndroid("onUnityRecorderPath",recorderPath);
        }
    }

    private void sendMessageToAndroid(string method, params object[] args) {

        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        // Calls the named Java method with args on the current activity, which exists only on
        // Android.
        jo.Call(method, args);

    }
}
