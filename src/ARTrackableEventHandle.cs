/*
 * Keeps this object's content on screen whether or not its image target is tracked. When the
 * target is found, the object is detached, moved back to a saved world position with identity
 * rotation, and its child renderers and colliders are enabled. If a child video is set to
 * auto-play, other playing videos are paused and that video starts. When the target is lost, the
 * object is parented to arCamera at a fixed offset and a timer starts. Update pauses a playing
 * video once that timer passes two seconds.
 */
using UnityEngine;
using Vuforia;
using UnityEngine.UI;//使用UI组件需要添加此命名空间
using UnityEngine.EventSystems; //可以获得事件系统---具体设置见注意

public class ARTrackableEventHandle : MonoBehaviour, ITrackableEventHandler
{

    /// <summary>
    /// Stays null when the object has no TrackableBehaviour; in that case Start registers no
    /// callbacks.
    /// </summary>
    private TrackableBehaviour mTrackableBehaviour;
    /// <summary>
    /// Set on the first find and never cleared, so Update cannot pause a video before the target
    /// has been found at least once.
    /// </summary>
    private bool mHasBeenFound;
    private bool mLostTracking;
    /// <summary>
    /// Reset to zero by OnTrackingLost and advanced by frame time in Update while a loss is
    /// pending.
    /// </summary>
    private float mSecondsSinceLost;

    //当识别图没有被扫描到的时候，与摄像机保持固定位置与此摄像机绑定
    public GameObject arCamera;
    private Vector3 defaultPosition; //保存初始的位置参数
    public GameObject mLight;//模型载入点击交互的时候光感应器

    //Start中为组件注册此识别对象
    void Start()
    {
        this.mTrackableBehaviour = GetComponent<TrackableBehaviour>();
        if (this.mTrackableBehaviour)
        {
            this.mTrackableBehaviour.RegisterTrackableEventHandler(this);
        }
        //当识别图没有被扫描到的时候
        OnTrackingLost();

        // OnTrackingLost runs before this line, so the saved position is where the object sits
        // once placed under arCamera. OnTrackingFound returns the object to that world spot.
        defaultPosition = this.transform.position; //保存初始的位置参数
    }


    void Update()
    {
        if (this.mHasBeenFound == true && this.mLostTracking == true)
        {
            // Fires once per loss, because clearing mLostTracking stops both this check and the
            // timer until the next loss. The video paused is the first one FindObjectOfType
            // returns, which need not be a child of this object.
            if (this.mSecondsSinceLost > 2f)
            {
                //丢失后内容已挂到相机下，不在识别图子物体中
                VideoPlaybackBehaviour video = (VideoPlaybackBehaviour)GameObject.FindObjectOfType(typeof(VideoPlaybackBehaviour));

                if (video != null && video.CurrentState == VideoPlayerHelper.MediaState.PLAYING)
                {
                    // pause the video
                    video.VideoPlayer.Pause();
                }
                this.mLostTracking = false;
            }
            mSecondsSinceLost += Time.deltaTime;

        }
    }

    public void OnTrackableStateChanged(
                                    TrackableBehaviour.Status previousStatus,
                                    TrackableBehaviour.Status newStatus)
    {
        // Only these three states count as found; every other status takes the lost path.
        if (newStatus == TrackableBehaviour.Status.DETECTED ||
            newStatus == TrackableBehaviour.Status.TRACKED ||
            newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
        {
            OnTrackingFound();
        }
        else
        {
            OnTrackingLost(); //当识别图没有被扫描到的时候
        }
    }
    //当识别图被扫描到的时候
    private void OnTrackingFound()
    {
        this.transform.parent = null; //尝试解绑定父级的相机
        //整个解绑逻辑
        this.transform.position = defaultPosition;
        this.transform.rotation = Quaternion.identity;

        Renderer[] rendererComponents = GetComponentsInChildren<Renderer>();
        Collider[] colliderComponents = GetComponentsInChildren<Collider>();



        foreach (Renderer component in rendererComponents)
        {
            component.enabled = true;
        }

        foreach (Collider component in colliderComponents)
        {
            component.enabled = true;
        }

        Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " found");


        VideoPlaybackBehaviour video = GetComponentInChildren<VideoPlaybackBehaviour>();

        if (video != null && video.AutoPlay && video.VideoPlayer.IsPlayableOnTexture())
        {
            VideoPlayerHelper.MediaState playerStatus = video.VideoPlayer.GetStatus();
            // Paused, ready and stopped players resume from their current position, and a
            // not-ready player starts from zero. A player already playing, or in any other state,
            // is left alone.
            if (playerStatus == VideoPlayerHelper.MediaState.PAUSED || playerStatus == VideoPlayerHelper.MediaState.READY || playerStatus == VideoPlayerHelper.MediaState.STOPPED)
            {
                PauseOtherVideos(video);
                video.VideoPlayer.Play(false, video.VideoPlayer.GetCurrentPosition());
            }
            else if (playerStatus == VideoPlayerHelper.MediaState.NOT_READY)
            {
                PauseOtherVideos(video);
                video.VideoPlayer.Play(false, 0);
            }
        }

        this.mHasBeenFound = true;
        this.mLostTracking = false;
    }

    //当识别图没有被扫描到的时候
    private void OnTrackingLost()
    {
        // The offset is in arCamera's local space: 200 units ahead of the camera and 50 below it,
        // with the same rotation as the camera.
        this.transform.parent = this.arCamera.transform;
        this.transform.localPosition = new Vector3(0f, -50f, 200f);
        this.transform.localRotation = Quaternion.identity;

        // The light copies the camera's world rotation, so its direction follows the camera-held
        // content.
        mLight.transform.rotation=arCamera.transform.rotation;

        Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " lost");

        this.mLostTracking = true;
        this.mSecondsSinceLost = 0;
    }

    private void PauseOtherVideos(VideoPlaybackBehaviour currentVideo)
    {
        // Every video in the scene is checked, and only those currently playing are paused; the
        // video passed in is skipped.
        VideoPlaybackBehaviour[] allVideos = (VideoPlaybackBehaviour[])GameObject.FindObjectsOfType(typeof(VideoPlaybackBehaviour));

        foreach (VideoPlaybackBehaviour video in allVideos)
        {
            if (video != currentVideo)
            {
                if (video.CurrentState == VideoPlayerHelper.MediaState.PLAYING)
                {
                    // pause the video
                    video.VideoPlayer.Pause();
                }
            }
        }
    }

}
