/*
 * Saves a screenshot under a timestamped name and, once the file is written, passes its full path
 * and file name to the saveSnapshot method of the host's Android activity.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Runtime.InteropServices;

public class ScreenCapture : MonoBehaviour {


    [DllImport("__Internal")]
    private static extern void savePhoto(string fullPath);

    public void takePhoto() {

        DateTime currentDateTime = System.DateTime.Now;
        // Seventeen digits down to the millisecond, so two captures in the same millisecond share
        // a file name.
        string str = currentDateTime.ToString("yyyyMMddHHmmssfff");
        string fileName = "IMG" + str + ".png";
        string fullPath = Application.persistentDataPath + "/" + fileName;

        // On mobile a bare file name puts the image in persistentDataPath, which matches fullPath.
        Application.CaptureScreenshot(fileName);
        StartCoroutine(sendWhenSaved(fullPath, fileName));

        Debug.Log("SnapShot fullPath:" + fullPath);
    }

    // The screenshot is written when the frame ends, so the host is told once the file exists.
    private IEnumerator sendWhenSaved(string fullPath, string fileName) {
        while (!System.IO.File.Exists(fullPath)) {
            yield return null;
        }
        sendMessageToAndroid("saveSnapshot", fullPath, fileName);
    }

    private void sendMessageToAndroid(string method, params object[] args) {

        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call(method, args);

    }
}
