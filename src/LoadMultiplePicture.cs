/*
 * Shows an album of local images on this object's renderer and lets the user step through them.
 * MessageHandle sends loadPictures with a "directory#name1,name2,..." string. The load coroutine
 * reads each file in order into list. The first file sets the reference width/height ratio,
 * notifies AROSizeController and MessageReceiver, and is displayed. After that, slideImage (driven
 * by a signed distance string) and Update (driven by a touch swipe) both move currentPositon
 * around the list with wrap-around. Each then resizes the parent so the chosen image fits the size
 * ChangeSizeToAdapt reports for the tracked or untracked state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class LoadMultiplePicture : MonoBehaviour {

	private Renderer textureRenderer;
    private Vector2 touchDown;
    private Vector2 touchUp;

    /// <summary>
    /// Index into list of the image now shown. The modulo steps keep it in 0..pictureCount-1.
    /// </summary>
    private int currentPositon = 0;
    //图的数量
    private int pictureCount;
    //纹理贴图
    public List<Texture2D> list = new List<Texture2D>();

    //载入前的相册卡片大小
    private float width_found;
    private float height_found;

    //载入后的相册卡片大小
    private float width_lost;
    private float height_lost;
    //图片宽高比
    private float scale;

    /// <summary>
    /// Found by name in Start. changeTargetSize copies its four target sizes into the fields above.
    /// </summary>
    private ChangeSizeToAdapt changeSizeScript;

    /// <summary>
    /// isTracking picks between the found and lost sizes, and decides whether magnification is
    /// applied.
    /// </summary>
    private TrackingStateController trackingStateScript;

    //屏幕方向
    private OrientationHandle orientationScript;

    /// <summary>
    /// Supplies magnification, which only affects the size while tracking.
    /// </summary>
    private MessageHandle messageHandle;

	// Use this for initialization
	void Start () {
        // Each lookup is by object name, so AROSizeController, ImageTarget, OrientationController
        // and MessageReceiver must exist in the scene when this component starts.
        changeSizeScript = GameObject.Find("AROSizeController").GetComponent<ChangeSizeToAdapt>();
        trackingStateScript = GameObject.Find("ImageTarget").GetComponent<TrackingStateController>();
        orientationScript = GameObject.Find("OrientationController").GetComponent<OrientationHandle>();
        messageHandle = GameObject.Find("MessageReceiver").GetComponent<MessageHandle>();
	
	}
	
    //载入文件
    private void  loadPictures(string args)
    {
        // The renderer is fetched here rather than in Start, so loadPictures must run before
        // slideImage or a swipe uses textureRenderer.
        textureRenderer = GetComponent <Renderer>();
        StartCoroutine(load(args));
    }

    //path#picturePath1,picturePath2,picturePath3,...
    // 读取已下载的图片
    private IEnumerator load(string args)
    {
        // Part 0 of the split is the directory and part 1 the comma-separated file names. For
        // example, "dir#1.jpg,2.jpg" gives path "dir" and the names 1.jpg and 2.jpg.
        string[] paramStrings = args.Split("#".ToCharArray());


        string path = paramStrings[0];
        string[] fileNames = paramStrings[1].Split(",".ToCharArray());

        for (int i = 0; i < fileNames.Length; i++)
        {
            // pictureCount is the full name count before any later file has finished, so swipes
            // during loading can wrap onto images not yet in list. The list.Count checks further
            // down then skip the display step.
            pictureCount = fileNames.Length;  
            WWW www = new WWW("file://" + path + "/" + fileNames[i]);
            yield return www;

            // The texture is added whatever the read result, so index i in list matches name i.
            list.Add(www.texture);
            // Only the first image sets scale and triggers the load notice and display. For
            // example, a 1600x1200 image gives scale 1.333.
            if (i == 0 && www.texture != null) {

                float height = www.texture.height;
                float width = www.texture.width;

                scale = width / height;
                Debug.Log("multiplefirstscale" + scale);
                // AROSizeController receives the first picture's ratio before onLoadFinished asks
                // ChangeSizeToAdapt to resize.
                GameObject.Find("AROSizeController").SendMessage("setAroOriginalScale", scale);

                GameObject.Find("MessageReceiver").SendMessage("onLoadFinished");

                // Refreshes the cached sizes after AROSizeController has been given the new ratio.
                changeTargetSize();
                textureRenderer.material.SetTexture("_MainTex", www.texture);
                currentPositon = 0;
            }
        }
    
    }

    /// <summary>
    /// Copies the current found and lost target sizes from ChangeSizeToAdapt. It runs before every
    /// resize, so the values reflect that script's latest state.
    /// </summary>
    public void changeTargetSize() {
        width_lost = changeSizeScript.targetWidth_lost;
        height_lost = changeSizeScript.targetHeight_lost;
        width_found = changeSizeScript.targetWidth_found;
        height_found = changeSizeScript.targetHeight_found;
    }

    /// <summary>
    /// A positive distance moves to the next image; zero or negative moves to the previous one. It
    /// then resizes and retextures. float.Parse here uses the current culture.
    /// </summary>
    public void slideImage(string str) {
        float distance = float.Parse(str);
        if (distance > 0) {
            currentPositon++;
            currentPositon = currentPositon % pictureCount;
        }else{
            currentPositon--;
            // Adding pictureCount before the modulo keeps the index non-negative, because C# %
            // keeps the sign of the left operand. For example, with 3 images at position 0:
            // (0-1+3)%3 = 2.
            currentPositon = currentPositon + pictureCount;
            currentPositon = currentPositon % pictureCount;
        }

        float width = 0;
        float height = 0;

        changeTargetSize();

        if (trackingStateScript.isTracking)
        {
            width = width_found;
            height = height_found;
        }
        else {
            width = width_lost; 
            height = height_lost; 
        }


        // While files are still loading, the index may point past list. In that case nothing
        // changes on screen, although currentPositon has already moved.
        if (currentPositon >= list.Count) { return; }
        Texture mytexture = list[currentPositon];

        // A ratio above scale means the image is relatively wider than the first picture, so it is
        // fitted by width; otherwise it is fitted by height. For example, with scale 1.333, width
        // 1 and height 0.75: a 2000x1000 image gives 1 x 0.5, and a square image gives 0.75 x
        // 0.75.
        float ratio = (float)mytexture.width / mytexture.height;

        // Tells ChangeSizeToAdapt the ratio of the image now displayed.
        changeSizeScript.imageScale = ratio;

        float target_width = 0;
        float target_height = 0;

        if (ratio > scale)
        {
            target_width = width;
            target_height = width / ratio;
        }
        else
        {
            target_height = height;
            target_width = height * ratio;
        }

        if (trackingStateScript.isTracking) {
            target_width *= messageHandle.magnification;
            target_height *= messageHandle.magnification;
        }

        // The parent is scaled with y fixed at 1 and z as the height, so the card lies in the
        // parent's x-z plane.
        this.transform.parent.localScale = new Vector3(target_width, 1, target_height);
        this.textureRenderer.material.SetTexture("_MainTex", mytexture);
    }

    
	// Update is called once per frame
	void Update () {

        //按触摸滑动
        if (Input.touchCount > 0)
        {
            // Only the first touch counts. Its position at Began and its position at Ended form
            // the swipe.
            Touch touch = Input.touches[0];
            if (touch.phase == TouchPhase.Began)
            {
                this.touchDown = touch.position;
            }
            else if (touch.phase == TouchPhase.Ended)
            {
                this.touchUp = touch.position;

                // Swipe axis and direction depend on orientation. Portrait uses x, and a rightward
                // swipe goes back; upside-down reverses that. Landscape uses y, with LandscapeLeft
                // and LandscapeRight opposite. Any other orientation leaves the index unchanged
                // but still reapplies the current image.
                if (orientationScript.currentOrientation == DeviceOrientation.Portrait)
                {
                    // Swipes shorter than 50 pixels along the axis return before any change.
                    if (System.Math.Abs(touchUp.x - touchDown.x) < 50) { return; }

                    if (touchUp.x - touchDown.x > 0)
                    {
                        currentPositon--;
                        currentPositon = currentPositon + pictureCount;
                        currentPositon = currentPositon % pictureCount;
                    }
                    else
                    {
                        currentPositon++;
                        currentPositon = currentPositon % pictureCount;
                    }
                }
                else if (orientationScript.currentOrientation == DeviceOrientation.PortraitUpsideDown)
                {
                    if (System.Math.Abs(touchUp.x - touchDown.x) < 50)  { return; }

                    if (touchUp.x - touchDown.x > 0)
                    {
                        currentPositon++;
                        currentPositon = currentPositon % pictureCount;
                    }
                    else
                    {
                        currentPositon--;
                        currentPositon = currentPositon + pictureCount;
                        currentPositon = currentPositon % pictureCount;
                    }
                }
                else if (orientationScript.currentOrientation == DeviceOrientation.LandscapeLeft)
                {
                    if (System.Math.Abs(touchUp.y - touchDown.y) < 50)  { return; }

                    if (touchUp.y - touchDown.y > 0)
                    {
                        currentPositon++;
                        currentPositon = currentPositon % pictureCount;
                    }
                    else
                    {
                        currentPositon--;
                        currentPositon = currentPositon + pictureCount;
                        currentPositon = currentPositon % pictureCount;
                    }
                }
                else if (orientationScript.currentOrientation == DeviceOrientation.LandscapeRight)
                {
                    if (System.Math.Abs(touchUp.y - touchDown.y) < 50)  { return; }

                    if (touchUp.y - touchDown.y > 0)
                    {
                        currentPositon--;
                        currentPositon = currentPositon + pictureCount;
                        currentPositon = currentPositon % pictureCount;
                    }
                    else
                    {
                        currentPositon++;
                        currentPositon = currentPositon % pictureCount;
                    }
                }

                //load
                float width = 0;
                // These are the same fit-and-apply steps as in slideImage, repeated inline for the
                // swipe.
                float height = 0;

                changeTargetSize();

                if (trackingStateScript.isTracking)
                {
                    width = width_found;
                    height = height_found;
                }
                else {
                    width = width_lost; 
                    height = height_lost; 
                }

                if (currentPositon >= list.Count) { return; }
                Texture mytexture = list[currentPositon];

                float ratio = (float)mytexture.width / mytexture.height;

                changeSizeScript.imageScale = ratio;

                float target_width = 0;
                float target_height = 0;

                if (ratio > scale)
                {
                    target_width = width;
                    target_height = width / ratio;
                }
                else
                {
                    target_height = height;
                    target_width = height * ratio;
                }

                if (trackingStateScript.isTracking) {
                    target_width *= messageHandle.magnification;
                    target_height *= messageHandle.magnification;
                }

                this.transform.parent.localScale = new Vector3(target_width, 1, target_height);
                this.textureRenderer.material.SetTexture("_MainTex", mytexture);
            }
        }
	}
}
