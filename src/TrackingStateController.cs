/*
 * Acts as the image marker's event handler: Start registers it with the marker's
 * TrackableBehaviour and hides every message, so Start must run before any state change arrives.
 * When the marker is detected or tracked, the message object is parented to the marker. When the
 * marker is lost after at least one detection, the AR camera is given a fixed tilt and the message
 * object is parented to the main camera. Both paths resize the content only once the messages
 * report they are loaded.
 */
using UnityEngine;
using Vuforia;

public class TrackingStateController : MonoBehaviour, ITrackableEventHandler{

    private TrackableBehaviour mTrackableBehaviour;
    public bool isTracking { get; private set; }

    //　メッセージを受け取るオブジェクト参照用
    public GameObject messageReciver;
    public GameObject ARCamera;
    public GameObject AROSizeController;

    private ChangeSizeToAdapt changeSizeScript;
    private MessageHandle messageScript;//messageReciverからコンポーネントを持ってくる用
    private OrientationHandle orientationScript;

    /// <summary>
    /// Stays true until the first found event, so a lost status reported before the marker was ever
    /// seen leaves the message where it is.
    /// </summary>
    private bool isFirstTime = true;
    // Start is called before the first frame update
    void Start()
    {
        orientationScript = GameObject.Find("OrientationController").GetComponent<OrientationHandle>();

        //messageReciverにアタッチされているMessageHandleコンポーネントを持ってくる
        messageScript = messageReciver.GetComponent<MessageHandle>();


        // 自身にアタッチされているTrackableBehaviourコンポーネントを参照します
        mTrackableBehaviour = GetComponent<TrackableBehaviour>();
        // TrackableBehaviourコンポーネントが見つかった場合
        if (mTrackableBehaviour)
        {
            // このコンポーネントをハンドラとして登録する
            mTrackableBehaviour.RegisterTrackableEventHandler(this);
        }

        changeSizeScript = AROSizeController.GetComponent<ChangeSizeToAdapt>();

        //最初は全部の詩を見せない
        messageScript.disableAll();

    }

    /// <summary>
    /// マーカーの追跡状態が変更されたら呼ばれます
    /// </summary>
    public void OnTrackableStateChanged(//前の状態後の状態を受け取る
                                    TrackableBehaviour.Status previousStatus,
                                    TrackableBehaviour.Status newStatus)
    {
        // マーカーが見つかった時
        if (newStatus == TrackableBehaviour.Status.DETECTED ||
            newStatus == TrackableBehaviour.Status.TRACKED ||
            newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
        {
            // 認識フラグをオンにする
            isTracking = true;
            // マーカー名をログ出力
            Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + "=found");

            isFirstTime = false;

            // 文字を表示する親オブジェクトをマーカーオブジェクトの子に
            messageReciver.transform.parent = this.transform; 


            // Until the messages are loaded, only the parent changes and no resize happens.
            if (messageScript.isLoaded)
            {
                changeSizeScript.changeAROSize();
            }


        }
        // マーカーが消えた時
        else
        {
            // 認識フラグをオフにする
            isTracking = false;

            if (!isFirstTime)
            {
                // Each loss sets the same absolute rotation of 90 degrees about X, not an added
                // turn.
                ARCamera.transform.rotation = Quaternion.Euler(new Vector3(90.0f, 0.0f, 0.0f));

                //文字を表示する親オブジェクトをメインカメラの子に
                messageReciver.transform.parent = Camera.main.transform;


                if (messageScript.isLoaded)
                {
                    changeSizeScript.changeAROSize();
                }

            }
            // マーカー名をログ出力
            Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + "=lost");
        }
    }
}
