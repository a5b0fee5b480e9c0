/*
 * Stand-in for the Vuforia SDK: trackables and their status events, cloud recognition
 * (CloudRecoBehaviour, TargetFinder, TrackerManager and its trackers) and the CameraDevice. No
 * camera or cloud service runs here: the host reports a target's status (OnTrackerUpdate) and
 * what the cloud finds (TargetFinder.Search), and these classes hand it on as Vuforia does.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public class TrackableBehaviour : MonoBehaviour
    {
        public enum Status { UNKNOWN, UNDEFINED, NOT_FOUND, DETECTED, TRACKED, EXTENDED_TRACKED }

        readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();
        Status status = Status.UNKNOWN;

        public string TrackableName { get; internal set; } = "ImageTarget";

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler) { handlers.Add(handler); }

        /// <summary>The tracker's new status, told to every handler in the order they registered.</summary>
        public void OnTrackerUpdate(Status newStatus)
        {
            Status previous = status;
            status = newStatus;
            foreach (ITrackableEventHandler h in handlers.ToArray())
            {
                try { h.OnTrackableStateChanged(previous, newStatus); }
                catch (System.Exception e) { Engine.LogException(e); }
            }
        }
    }

    public class ImageTarget
    {
        internal Vector3 size;

        public Vector3 GetSize() { return size; }
    }

    public class ImageTargetBehaviour : TrackableBehaviour
    {
        public ImageTarget ImageTarget { get; } = new ImageTarget();
    }

    public interface ICloudRecoEventHandler
    {
        void OnInitialized();
        void OnInitError(TargetFinder.InitState initError);
        void OnUpdateError(TargetFinder.UpdateState updateError);
        void OnStateChanged(bool scanning);
        void OnNewSearchResult(TargetFinder.TargetSearchResult targetSearchResult);
    }

    public class CloudRecoBehaviour : MonoBehaviour
    {
        readonly List<ICloudRecoEventHandler> handlers = new List<ICloudRecoEventHandler>();
        bool initialized, enabledReco;

        public void RegisterEventHandler(ICloudRecoEventHandler handler) { handlers.Add(handler); }

        public bool CloudRecoEnabled
        {
            get { return enabledReco; }
            set
            {
                if (value == enabledReco) return;
                enabledReco = value;
                foreach (ICloudRecoEventHandler h in handlers.ToArray()) h.OnStateChanged(value);
            }
        }

        /// <summary>
        /// Inits the finder on the first frame, then hands on each result while recognition is on,
        /// after the frame's Updates, as Vuforia does when its trackables are updated.
        /// </summary>
        void LateUpdate()
        {
            TargetFinder finder = TrackerManager.Instance.GetTracker<ObjectTracker>().TargetFinder;
            if (!initialized)
            {
                initialized = true;
                TrackerManager.Instance.GetTracker<ObjectTracker>().Start();
                foreach (ICloudRecoEventHandler h in handlers.ToArray()) h.OnInitialized();
                CloudRecoEnabled = true;
            }
            foreach (TargetFinder.TargetSearchResult result in finder.TakeResults())
            {
                if (!enabledReco) { Debug.Log("Vuforia: search result " + result.UniqueTargetId + " dropped, recognition is off"); continue; }
                foreach (ICloudRecoEventHandler h in handlers.ToArray()) h.OnNewSearchResult(result);
            }
        }

        /// <summary>The cloud service reports an init or update error (by its state's name).</summary>
        public void ReportError(string state)
        {
            foreach (ICloudRecoEventHandler h in handlers.ToArray())
            {
                if (System.Enum.TryParse(state, out TargetFinder.InitState init)) h.OnInitError(init);
                else h.OnUpdateError((TargetFinder.UpdateState)System.Enum.Parse(typeof(TargetFinder.UpdateState), state));
            }
        }
    }

    public class TargetFinder
    {
        public enum InitState { INIT_DEFAULT, INIT_RUNNING, INIT_SUCCESS, INIT_ERROR_NO_NETWORK_CONNECTION, INIT_ERROR_SERVICE_NOT_AVAILABLE }

        public enum UpdateState
        {
            UPDATE_NO_MATCH, UPDATE_NO_REQUEST, UPDATE_RESULTS_AVAILABLE, UPDATE_ERROR_AUTHORIZATION_FAILED,
            UPDATE_ERROR_PROJECT_SUSPENDED, UPDATE_ERROR_NO_NETWORK_CONNECTION, UPDATE_ERROR_SERVICE_NOT_AVAILABLE,
            UPDATE_ERROR_BAD_FRAME_QUALITY, UPDATE_ERROR_UPDATE_SDK, UPDATE_ERROR_TIMESTAMP_OUT_OF_RANGE, UPDATE_ERROR_REQUEST_TIMEOUT
        }

        public struct TargetSearchResult
        {
            public string MetaData, UniqueTargetId;
            public float TargetSize, TargetHeight;
        }

        readonly List<TargetSearchResult> results = new List<TargetSearchResult>();
        readonly List<TargetSearchResult> tracked = new List<TargetSearchResult>();
        bool requesting;

        public bool IsRequesting() { return requesting; }

        /// <summary>The host's camera frame goes to the cloud: requesting until Answer.</summary>
        public void Search() { requesting = true; }

        public void Answer(TargetSearchResult result)
        {
            requesting = false;
            results.Add(result);
        }

        internal List<TargetSearchResult> TakeResults()
        {
            List<TargetSearchResult> taken = new List<TargetSearchResult>(results);
            results.Clear();
            return taken;
        }

        /// <summary>
        /// The destroyGameObjects argument is ignored and only the list of tracked results is
        /// emptied, while Vuforia also destroys the trackables' GameObjects when it is true.
        /// </summary>
        public void ClearTrackables(bool destroyGameObjects) { tracked.Clear(); }

        /// <summary>Tracks the result through the template's ImageTargetBehaviour, sized as the result.</summary>
        public TrackableBehaviour EnableTracking(TargetSearchResult result, GameObject gameObject)
        {
            tracked.Add(result);
            ImageTargetBehaviour itb = gameObject.GetComponent<ImageTargetBehaviour>();
            itb.ImageTarget.size = new Vector3(result.TargetSize, result.TargetHeight, 0);
            itb.TrackableName = result.UniqueTargetId;
            return itb;
        }
    }

    public class Tracker
    {
        public bool IsActive { get; private set; }

        public bool Start()
        {
            IsActive = true;
            Debug.Log("Vuforia: " + GetType().Name + " started");
            return true;
        }

        public void Stop()
        {
            IsActive = false;
            Debug.Log("Vuforia: " + GetType().Name + " stopped");
        }
    }

    public class ObjectTracker : Tracker
    {
        public TargetFinder TargetFinder { get; } = new TargetFinder();
    }

    public class TextTracker : Tracker { }

    public class TrackerManager
    {
        /// <summary>Only the object tracker is initialised, as in this project's Vuforia set-up.</summary>
        readonly List<Tracker> trackers = new List<Tracker> { new ObjectTracker() };

        public static TrackerManager Instance { get { return Engine.Single<TrackerManager>(); } }

        public T GetTracker<T>() where T : Tracker { return (T)trackers.Find(t => t is T); }
    }

    public class CameraDevice
    {
        public enum CameraDirection { CAMERA_DEFAULT, CAMERA_BACK, CAMERA_FRONT }

        public enum FocusMode { FOCUS_MODE_NORMAL, FOCUS_MODE_TRIGGERAUTO, FOCUS_MODE_CONTINUOUSAUTO, FOCUS_MODE_INFINITY, FOCUS_MODE_MACRO }

        public static CameraDevice Instance { get { return Engine.Single<CameraDevice>(); } }

        public CameraDirection Direction { get; private set; } = CameraDirection.CAMERA_BACK;
        public bool Started { get; private set; } = true;

        public bool Init(CameraDirection direction)
        {
            Direction = direction;
            Debug.Log("Vuforia: camera init " + direction);
            return true;
        }

        /// <summary>
        /// Nothing is released here: the result only says whether Stop has been called, while
        /// Vuforia's Deinit deinitialises the camera.
        /// </summary>
        public bool Deinit() { return !Started; }

        public bool Start()
        {
            Started = true;
            Debug.Log("Vuforia: camera started " + Direction);
            return true;
        }

        public bool Stop()
        {
            Started = false;
            return true;
        }

        /// <summary>Every mode is taken while the camera runs.</summary>
        public bool SetFocusMode(FocusMode mode) { return Started; }
    }
}
