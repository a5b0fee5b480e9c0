/*
 * Turns touch gestures and host string commands into changes to the model's transform. Update
 * gives each touch session one gesture: one finger rotates the first child, and two fingers either
 * scale this object uniformly or pan it across the world X/Z plane. The gesture stays locked until
 * every finger lifts, so a rotation cannot become a pinch partway through, and the reverse cannot
 * happen either. The public string methods let the host app apply similar changes by parsing
 * numbers from a message. Rotation needs this object to have at least one child.
 */
using UnityEngine;
using System;
using System.Globalization;

public class HistoryDynamic3DInteraction : MonoBehaviour
{
    /// <summary>
    /// The gesture claimed by the current touch session. It is NONE until a movement passes its
    /// threshold and goes back to NONE only when no finger touches the screen.
    /// </summary>
    private enum GestureTpye
    {
        NONE, ROTATE, PINCH, MOVE
    }

    public Transform target;

    private float x = 0.0f;
    private float y = 0.0f;
    private float rotateSpeed = 1f;
    private int currentTypeSign = 0;
    /// <summary>
    /// Where the single finger first touched. A drag must move more than 30 px from here before it
    /// rotates.
    /// </summary>
    private Vector2 touchDown;

    private Vector2 touchDown2Finger1;
    private Vector2 touchDown2Finger2;
    /// <summary>
    /// The fixed center at two-finger touch-down, used only to decide whether the fingers are
    /// panning.
    /// </summary>
    private Vector2 touchDown2FingerCenter;
    /// <summary>
    /// Updated on every panning frame, so each frame translates by only its own movement.
    /// </summary>
    private Vector2 touchDown2FingerCenterLast;

    /// <summary>
    /// World units per pixel of movement of the finger center: a 50 px move to the right pans 0.05
    /// units.
    /// </summary>
    private float moveSpeed = 0.001f;//移动速度

    private float scaleSpeed = 0.001f;//缩放速度
    /// <summary>
    /// The x scale when the second finger landed. The pinch scale is computed from this value, not
    /// added to frame by frame.
    /// </summary>
    private float lastScale;

    private GestureTpye gestureTpye = GestureTpye.NONE;

    void Start()
    {
        Screen.orientation = ScreenOrientation.Portrait;
    }

    public void currentType(string type)
    {
        // Any string other than "0" or "1" leaves the current value unchanged.
        if (type.Equals("0"))
        {
            currentTypeSign = 0;
        } else if (type.Equals("1"))
        {
            currentTypeSign = 1;
        }
    }

    public void pinch(string s)
    {
        // Multiplies the current scale, so commands compound: sending "1.5" twice gives 2.25 times
        // the size.
        float scaleNumber = float.Parse(s, CultureInfo.InvariantCulture);
        float targetx = transform.localScale.x;
        float targety = transform.localScale.y;
        float targetz = transform.localScale.z;
        transform.localScale = new Vector3(targetx * scaleNumber, targety * scaleNumber, targetz * scaleNumber);
    }

    public void move(string str)
    {
        string[] strnum = str.Split(',');
        float x = float.Parse(strnum[0], CultureInfo.InvariantCulture);
        float y = float.Parse(strnum[1], CultureInfo.InvariantCulture);
        // Only the larger component applies. For "3,-5", the first child rotates 5 degrees about
        // world right.
        if (Math.Abs(x) > Math.Abs(y))   //向左或者向右滑动
        {
            transform.GetChild(0).Rotate(Vector3.back * x, Space.World);
        }
        else    //向上或者向下滑动
        {
            transform.GetChild(0).Rotate(Vector3.right * -y, Space.World);
        }
    }

    //变焦
    public void move_twoFinger(string str)
    {
        string[] strnum = str.Split(',');
        float x = float.Parse(strnum[0], CultureInfo.InvariantCulture);
        float y = float.Parse(strnum[1], CultureInfo.InvariantCulture);
        // Each unit is scaled by 0.005. For "100,40", the object moves 0.5 along world right and
        // 0.2 along world back.
        transform.Translate(Vector3.back * (y * 0.01f / 2), Space.World);//应在z轴上移动
        transform.Translate(Vector3.right * (x * 0.01f / 2), Space.World);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.touchCount == 0) //无手指触摸屏幕，归零所有状态值
        {
            gestureTpye = GestureTpye.NONE;
        }

        if (Input.touchCount == 1)   //单指操作
        {
            // After a two-finger gesture, lifting one finger does nothing until all fingers are
            // up.
            if (gestureTpye == GestureTpye.PINCH || gestureTpye == GestureTpye.MOVE)
            {
                return;
            }

            if (Input.GetTouch(0).phase == TouchPhase.Began)     //单指触屏
            {
                touchDown = Input.GetTouch(0).position;
            }

            if (Input.GetTouch(0).phase == TouchPhase.Moved)    //单指触屏滑动
            {
                float dis = Vector2.Distance(Input.GetTouch(0).position, touchDown);
                // Moves within 30 px of the touch point return early, so a tap does not rotate the
                // model.
                if (dis > 30)
                {
                    gestureTpye = GestureTpye.ROTATE;
                }
                else
                {
                    return;
                }

                x = Input.GetAxis("Mouse X") * rotateSpeed;
                y = Input.GetAxis("Mouse Y") * rotateSpeed;
                // Only the dominant drag axis rotates, so a diagonal drag turns around one axis.
                if (Math.Abs(x) > Math.Abs(y))   //向左或者向右滑动
                {
                    transform.GetChild(0).Rotate(Vector3.back * x, Space.World);
                }
                else    //向上或者向下滑动
                {
                    transform.GetChild(0).Rotate(Vector3.right * y, Space.World);  //x轴坐标与视角相反
                }
            }
        }
        if (Input.touchCount == 2)   //双指操作
        {
            if (gestureTpye == GestureTpye.ROTATE)
            {
                return;
            }

            // The baseline is taken when the second finger lands, and pinch and pan measure
            // against it.
            if (Input.GetTouch(1).phase == TouchPhase.Began) //双指触屏
            {
                touchDown2Finger1 = Input.GetTouch(0).position;
                touchDown2Finger2 = Input.GetTouch(1).position;
                touchDown2FingerCenter = getCenter(touchDown2Finger1, touchDown2Finger2);
                touchDown2FingerCenterLast = touchDown2FingerCenter;
                lastScale = transform.localScale.x;
            }

            if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved) //双指滑动触屏
            {

                if (gestureTpye == GestureTpye.NONE)
                {
                    // Pinch is tested first. If fingers start 200 px apart and spread to 250 px,
                    // the gesture becomes PINCH even if the center also moved.
                    if (Mathf.Abs(Vector2.Distance(Input.GetTouch(1).position, Input.GetTouch(0).position) - Vector2.Distance(touchDown2Finger2, touchDown2Finger1)) > 40)
                    {
                        gestureTpye = GestureTpye.PINCH;
                    }
                    else if (Vector2.Distance(getCenter(Input.GetTouch(1).position, Input.GetTouch(0).position), touchDown2FingerCenter) > 20)
                    {
                        gestureTpye = GestureTpye.MOVE;
                    }
                    else
                    {
                        return;
                    }
                }

                if (gestureTpye == GestureTpye.PINCH)
                {
                    float lastDis = Vector2.Distance(touchDown2Finger2, touchDown2Finger1);
                    float curDis = Vector2.Distance(Input.GetTouch(1).position, Input.GetTouch(0).position);
                    float dis = curDis - lastDis;
                    Debug.Log("缩放：" + dis);
                    // With a lastScale of 1 and fingers going from 200 to 300 px apart, the new
                    // scale is 1 + 100 × 0.001 = 1.1.
                    float newScale = lastScale + dis * scaleSpeed;
                    transform.localScale = new Vector3(newScale, newScale, newScale);
                }

                if (gestureTpye == GestureTpye.MOVE)
                {
                    // The change since the previous panning frame, not since touch-down.
                    float x = getCenter(Input.GetTouch(1).position, Input.GetTouch(0).position).x - touchDown2FingerCenterLast.x;
                    float y = getCenter(Input.GetTouch(1).position, Input.GetTouch(0).position).y - touchDown2FingerCenterLast.y;
                    Debug.Log("移动：x = " + x + ", y = " + y);
                    transform.Translate(Vector3.forward * (y * moveSpeed), Space.World);//应在z轴上移动
                    transform.Translate(Vector3.right * (x * moveSpeed), Space.World);
                    touchDown2FingerCenterLast = getCenter(Input.GetTouch(1).position, Input.GetTouch(0).position);
                }
            }

        }
    }

    private Vector2 getCenter(Vector2 touchDown2Finger1, Vector2 touchDown2Finger2)
    {
        float x = Mathf.Abs(touchDown2Finger2.x + touchDown2Finger1.x) / 2;
        float y = Mathf.Abs(touchDown2Finger2.y + touchDown2Finger1.y) / 2;

        return new Vector2(x, y);
    }

}
