/*
 * Runs Vuforia cloud recognition and reports its progress to the host Android activity. Start
 * registers this component with the CloudRecoBehaviour on the same object, and Vuforia then calls
 * the handler methods. A hit stops recognition, enables tracking from the template and sends the
 * target's aspect ratio to the size controller and its data to the host. Update tells the host
 * when a lookup starts or ends, and restartScan and stopScan let the host switch recognition on
 * and off.
 */
using UnityEngine;
using Vuforia;
using System.Runtime.InteropServices;

public class SimpleCloudRecoHandle : MonoBehaviour, ICloudRecoEventHandler {
	public GameObject messageReceiver;
	public GameObject scanLine;
	

	/// <summary>
	/// Native functions resolved from the app binary itself, as with statically linked iOS plugins.
	/// </summary>
	[DllImport("__Internal",EntryPoint="CallOC")]
	private static extern void CallOC(string str,string str1);
	
	[DllImport("__Internal",EntryPoint="sendRequestStatus")]
	private static extern void sendRequestStatus(bool isReq);

	[DllImport("__Internal",EntryPoint="CloudInitFail")]
	private static extern void CloudInitFail();
	
	[DllImport("__Internal",EntryPoint="Cloudinitialized")]
	private static extern void Cloudinitialized();

	[DllImport("__Internal",EntryPoint="CloudRecoUpdateError")]
	private static extern void CloudRecoUpdateError(string updateError);

	#region PRIVATE_MEMEBERS
	private CloudRecoBehaviour mCloudRecoBehaviour;
	/// <summary>
	/// Metadata and unique ID of the latest search result, forwarded to the host when a target is
	/// found.
	/// </summary>
	private string mTargetMetadata = string.Empty;
	private string mTargetUniqueId = string.Empty;
	/// <summary>
	/// Mirrors the scanning state reported by OnStateChanged; restartScan and stopScan test it so
	/// they only change recognition that is not already in the wanted state.
	/// </summary>
	private bool mIsScanning = false;
	/// <summary>
	/// Last IsRequesting value seen by Update, so the host is told only when it changes.
	/// </summary>
	private bool isRequesting = false;
	public ImageTargetBehaviour ImageTargetTemplate;
	/// <summary>
	/// Size of the most recently enabled target; set only in OnNewSearchResult.
	/// </summary>
	public Vector3 targetSize {
		get; private set;
	}

	#endregion PRIVATE_MEMEBERS


	#region ICloudRecoEventHandler_IMPLMENTATION

	// ------------------------------------------------------------------------
	// Called when TargetFinder has been initialized successfully
	// ------------------------------------------------------------------------
	public void OnInitialized() {
		sendMessageToAndroid("onInitARDone");
		Debug.Log("Cloud Reco initialized");
	}

	// ------------------------------------------------------------------------
	// Called when TargetFinder initialization has failed
	// ------------------------------------------------------------------------
	public void OnInitError(TargetFinder.InitState initError) {
        sendMessageToAndroid("showError",initError.ToString());
		Debug.Log ("Cloud Reco init error " + initError.ToString());
	}
	
	// ------------------------------------------------------------------------
	// Called when TargetFinder has got an update error
	// ------------------------------------------------------------------------
	public void OnUpdateError(TargetFinder.UpdateState updateError) {

		Debug.Log ("Cloud Reco update error " + updateError.ToString());
	}


	// ------------------------------------------------------------------------
	// Called when TargetFinder state has changed
	// ------------------------------------------------------------------------
	public void OnStateChanged(bool scanning) {
		mIsScanning = scanning;
		if (scanning) {
			// clear all known trackables
			ObjectTracker tracker = 
				TrackerManager.Instance.GetTracker<ObjectTracker>();

			tracker.TargetFinder.ClearTrackables(false);
		}
	}

	// ------------------------------------------------------------------------
	// Handles new search results
	// ------------------------------------------------------------------------
	public void OnNewSearchResult(TargetFinder.TargetSearchResult targetSearchResult)
	{
		mTargetMetadata = targetSearchResult.MetaData;
		mTargetUniqueId = targetSearchResult.UniqueTargetId;
		// stop cloud recognition
		mCloudRecoBehaviour.CloudRecoEnabled = false;

		// Enable the new result with the same ImageTargetBehaviour:
		if(ImageTargetTemplate)
		{
			// With no template set, the target is still reported to the host and the scan line
			// hidden, but it is not tracked or scaled.
			ObjectTracker tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
			ImageTargetBehaviour imageTargetBehaviour = (ImageTargetBehaviour)tracker.TargetFinder.EnableTracking(targetSearchResult, ImageTargetTemplate.gameObject);
			targetSize = imageTargetBehaviour.ImageTarget.GetSize();
			Debug.Log("targetSize"+targetSize);
			// Width over height, e.g. a 0.4 by 0.2 target gives 2; an active object named
			// AROSizeController must exist, because Find's result is used directly.
			float ratio = targetSize.x/targetSize.y;
			GameObject.Find("AROSizeController").SendMessage("imageTargetScale",ratio);
		}
        sendMessageToAndroid("targetFound",mTargetMetadata,mTargetUniqueId);
		scanLine.SendMessage("deactive");
	}

	void sendMessageToiOS()
	{

		CallOC(mTargetMetadata,mTargetUniqueId);
	}

	/// <summary>
	/// Calls the named Java method on the current Unity player activity with the given arguments,
	/// so it reaches the host only on Android.
	/// </summary>
	void sendMessageToAndroid(string method, params object[] args)
	{
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
		jo.Call(method, args);
	}

	public void restartScan(){

		// A focus failure is only logged; scanning restarts anyway.
		bool focusModeSet = 
				CameraDevice.Instance.SetFocusMode(
						CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO);
		    if( ! focusModeSet)
		    {
		        Debug.Log(
		            "Failed to set focus mode (unsupported mode).");
		    }
		// OnNewSearchResult turns recognition off after a hit, so this is what resumes searching.
		if (!mIsScanning) {
			mCloudRecoBehaviour.CloudRecoEnabled = true;
		}

		// The receiver and scan line are reset even when scanning was already on.
		messageReceiver.SendMessage("clear");
		scanLine.SendMessage("active");

	}

	public void stopScan(){

		if (mIsScanning) {
			mCloudRecoBehaviour.CloudRecoEnabled = false;
		}
		
        messageReceiver.SendMessage("clear");
		scanLine.SendMessage("deactive");
	}
	#endregion // ICloudRecoEventHandler_IMPLEMENTATION

	#region UNTIY_MONOBEHAVIOUR_METHODS

	// Use this for initialization
	void Start()
	{
		// OnNewSearchResult and both scan methods use this reference directly, so the component
		// must be present on the same object.
		mCloudRecoBehaviour = GetComponent<CloudRecoBehaviour>();
	    if (mCloudRecoBehaviour)
	    {
	        mCloudRecoBehaviour.RegisterEventHandler(this);
	    }
		Screen.fullScreen = false;
	}

	// Update is called once per frame
	void Update () {

		// Polling happens while scanning, and after it stops until a request in progress has ended;
		// a missing tracker or finder skips the frame.
		if (mIsScanning || isRequesting) {
			ObjectTracker tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
			if(tracker==null)return;
			TargetFinder targetFinder = tracker.TargetFinder;
			if(targetFinder==null)return;
			bool isRequest = targetFinder.IsRequesting();
		    // Edge detection: when the finder starts requesting, showScanningStatusBar is sent
		    // once, and hideScanningStatusBar once when it stops, not every frame.
		    if(isRequesting == isRequest){
			  return;
			}
			isRequesting = isRequest;
			if(isRequesting){
				sendMessageToAndroid("showScanningStatusBar");
			}else{
				sendMessageToAndroid("hideScanningStatusBar");
			}

		} 

	}



	#endregion // UNTIY_MONOBEHAVIOUR_METHODS
}
