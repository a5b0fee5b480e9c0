/*
 * Switches the device camera between front and back from a string command. After 1.2 seconds it
 * rotates the background plane when the front camera was chosen, then asks the object named
 * AROSizeController to run changeAROSize. dir stays readable by gesture scripts. Its initial value
 * of -1 means no switch has happened yet.
 */
using UnityEngine;
using System.Collections;
using Vuforia;


public class ConvertCamera : MonoBehaviour {
    public GameObject backgroundPlane;//用于赋值翻转
    public bool isCameraFront = false;
    //0为前置，1为后置  
    public int dir = -1;

    //---相机转换---
    public void ConvertCameraDir(string direction)
    {

        // Only 0 selects the front camera, and any other number selects the back. Non-numeric text
        // makes int.Parse throw before the camera is stopped.
        dir = int.Parse(direction);
        CameraDevice.Instance.Stop();  //关闭当前相机
        CameraDevice.Instance.Deinit();
        if (dir == 0)
        {
            CameraDevice.Instance.Init(CameraDevice.CameraDirection.CAMERA_FRONT); //调用前置相机
            isCameraFront = true;
            
        }
        else
        {
            CameraDevice.Instance.Init(CameraDevice.CameraDirection.CAMERA_BACK); //调用后置相机
            isCameraFront = false;
        }
        //vuforia中开启摄像机的设置
        CameraDevice.Instance.Start();

        //根据开启摄像机的前置后置判断backgroundPlane的翻转
        StartCoroutine(Convert(dir)); //更换完相机1.2秒钟之后再发送反射信号改变ARO大小
    }


    //---背景信号转换---
    IEnumerator Convert(int cameraDir)
    {
        yield return new WaitForSeconds(1.2f);
        // For the back camera the plane keeps whatever rotation it already has. An active object
        // named AROSizeController must exist for the message that follows.
        if (cameraDir == 0)
        {
           backgroundPlane.transform.localRotation = Quaternion.Euler(new Vector3(-180, -90, -90));
        }
             //调用ChangeSizeToAdapt中changeAroSize方法，重新改变AOR显示的大小，原因：来回摄像头切换后之前改变后的大小会置空
              GameObject.Find("AROSizeController").SendMessage("changeAROSize");

    }

}
