/*
 * Lets touch gestures rotate, scale and move a 3D model. This object is scaled and moved, while
 * rotation is applied in world space to its first child. Update classifies each touch sequence
 * once into gestureTpye. One finger moving past 30 pixels becomes ROTATE. Two fingers whose
 * spacing changes by more than 40 pixels become PINCH. Two fingers whose midpoint moves more than
 * 20 pixels become MOVE, but only when target sits two levels under the main camera. The type
 * holds until all fingers lift, which blocks the other gestures. pinch and pan apply the same
 * effects from numeric message strings.
 */
using UnityEngine;
using System;
using System.Globalization;

public class ModelInteraction : MonoBehaviour {
    public Transform target;    // 操作对象
    /// <summary>
    /// Multiplies the Mouse X/Y axis values during one-finger rotation.
    /// </summary>
    private float rotateSpeed = 1.0f; //旋转速度
    /// <summary>
    /// World units moved per pixel of midpoint movement.
    /// </summary>
    private float moveSpeed = 0.001f; //移动速度
    /// <summary>
    /// Scale added per pixel of change in finger spacing.
    /// </summary>
    private float scaleSpeed = 0.001f; //缩放速度
    /// <summary>
    /// Latest one-finger rotation amounts, already multiplied by rotateSpeed.
    /// </summary>
    private float x, y; //方向
    private OrientationHandle orientationScript;    //屏幕方向

    private Vector2 touchDown;  //单指触屏位置
    private Vector2 touchDown2Finger1;  //双指触屏位置1
    private Vector2 touchDown2Finger2;  //双指触屏位置2
    /// <summary>
    /// Midpoint when the second finger touched down; used only for classification.
    /// </summary>
    private Vector2 touchDown2FingerCenter; //触屏中心点
    /// <summary>
    /// Midpoint in the previous frame, so MOVE translates by per-frame deltas.
    /// </summary>
    private Vector2 touchDown2FingerCenterLast; //上一次触屏中心点
    /// <summary>
    /// Scale x when the second finger touched down. PINCH measures from this value rather than
    /// adding up changes.
    /// </summary>
    private float lastScale; //最后缩放的大小

    /// <summary>
    /// Keeps the chosen gesture until touchCount drops to zero.
    /// </summary>
    private GestureTpye gestureTpye;//手势类型

    public ConvertCamera convertCamera;

    enum GestureTpye{
        NONE,
        ROTATE,
        PINCH,
        MOVE
    }

    // Use this for initialization
    void Start()
    {
        orientationScript = GameObject.Find("OrientationController").GetComponent<OrientationHandle>();
    }

    /// <summary>
    /// Multiplies all three scale components by the parsed factor; for example, "1.1" on scale 2
    /// gives 2.2. No lower bound applies here.
    /// </summary>
    public void pinch(string s){
        Debug.Log("pinchScale=" + s);
        float p_scale = float.Parse(s, CultureInfo.InvariantCulture);
        float x = transform.localScale.x;
        float y = transform.localScale.y;
        float z = transform.localScale.z;

        transform.localScale = new Vector3(x * p_scale, y * p_scale, z * p_scale);

    }

    /// <summary>
    /// Expects "dx,dy". Both values are multiplied by 0.8, and only the one with the larger
    /// magnitude rotates. For example, in portrait, "10,-3" rotates 8 degrees about world forward.
    /// While tracking, the portrait mapping is used in every orientation. When not tracking,
    /// orientations outside the four cases do nothing.
    /// </summary>
    public void pan(string str) {
        Debug.Log("pan=" + str);
        string[] directions = str.Split(',');
        float x = float.Parse(directions[0], CultureInfo.InvariantCulture) * 0.8f;
        float y = float.Parse(directions[1], CultureInfo.InvariantCulture) * 0.8f;

        if (orientationScript.trackingStateScript.isTracking)
        {
            if (Math.Abs(x) > Math.Abs(y))
            {
                transform.GetChild(0).Rotate(Vector3.forward * x, Space.World);
            }
            else {
                transform.GetChild(0).Rotate(Vector3.right * -y, Space.World);
            }
        }
        else
        {
            switch (orientationScript.currentOrientation)
            {
                case DeviceOrientation.Portrait:
                    {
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
                case DeviceOrientation.LandscapeLeft:
                    {
                        if (Math.Abs(x) > Math.Abs(y))
                        {
                            transform.GetChild(0).Rotate(Vector3.right * x, Space.World);
                        }
                        else
                        {
                            transform.GetChild(0).Rotate(Vector3.forward * y, Space.World);
                        }
                        break;
                    }
                case DeviceOrientation.LandscapeRight:
                    {
                        if (Math.Abs(x) > Math.Abs(y))
                        {
                            transform.GetChild(0).Rotate(Vector3.right * -x, Space.World);
                        }
                        else
                        {
                            transform.GetChild(0).Rotate(Vector3.forward * -y, Space.World);
                        }
                        break;
                    }
                case DeviceOrientation.PortraitUpsideDown:
                    {

                        if (Math.Abs(x) > Math.Abs(y))
                        {
                            transform.GetChild(0).Rotate(Vector3.forward * -x, Space.World);
                        }
                        else
                        {
                            transform.GetChild(0).Rotate(Vector3.right * y, Space.World);
                        }
                        break;
                    }
            }
    
     }
    }

    // Update is called once per frame
    // 单指旋转
    // 双指放大，缩小，移动
    void Update()
    {

        /****单指旋转****/
        if (Input.touchCount == 0)
        {
            // Lifting all fingers is the only place gestureTpye returns to NONE.
            gestureTpye = GestureTpye.NONE;
        }

        if (Input.touchCount == 1)
        {
            // Once a two-finger gesture has begun, a single remaining finger does nothing.
            if (gestureTpye == GestureTpye.PINCH || gestureTpye == GestureTpye.MOVE)
            {
                return;
            }

            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                touchDown = Input.GetTouch(0).position;
            }

            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                // Movement within 30 pixels of touch-down is ignored. Because this check runs
                // every frame, even after ROTATE is set, coming back near the start point pauses
                // rotation.
                if (Vector2.Distance(Input.GetTouch(0).position, touchDown) > 30)
                {
                    gestureTpye = GestureTpye.ROTATE;
                }
                else
                {
                    return;
                }

                // The rotation amount comes from the Mouse X/Y axes, not from the touch positions.
                x = Input.GetAxis("Mouse X") * rotateSpeed;
                y = Input.GetAxis("Mouse Y") * rotateSpeed;

                // While tracking, the orientation chooses the axis and sign. Only the dominant
                // direction rotates.
                if (orientationScript.trackingStateScript.isTracking)
                {
                    switch (orientationScript.currentOrientation)
                    {
                        case DeviceOrientation.Portrait:
                            {
                                if (Math.Abs(x) > Math.Abs(y))
                                {
                                    transform.GetChild(0).Rotate(Vector3.forward * (-x), Space.World);
                                }
                                else
                                {
                                    transform.GetChild(0).Rotate(Vector3.right * y, Space.World);
                                }

                                break;
                            }
                        case DeviceOrientation.LandscapeLeft:
                            {
                                if (Math.Abs(x) > Math.Abs(y))
                                {
                                    transform.GetChild(0).Rotate(Vector3.right * x, Space.World);
                                }
                                else
                                {
                                    transform.GetChild(0).Rotate(Vector3.forward * y, Space.World);
                                }
                                break;
                            }
                        case DeviceOrientation.LandscapeRight:
                            {
                                if (Math.Abs(x) > Math.Abs(y))
                                {
                                    transform.GetChild(0).Rotate(Vector3.right * -x, Space.World);
                                }
                                else
                                {
                                    transform.GetChild(0).Rotate(Vector3.forward * -y, Space.World);
                                }
                                break;
                            }
                        case DeviceOrientation.PortraitUpsideDown:
                            {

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
                }
                else
                {
                    // When not tracking, a dir of 0 and any other value give opposite signs on
                    // both axes.
                    int dir = convertCamera.dir;
                    if (Math.Abs(x) > Math.Abs(y))
                    {
                        if (dir == 0)
                        {
                            transform.GetChild(0).Rotate(Vector3.forward * x, Space.World);
                        }
                        else
                        {
                            transform.GetChild(0).Rotate(Vector3.forward * (-x), Space.World);
                        }
                    }
                    else
                    {
                        if (dir == 0)
                        {
                            transform.GetChild(0).Rotate(Vector3.right * (-y), Space.World);
                        }
                        else
                        {
                            transform.GetChild(0).Rotate(Vector3.right * y, Space.World);
                        }
                    }
                }

            }
        }

        /****双指放大****/
        if (Input.touchCount == 2)
        {
            // A rotation in progress blocks all two-finger handling.
            if (gestureTpye == GestureTpye.ROTATE)
            {
                return;
            }

            // When the second finger begins, both start positions, their midpoint and the current
            // scale are recorded; the PINCH and MOVE thresholds measure from these values.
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

                    // The spacing test runs before the midpoint test, so a combined gesture
                    // becomes PINCH once the spacing changes by more than 40 pixels.
                    if (Mathf.Abs(Vector2.Distance(Input.GetTouch(1).position, Input.GetTouch(0).position)
                        - Vector2.Distance(touchDown2Finger2, touchDown2Finger1)) > 40)
                    {
                        gestureTpye = GestureTpye.PINCH;
                    }
                    else if (Vector2.Distance(getCenter(Input.GetTouch(1).position, Input.GetTouch(0).position),
                        touchDown2FingerCenter) > 20)
                    {
                        // If target's grandparent is not the main camera, the type stays NONE and
                        // is tested again on later frames.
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
                    float deltaScale = Vector2.Distance(Input.GetTouch(1).position, Input.GetTouch(0).position)
                               - Vector2.Distance(touchDown2Finger2, touchDown2Finger1);
                    Debug.Log("缩放：" + deltaScale);
                    // For example, with lastScale 1 and fingers 200 pixels farther apart than at
                    // the start: 1 + 200 * 0.001 = 1.2. The result is clamped to at least 0.01.
                    float scale = lastScale + deltaScale * scaleSpeed;
                    scale = (scale < 0.01f ? 0.01f : scale);
                    transform.localScale = new Vector3(scale, scale, scale);
                }

                if (gestureTpye == GestureTpye.MOVE)
                {
                    Vector2 center = getCenter(Input.GetTouch(1).position, Input.GetTouch(0).position);
                    float moveX = center.x - touchDown2FingerCenterLast.x;
                    float moveY = center.y - touchDown2FingerCenterLast.y;
                    int dir = convertCamera.dir;
                    // Moves along the camera's up and right axes in world space. A dir of 0
                    // inverts both; for example, the midpoint moving up 50 pixels with dir 0 moves
                    // the object 0.05 units toward camera down.
                    transform.Translate(Camera.main.transform.up * ((dir == 0) ? -moveY : moveY) * moveSpeed, Space.World);
                    transform.Translate(Camera.main.transform.right * ((dir == 0) ? -moveX : moveX) * moveSpeed, Space.World);
                    touchDown2FingerCenterLast = center;
                }
            }
        }
    }

    /// <summary>
    /// Averages the two points' coordinates. Abs changes nothing while the coordinate sums are
    /// non-negative.
    /// </summary>
    Vector2 getCenter(Vector2 touchDown2Finger1, Vector2 touchDown2Finger2)
    {
        float px = (Mathf.Abs(touchDown2Finger2.x + touchDown2Finger1.x)) / 2.0f;

        float py = (Mathf.Abs(touchDown2Finger2.y + touchDown2Finger1.y)) / 2.0f;

        return new Vector2(px, py);
    }

    /// <summary>
    /// Restores zero position and unit scale, and gives the child the same Euler(-90, 0, -180)
    /// rotation that LoadObj gives a loaded model.
    /// </summary>
    public void reset3D()
    {
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;
        transform.GetChild (0).localRotation = Quaternion.Euler(-90, 0, -180);
    }
}
