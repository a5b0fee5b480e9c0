/*
 * Loads other scenes. For the history scene, the generic, text and object trackers are stopped
 * first, and the scene loads half a second later. The main scene loads at once, with the trackers
 * left as they are.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using Vuforia;

/// <summary>
/// 按钮到历史场景
/// </summary>
public class ChangeScenes : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }


    private void toHistoryScene()
    {
        //停止搜索--解决卡顿问题--保证内存不溢出

        Debug.Log("toHistoryScene******");
        StartCoroutine(LoadScenes("HistoryScene"));

    }


    //返回场景
    private void toMainScene()
    {
        Debug.Log("toMainScene******");
        SceneManager.LoadScene("arcn_main");
    }

    /// <summary>
    /// Each tracker type is fetched on its own and stopped only if it exists. A missing tracker is
    /// simply skipped.
    /// </summary>
    private IEnumerator LoadScenes(string sceneName)
    {
        Tracker tracker = TrackerManager.Instance.GetTracker<Tracker>();
        if (tracker != null)
        {
            tracker.Stop();
        }

        TextTracker textTracker = TrackerManager.Instance.GetTracker<TextTracker>();
        if (textTracker != null)
        {
            textTracker.Stop();
        }

        ObjectTracker objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
        if (objectTracker != null)
        {
            objectTracker.Stop();
        }

        // The half-second wait puts a gap between stopping the trackers and replacing the scene.
        yield return new WaitForSeconds(0.5f);
        SceneManager.LoadScene(sceneName);
    }



}
