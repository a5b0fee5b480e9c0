/*
 * Turns orientation strings from the host into either a screen orientation lock or a content
 * orientation, and rotates the messageReciver object to match while the image target is not
 * tracked. Start caches the three helper components, so the string handlers depend on it having
 * run. changeContentOrientation stores its choice in currentOrientation, changeAROOrientation
 * reads it back, and changeSizeScript then resizes the content.
 */
using UnityEngine;

public class OrientationHandle : MonoBehaviour
{
    public DeviceOrientation currentOrientation;
    public GameObject changeSizeObj;

    public GameObject imageTarget;

    public GameObject messageReciver;

    private ChangeSizeToAdapt changeSizeScript;
    /// <summary>
    /// Hidden in the Inspector; Start fills it from imageTarget, replacing any assigned value.
    /// </summary>
    [HideInInspector]public TrackingStateController trackingStateScript;
    private MessageHandle messageScript;

    private void Start(){
        changeSizeScript = changeSizeObj.GetComponent<ChangeSizeToAdapt>();
        trackingStateScript = imageTarget.GetComponent<TrackingStateController>();
        messageScript = messageReciver.GetComponent<MessageHandle>();
    }


    private void changeOrientation(string orientation)
    {

        // A string that matches no case leaves Screen.orientation unchanged.
        switch (orientation)
        {

            case "SCREEN_ORIENTATION_PORTRAIT":
                Screen.orientation = ScreenOrientation.Portrait;
                break;
            case "SCREEN_ORIENTATION_REVERSE_PORTRAIT":
                Screen.orientation = ScreenOrientation.PortraitUpsideDown;
                break;
            case "SCREEN_ORIENTATION_REVERSE_LANDSCAPE":
                Screen.orientation = ScreenOrientation.LandscapeRight;
                break;
            case "SCREEN_ORIENTATION_LANDSCAPE":
                Screen.orientation = ScreenOrientation.LandscapeLeft;
                break;
            case "SCREEN_ORIENTATION_FULL_SENSOR":
                Screen.orientation = ScreenOrientation.AutoRotation;
                break;

        }
    }



    private void changeContentOrientation(string orientation)
    {


         // Starting at Portrait means an unrecognised string gives portrait content.
         DeviceOrientation deviceOrientation = DeviceOrientation.Portrait;
        switch (orientation)
        {

            case "devicePortrait":
                deviceOrientation = DeviceOrientation.Portrait;
                break;
            case "deviceLandscapeLeft":
                deviceOrientation = DeviceOrientation.LandscapeLeft;
                break;
            case "deviceLandscapeRight":
                deviceOrientation = DeviceOrientation.LandscapeRight;
                break;
            case "deviceUpsideDown":
                deviceOrientation = DeviceOrientation.PortraitUpsideDown;
                break;

        }
        currentOrientation = deviceOrientation;
        Debug.Log("DeviceOrientation"+deviceOrientation);


        // While a target is tracked, only currentOrientation is updated and the content is left as
        // it is.
        if (trackingStateScript.isTracking == false)
        {
            changeAROOrientation();
            changeSizeScript.changeAROSize();

        }

    }



    public void changeAROOrientation()
    {
        // Each case assigns localRotation outright, so repeated calls don't build up;
        // deviceLandscapeLeft, for example, gives Euler(180, -90, 90). Other values such as FaceUp
        // keep the previous rotation.
        switch (currentOrientation)
        {

            case DeviceOrientation.Portrait:
                messageReciver.transform.localRotation = Quaternion.Euler(270, -90, 90);
                break;

            case DeviceOrientation.LandscapeLeft:
                messageReciver.transform.localRotation = Quaternion.Euler(180, -90, 90);
                break;
            case DeviceOrientation.LandscapeRight:
                messageReciver.transform.localRotation = Quaternion.Euler(0, -90, 90);
                break;
            case DeviceOrientation.PortraitUpsideDown:
                messageReciver.transform.localRotation = Quaternion.Euler(90, -90, 90);
                break;

            default:
                break;

        }

        // Found by name on every call, so an object named ARCamera carrying ConvertCamera must
        // exist. When dir is 0 and a 3D object was last shown, the content gets an extra half turn
        // about its local Y axis on top of the rotation just set.
        int direction = GameObject.Find("ARCamera").GetComponent<ConvertCamera>().dir;
        if(direction==0){
            if(messageScript.lastShownObj == messageScript.static3D || messageScript.lastShownObj == messageScript.dynamic3D)
            {
                messageReciver.transform.Rotate(new Vector3(0f,180f,0f));
            }
        }
    }
}
