/*
 * Lets the user rotate, pan and scale a 3D model, either through string messages or through
 * touches read each frame. Rotation turns the first child about world forward or right, with axis
 * and sign chosen from tracking state, device orientation and convertCamera.dir. Panning and
 * scaling act on this object, and panning is allowed only when target's grandparent is the main
 * camera. Update runs a small gesture state: a started rotate blocks two-finger gestures, and a
 * started pinch or move blocks one-finger rotation until every finger lifts. reset3D restores the
 * model and rewinds its audio and animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Globalization;

public class Dynamic3DInteraction : MonoBehaviour
{
    /// <summary>
    /// target is used only for the grandparent check that gates panning. camera supplies the up and
    /// right axes panning moves along.
    /// </summary>
    public Transform target;
    public GameObject camera;

    private float x;
    private float y;
    /// <summary>
    /// rotateSpeed turns axis deltas into degrees. moveSpeed and scaleSpeed turn pixel distances
    /// into world units and scale.
    /// </summary>
    private float rotateSpeed = 1;
    private float moveSpeed = 0.001f;
    private float scaleSpeed = 0.001f;

    OrientationHandle orientationScript;
    public ConvertCamera convertCamera;//导入转换相机的脚本
    private Vector2 touchDown;
    private Vector2 touchDown2Finger1;
    private Vector2 touchDown2Finger2;

    /// <summary>
    /// Scale at the moment the second finger lands; a pinch is measured from it, not from the
    /// previous frame.
    /// </summary>
    private float lastScale;
    enum GestureTpye { NONE, ROTATE, PINCH, MOVE };
    private GestureTpye gestureTpye = GestureTpye.NONE;

    private Vector2 touchDown2FingerCenter;
    private Vector2 touchDown2FingerCenterLast;

    void Start()
    {
        orientationScript = GameObject.Find("OrientationController").GetComponent<OrientationHandle>();
    }

    //滑动旋转
    public void move(string str)
    {
        // Expects two invariant-culture numbers separated by a comma; a missing part throws.
        // Example: "10,-3" becomes rotateX 8 and rotateY -2.4. Since 8 is larger, a tracked model
        // turns 8 degrees about world forward.
        string[] XY = str.Split(',');

        float rotateX = float.Parse(XY[0], CultureInfo.InvariantCulture) * 0.8f;
        float rotateY = float.Parse(XY[1], CultureInfo.InvariantCulture) * 0.8f;

        if (orientationScript.trackingStateScript.isTracking)
        {
            if (Math.Abs(rotateX) > Math.Abs(rotateY))
            {
                transform.GetChild(0).Rotate(Vector3.forward * rotateX, Space.World);
                //自旋转
                //根据ARO摆放位置，滑动屏幕使模型控制方向跟着变化
            }
            else
            {
                transform.GetChild(0).Rotate(Vector3.right * -rotateY, Space.World);
            }
        }
        else {
            // With tracking lost, the mapping follows device orientation. Face-up, face-down and
            // unknown orientations match no case and rotate nothing.
            switch (orientationScript.currentOrientation)
            {
                //竖屏时使用
                case DeviceOrientation.Portrait:
                    if (Math.Abs(rotateX) > Math.Abs(rotateY))
                    {
                        transform.GetChild(0).Rotate(Vector3.forward * rotateX, Space.World);
                        //自旋转
                        //根据ARO摆放位置，滑动屏幕使模型控制方向跟着变化
                    }
                    else
                    {
                        transform.GetChild(0).Rotate(Vector3.right * -rotateY, Space.World);
                    }
                    break;
                case DeviceOrientation.LandscapeLeft:
                    if (Math.Abs(rotateX) > Math.Abs(rotateY))
                    {
                        //自旋转
                        transform.GetChild(0).Rotate(Vector3.right * rotateX, Space.World);
                    }
                    else
                    {
                        transform.GetChild(0).Rotate(Vector3.forward * rotateY, Space.World);
                    }
                    break;
                case DeviceOrientation.LandscapeRight:
                    if (Math.Abs(rotateX) > Math.Abs(rotateY))
                    {
                        transform.GetChild(0).Rotate(Vector3.right * -rotateX, Space.World);
                    }
                    else
                    {
                        transform.GetChild(0).Rotate(Vector3.forward * -rotateY, Space.World);
                    }
                    break;
                //反竖屏时使用
                case DeviceOrientation.PortraitUpsideDown:
                    if (Math.Abs(rotateX) > Math.Abs(rotateY))
                    {
                        transform.GetChild(0).Rotate(Vector3.forward * -rotateX, Space.World);
                    }
                    else
                    {
                        transform.GetChild(0).Rotate(Vector3.right * rotateY, Space.World);
                    }
                    break;
            }
        }
    }

    public void move_twoFinger(string str)
    {
        // Example: "30,0" moves 30 * 0.01 / 3 = 0.1 units along the camera's up axis.
        if (target.parent.parent == Camera.main.transform)
        {
            string[] XY = str.Split(',');
            float MoveX = float.Parse(XY[0], CultureInfo.InvariantCulture);
            float MoveY = float.Parse(XY[1], CultureInfo.InvariantCulture);
            transform.Translate(camera.transform.up * MoveX * 0.01f / 3, Space.World);
            transform.Translate(camera.transform.right * -MoveY * 0.01f / 3, Space.World);

        }
    }

    public void pinch(string s)
    {
        // Multiplies the current scale, so calls compound: 1.1 twice gives 1.21. A factor of 1
        // changes nothing, 0 collapses the model, and a negative factor mirrors it.
        float pinchScale = float.Parse(s, CultureInfo.InvariantCulture);
        Debug.Log("pinchScale=" + pinchScale);

        float x = transform.localScale.x;
        float y = transform.localScale.y;
        float z = transform.localScale.z;
        transform.localScale = new Vector3(x * pinchScale, y * pinchScale, z * pinchScale);
    }


    void Update()
    {
        int dir = convertCamera.dir;
        // Lifting every finger ends the gesture, so the next touch may start any kind.
        if (Input.touchCount == 0)
        {
            gestureTpye = GestureTpye.NONE;
        }
        if (Input.touchCount == 1)
        {
            // After a two-finger gesture, a remaining single finger is ignored.
            if ((gestureTpye == GestureTpye.PINCH) ||
                (gestureTpye == GestureTpye.MOVE))
            {
                return;
            }

            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                touchDown = Input.GetTouch(0).position;
            }

            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                // The finger must drift over 30 pixels from its touch-down point before rotation
                // starts. The check repeats every frame, so moving back inside that radius pauses
                // rotation.
                if (Vector2.Distance(Input.GetTouch(0).position, touchDown) > 30)
                {
                    gestureTpye = GestureTpye.ROTATE;
                }
                else
                {
                    return;
                }

                // With rotateSpeed 1, one axis unit is one degree. Only the larger of x and y is
                // applied each frame.
                x = Input.GetAxis("Mouse X") * rotateSpeed;
                y = Input.GetAxis("Mouse Y") * rotateSpeed;

                if (orientationScript.trackingStateScript.isTracking)
                {
                    switch (orientationScript.currentOrientation)
                    {
                        //竖屏时使用
                        case DeviceOrientation.Portrait:
                            if (Math.Abs(x) > Math.Abs(y))
                            {
                                transform.GetChild(0).Rotate(Vector3.forward * -x, Space.World);
                                //自旋转
                                //根据ARO摆放位置，滑动屏幕使模型控制方向跟着变化
                            }
                            else
                            {
                                transform.GetChild(0).Rotate(Vector3.right * y, Space.World);
                            }
                            break;
                        case DeviceOrientation.LandscapeLeft:
                            if (Math.Abs(x) > Math.Abs(y))
                            {
                                //自旋转
                                transform.GetChild(0).Rotate(Vector3.right * x, Space.World);
                            }
                            else
                            {
                                transform.GetChild(0).Rotate(Vector3.forward * y, Space.World);
                            }
                            break;
                        case DeviceOrientation.LandscapeRight:
                            if (Math.Abs(x) > Math.Abs(y))
                            {
                                transform.GetChild(0).Rotate(Vector3.right * -x, Space.World);
                            }
                            else
                            {
                                transform.GetChild(0).Rotate(Vector3.forward * -y, Space.World);
                            }
                            break;
                        //反竖屏时使用
                        case DeviceOrientation.PortraitUpsideDown:
                            if (Math.Abs(x) > Math.Abs(y))
                            {
                                transform.GetChild(0).Rotate(Vector3.forward * x, Space.World);
                            }
                            else
                            {
                                transform.GetChild(0).Rotate(Vector3.right * -y, Space.World);
                            }
                            break;
                    }
                }
                else
                {
                    // Without tracking, the front camera (dir 0) reverses both directions compared
                    // with the back camera or an unset dir.
                    if (Math.Abs(x) > Math.Abs(y))
                    {
                        transform.GetChild(0).Rotate(Vector3.forward * ((dir == 0) ? x:-x), Space.World);
                    }
                    else
                    {
                        transform.GetChild(0).Rotate(Vector3.right * ((dir == 0) ? -y : y), Space.World);
                    }
                }




            }
        }

        if (Input.touchCount == 2)
        {
            // A rotate already in progress ignores the second finger.
            if (gestureTpye == GestureTpye.ROTATE)
            {
                return;
            }

            // Start points are recorded when the second finger lands, and pinch and the first move
            // test compare against them.
            if (Input.GetTouch(1).phase == TouchPhase.Began)
            {
                touchDown2Finger1 = Input.GetTouch(0).position;
                touchDown2Finger2 = Input.GetTouch(1).position;
                touchDown2FingerCenter = getCenter(touchDown2Finger1, touchDown2Finger2);
                touchDown2FingerCenterLast = touchDown2FingerCenter;
                lastScale = transform.localScale.x;
            }

            if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
            {

                if (gestureTpye == GestureTpye.NONE)
                {
                    // A distance change over 40 pixels wins over a centre shift over 20. If the
                    // centre moved but the content is not under the camera, the state stays NONE
                    // and nothing happens this frame.
                    if (Mathf.Abs(Vector2.Distance(Input.GetTouch(1).position, Input.GetTouch(0).position) - Vector2.Distance(touchDown2Finger2, touchDown2Finger1)) > 40)
                    {
                        gestureTpye = GestureTpye.PINCH;
                    }
                    else if (Vector2.Distance(getCenter(Input.GetTouch(1).position, Input.GetTouch(0).position), touchDown2FingerCenter) > 20)
                    {

                        if (target.parent.parent == Camera.main.transform)
                        {
                            gestureTpye = GestureTpye.MOVE;
                        }

                    }
                    else
                    {
                        return;
                    }
                }

                if (gestureTpye == GestureTpye.PINCH)
                {
                    float pinch = Vector2.Distance(Input.GetTouch(1).position, Input.GetTouch(0).position) - Vector2.Distance(touchDown2Finger2, touchDown2Finger1);
                    Debug.Log("缩放：" + pinch);
                    // Example: lastScale 1 with fingers 200 pixels farther apart gives 1 + 200 *
                    // 0.001 = 1.2. Closing the fingers far enough holds the scale at the 0.01
                    // floor.
                    float scale = lastScale + pinch * scaleSpeed;
                    scale = (scale < 0.01f) ? 0.01f : scale;
                    transform.localScale = new Vector3(scale, scale, scale);

                }

                if (gestureTpye == GestureTpye.MOVE)
                {

                    // Movement is the centre shift since the last frame, not since touch-down.
                    // Example: 50 pixels right gives 0.05 units along camera right, reversed for
                    // the front camera.
                    float moveX = getCenter(Input.GetTouch(1).position, Input.GetTouch(0).position).x - touchDown2FingerCenterLast.x;
                    float moveY = getCenter(Input.GetTouch(1).position, Input.GetTouch(0).position).y - touchDown2FingerCenterLast.y;
                    Debug.Log("移动：x = " + moveX + ", y = " + moveY);
                    transform.Translate(camera.transform.up * ((dir == 0)? -moveY:moveY) * moveSpeed, Space.World);
                    transform.Translate(camera.transform.right * ((dir == 0) ? -moveX:moveX) * moveSpeed, Space.World);

                    touchDown2FingerCenterLast = getCenter(Input.GetTouch(1).position, Input.GetTouch(0).position);
                }
            }
        }
    }

    /// <summary>
    /// Returns the midpoint of the two screen points.
    /// </summary>
    Vector2 getCenter(Vector2 touchDown2Finger1, Vector2 touchDown2Finger2)
    {
        float x = Mathf.Abs(touchDown2Finger2.x + touchDown2Finger1.x) / 2;
        float y = Mathf.Abs(touchDown2Finger2.y + touchDown2Finger1.y) / 2;
        return new Vector2(x, y);
    }

    public void reset3D()
    {
        // Only the first child's rotation is reset, because rotation gestures turn that child and
        // never this object.
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;
        transform.GetChild(0).localRotation = Quaternion.identity;
        

        var audioSource = transform.GetChild(0).GetComponentInChildren<AudioSource>();
        if (null != audioSource)
        {
            audioSource.time = 0;
        }

        Animator anim = transform.GetChild(0).GetComponentInChildren<Animator>();
        if (null != anim)
        {
            // Hash 0 with layer -1 replays the animator's current state from normalised time zero.
            anim.Play(0, -1, 0);
        }
    }
}
