/*
 * Sizes and places the messageReciver object, which holds the current content: multiple images, a
 * video, 3D models or other content. changeAROSize resets that transform, then picks one of two
 * models. While the target is tracked, size is normalised to the target and multiplied by
 * messageHandle.magnification. While the target is lost, content is sized to the camera view at a
 * computed depth, placed at that depth, and orientationHandle then reorients it. Scales are width
 * divided by height. targetScale must be set through imageTargetScale and imageScale through
 * setAroOriginalScale before sizing, and Start must already have run.
 */
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

/// <summary>
///  ImageRecognitionAndPlayer：
///  轨迹(领取)状态下设置播放器component_Player_recieve的大小与位置
///  未轨迹(未领取)状态下设置播放器流程与component_Player_collected一致
/// </summary>

public class ChangeSizeToAdapt : MonoBehaviour
{

    /// <summary>
    /// Start reads one component from each of these objects, and every sizing method uses those
    /// components, so all three must be assigned.
    /// </summary>
    public GameObject imageTarget, messageReciver,orientationController;
    private TrackingStateController trackingState;
    private MessageHandle messageHandle;
    private OrientationHandle orientationHandle;

    //图片识别距离手机距离
    public float targetWidth_found { get; private set; }
    public float targetHeight_found { get; private set; }
    public float targetWidth_lost { get; private set; }
    public float targetHeight_lost { get; private set; }

    public float imageScale { get; set; }

    /// <summary>
    /// firstImageScale and aroOriginalScale keep the value given to setAroOriginalScale, even if
    /// imageScale is changed later.
    /// </summary>
    private float firstImageScale, targetScale, aroOriginalScale;

    /// <summary>
    /// Used as the lost-state distance ahead of the camera. imageScale_lost replaces it before
    /// changeSizeNotTracking reads it in changeAROSize.
    /// </summary>
    private float depth_lost = 500;
    private float width_found = 1, height_found = 1;
    private float width_lost = 1, height_lost = 1;

    void Start()
    {
        trackingState = imageTarget.GetComponent<TrackingStateController>();
        messageHandle = messageReciver.GetComponent<MessageHandle>();
        orientationHandle = orientationController.GetComponent<OrientationHandle>();
    }

    //总控制函数
    public void changeAROSize()
    {

        // The transform is reset first so each call starts from identity and unit scale, and sizes
        // never compound. 3D content in the tracked state keeps exactly this reset.
        messageReciver.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
        messageReciver.transform.localPosition = new Vector3(0, 0, 0);
        messageReciver.transform.localScale = new Vector3(1, 1, 1);

        // The tracked size is relative to the target, with its longer side 1. The lost size is in
        // camera units at a depth derived from the near clip plane.
        if (trackingState.isTracking)
        {
            //先计算图片识别距离手机镜头150mm时视频及模型的尺寸大小
            //获取ARO与扫描距离呈150mm时候图片识别的大小
            imageScale_found();
            //改变图像识别时候播放器的大小
            changeSizeTracking();
        }
        else
        {
            //计算ARO与手机镜头呈指定距离值时图片识别的大小
            imageScale_lost();
            //改变丢失图像识别时候播放器的大小
            changeSizeNotTracking();
            //用转换后屏幕尺寸与图片长宽比比较，取最大比例进行转换
            orientationHandle.changeAROOrientation();
        }
        Debug.Log("transform更改完成:messageReciver.transform.localPosition" + messageReciver.transform.localPosition);
        Debug.Log("transform更改完成:messageReciver.transform.localRotation" + messageReciver.transform.localRotation);
        Debug.Log("transform更改完成:messageReciver.transform.localScale" + messageReciver.transform.localScale);
    }

    //识别状态下改变播放器的大小
    public void changeSizeTracking()
    {
        Debug.Log("changeSizeTracking is called");
        // Multiple images are refitted inside the target box, and video gets equal x and z taken
        // from the target width. 3D content keeps the reset scale, and anything else uses the box
        // as it is. Every case except 3D is multiplied by magnification.
        if (messageHandle.lastShownObj == messageHandle.multipleImage)
        {
            multipleImageScale();
            messageReciver.transform.localScale = new Vector3(width_found * messageHandle.magnification, 1, height_found * messageHandle.magnification);
        }
        else if (messageHandle.lastShownObj == messageHandle.video)
        {
            // Example: targetScale 1.5 gives width 1, and targetScale 0.8 gives width 0.8,
            // whatever the video's own aspect.
            width_found = changeVideoTrackingWidth(targetScale, imageScale).x;
            messageReciver.transform.localScale = new Vector3(width_found * messageHandle.magnification, 1, width_found * messageHandle.magnification);
        }
        else if (messageHandle.lastShownObj == messageHandle.static3D || messageHandle.lastShownObj == messageHandle.dynamic3D)
        {
        }
        else
        {
            messageReciver.transform.localScale = new Vector3(width_found * messageHandle.magnification, 1, height_found * messageHandle.magnification);
        }
    }

    //在ARO没有与手机屏幕rgb镜头呈0°直角视角时时，根据ARO与手机摄像头呈150mm值来计算改变的AR图片长度和宽度
    //改变视频播放器的大小和设置播放器与图片的相对位置
    public void changeSizeNotTracking()
    {
        Debug.Log("changeSizeNotTracking is called");
        // Flat content is placed depth_lost ahead of the camera. Both kinds of 3D model sit at z
        // 1.6 with unit scale instead. Video again gets square x and z.
        if (messageHandle.lastShownObj == messageHandle.multipleImage)
        {
            multipleImageScale();
            messageReciver.transform.localScale = new Vector3(width_lost, 1, height_lost);
            messageReciver.transform.localPosition = new Vector3(0, 0, depth_lost);
        }
        else if (messageHandle.lastShownObj == messageHandle.static3D)
        {
            messageReciver.transform.localPosition = new Vector3(0, 0, 1.6f);
        }
        else if (messageHandle.lastShownObj == messageHandle.dynamic3D)
        {
            messageReciver.transform.localPosition = new Vector3(0, 0, 1.6f);
        }
        else if (messageHandle.lastShownObj == messageHandle.video)
        {
            messageReciver.transform.localScale = new Vector3(width_lost, 1, width_lost);
            messageReciver.transform.localPosition = new Vector3(0, 0, depth_lost);
        }
        else
        {
            messageReciver.transform.localScale = new Vector3(width_lost, 1, height_lost);
            messageReciver.transform.localPosition = new Vector3(0, 0, depth_lost);
        }
    }


    /// <summary>
    /// Seeds all three image scales with one value. Later changes to the public imageScale leave
    /// firstImageScale alone.
    /// </summary>
    public void setAroOriginalScale(float scale)
    {
        aroOriginalScale = scale;
        imageScale = scale;
        firstImageScale = scale;
        Debug.Log("setAroOriginalScale:scale = "+ scale);
    }

    //从ImageTargetInterpreter脚本获取识别图片的大小比例
    public void imageTargetScale(float scale)
    {
        targetScale = scale;
    }

    private void imageScale_found()
    {
        //当图片识别距离手机镜头150mm时视频及模型的尺寸大小
        Vector2 size = imageSize_tracking(targetScale, imageScale);
        width_found = size.x;
        height_found = size.y;
        targetWidth_found = size.x;
        targetHeight_found = size.y;

        Debug.Log("imageScale_found:targetScale = " + targetScale);
        Debug.Log("imageScale_found:imageScale = " + imageScale);
        Debug.Log("imageScale_found:size = " + size);

    }


    private void imageScale_lost()
    {
        float imgScale = 0;
        // For multiple images the lost box is built from firstImageScale. All other content uses
        // the current imageScale.
        if (messageHandle.lastShownObj == messageHandle.multipleImage)
        {
            imgScale = firstImageScale;
        }
        else
        {
            imgScale = imageScale;
        }

        // The orientation choice decides which screen axis the view extent in imageSize_lost is
        // measured along.
        bool isLand = isDeviceLand();
        Vector3 size = imageSize_lost(isLand, imgScale);
        width_lost = size.x;
        height_lost = size.y;
        depth_lost = size.z;

        targetWidth_lost = size.x;
        targetHeight_lost = size.y;

        Debug.Log("imageScale_lost:imgScale = " + imgScale);
        Debug.Log("imageScale_lost:targetWidth_lost = " + targetWidth_lost);
        Debug.Log("imageScale_lost:targetHeight_lost = " + targetHeight_lost);
        Debug.Log("imageScale_lost:size = " + size);
    }



    private bool isDeviceLand()
    {
        // Face-up, face-down and unknown orientations fall to the default case and count as
        // portrait.
        switch (orientationHandle.currentOrientation)
        {
            case DeviceOrientation.PortraitUpsideDown:
            case DeviceOrientation.Portrait:
                return false;
            case DeviceOrientation.LandscapeLeft:
            case DeviceOrientation.LandscapeRight:
                return true;
            default:
                return false;
        }
    }

    //多图设置尺寸
    private void multipleImageScale()
    {
        float width = 0;
        float height = 0;

        float imageOriginalScale, targetOriginalWidth, targetOriginalHeight;
        // Refits an image of aspect imageScale inside the box already computed for the current
        // state, so imageScale_found or imageScale_lost must run first. Example: a box of 1 by 0.5
        // (aspect 2) with imageScale 1: since 1 is not above 2, height is 0.5 and width is 0.5.
        // The result is written to both the found and the lost fields.
        if (trackingState.isTracking)
        {
            targetOriginalWidth = targetWidth_found;
            targetOriginalHeight = targetHeight_found;
            imageOriginalScale = targetWidth_found / targetHeight_found;
        }
        else
        {
            targetOriginalWidth = targetWidth_lost;
            targetOriginalHeight = targetHeight_lost;
            imageOriginalScale = targetWidth_lost / targetHeight_lost;
        }

        if (imageScale > imageOriginalScale)
        {
            width = targetOriginalWidth;
            height = targetOriginalWidth / imageScale;
        }
        else
        {
            height = targetOriginalHeight;
            width = targetOriginalHeight * imageScale;
        }

        width_lost = width;
        height_lost = height;

        width_found = width;
        height_found = height;
    }

    /// <summary>
    /// Vector3继承自ValueType,属于值类型，存储在栈中
    /// VR矩形的存储按高度算,图片根据每个图片自己的值来存储
    /// </summary>
    public Vector2 imageSize_tracking(float targetScale, float imageScale)
    {
        Debug.Log("imageSize_tracking:targetScale=" + targetScale + ",imageScale=" + imageScale);
        float width = 0;
        float height = 0;
        // Fits aspect imageScale inside a box whose aspect is targetScale and whose longer side is
        // 1. With targetScale 1.5, imageScale 2 gives 1 by 0.5, and imageScale 1 gives 0.667 by
        // 0.667. With targetScale 0.5, imageScale 1 gives 0.5 by 0.5, and imageScale 0.25 gives
        // 0.25 by 1.
        if (targetScale > 1.0)
        {
            if (imageScale > targetScale)
            {
                width = 1;
                height = width / imageScale;
            }
            else
            {
                height = 1 / targetScale;
                width = height * imageScale;
            }
        }
        else
        {
            if (imageScale > targetScale)
            {
                width = 1 * targetScale;
                height = width / imageScale;
            }
            else
            {
                height = 1;
                width = height * imageScale;
            }
        }
        return new Vector2(width, height);
    }

    //识别状态下计算视频播放器的宽度
    public Vector2 changeVideoTrackingWidth(float targetScale, float imageScale)
    {
        Debug.Log("imageSize_tracking:targetScale=" + targetScale + ",imageScale=" + imageScale);
        float width = 0;
        float height = 0;
        // Unlike imageSize_tracking, width depends only on targetScale, and only the x of the
        // result is used by its caller.
        if (targetScale > 1.0)
        {
            width = 1;
            height = width / imageScale;
        }
        else
        {
            width = 1 * targetScale;
            height = width / imageScale;
        }
        return new Vector2(width, height);
    }


    public Vector3 imageSize_lost(bool isLand, float imgScale)
    {
        Camera camera = Camera.main;
        // fieldOfView is the camera's vertical angle in degrees, converted to radians here for
        // Tan.
        float camFov = Mathf.Deg2Rad * camera.fieldOfView;
        float camDist = camera.nearClipPlane;


        float screenWidth, screenHeight, screenScale;
        // Content goes at twice the near clip distance, and 2 * depth * tan(fov / 2) is the
        // vertical extent visible there. Example: fov 60 and near 0.3 give depth 0.6 and an extent
        // of about 0.693. A portrait 1080 by 1920 view gives screenScale 0.5625 and screenHeight
        // 0.39. A landscape 1920 by 1080 view gives screenScale 0.5625 and screenWidth 1.232.
        float depth = 2.0f * camDist;
        if (!isLand)
        {
            screenWidth = 2 * depth * Mathf.Tan(0.5f * camFov);
            screenScale = (float)camera.pixelWidth / camera.pixelHeight;
            screenHeight = screenWidth * screenScale;
        }
        else
        {
            screenHeight = 2 * depth * Mathf.Tan(0.5f * camFov);
            screenScale = (float)camera.pixelHeight / camera.pixelWidth;
            screenWidth = screenHeight / screenScale;
        }

        float width = 0;
        float height = 0;
        // Images wider than screenScale take screenHeight as their width; others take screenWidth
        // as their height. Using the portrait example, imgScale 1.5 gives 0.39 by 0.26, and
        // imgScale 0.5 gives 0.347 by 0.693.
        if (imgScale > screenScale)
        {
            width = screenHeight;
            height = screenHeight / imgScale;//宽==手机高,宽高都是按宽来计算
        }
        else
        {
            height = screenWidth;//高==手机宽
            width = screenWidth * imgScale;
        }

        Debug.Log("imageSize_lost:isLand=" + isLand + ",imgScale=" + imgScale);
        Debug.Log("imageSize_lost:screenWidth=" + screenHeight + ",screenHeight=" + screenWidth);
        Debug.Log("imageSize_lost:width=" + width + ",height=" + height);
        Debug.Log("imageSize_lost:screenScale=" + screenScale);

        // z carries the depth, so content is placed at the same distance its size was computed
        // for.
        Vector3 size = new Vector3(width, height, depth);
        Debug.Log("imageSize_lost:value=" + size);
        return size;
    }
}
