/*
 * Drives the player through cloud recognition, tracking and camera-switch commands. It checks the
 * Android call lines the player prints and the scene state it leaves behind. Each test starts a
 * fresh player with Run and continues that same player with More, so state from earlier commands
 * in a test carries over. Obj looks objects up in whatever scene is current.
 */
using System.Reflection;
using UnityEngine;
using Vuforia;
using Xunit;
using static Support;

public class ARTests
{
    /// <summary>
    /// Ends with a newline so that further commands can be appended. It loads a 400x200 picture and
    /// lets two frames pass for it to appear.
    /// </summary>
    static readonly string Picture = "send MessageReceiver onLoadPicture " + Png("p.png", 400, 200) + "\nframes 2\n";

    [Fact]
    public void CloudRecognitionFindsOnceUntilRestarted()
    {
        string output = Run("frames 1\ncloud poster 42 400 200\nframes 3");
        Assert.Contains("android: onInitARDone()\n", output);
        // The scanning bar must be shown before the first result is reported.
        Assert.True(output.IndexOf("android: showScanningStatusBar()") < output.IndexOf("android: targetFound(poster, 42)"));
        Assert.Contains("android: hideScanningStatusBar()", output);
        Assert.False(Obj("ScanLine").GetComponent<Renderer>().enabled);
        // targetScale is private, so it is read by reflection; for this 400x200 poster it ends at
        // 2.
        Assert.Equal(2f, typeof(ChangeSizeToAdapt).GetField("targetScale", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Obj("AROSizeController").GetComponent<ChangeSizeToAdapt>()));

        // A second cloud result that arrives before restartScan must be ignored. restartScan
        // re-enables the scan line and hides the loaded picture.
        string again = Run("frames 1\ncloud poster 42 400 200\ncloud other 43 400 200\n" + Picture + "send CloudRecognition restartScan");
        Assert.DoesNotContain("targetFound(other, 43)", again);
        Assert.True(Obj("ScanLine").GetComponent<Renderer>().enabled);
        Assert.False(Obj("ImageView").activeSelf);
        // After a restart, the next cloud result is reported again.
        Assert.Contains("android: targetFound(third, 44)", Run("frames 1\ncloud a 1 400 200\nsend CloudRecognition restartScan\ncloud third 44 400 200"));
    }

    [Fact]
    public void CloudErrorsReachTheHandler()
    {
        string output = Run("frames 1\ncloud-error INIT_ERROR_NO_NETWORK_CONNECTION\ncloud-error UPDATE_ERROR_REQUEST_TIMEOUT");
        Assert.Contains("android: showError(INIT_ERROR_NO_NETWORK_CONNECTION)", output);
        Assert.Contains("Cloud Reco update error UPDATE_ERROR_REQUEST_TIMEOUT", output);
    }

    [Fact]
    public void TrackingMovesContentBetweenTargetAndCamera()
    {
        Run("frames 1\ncloud poster 42 400 200\n" + Picture + "track found");
        Transform receiver = Obj("MessageReceiver").transform;
        Assert.Equal("ImageTarget", receiver.parent.name);
        // While tracked, the content hangs under ImageTarget, with x twice z as the poster is
        // twice as wide as it is tall.
        Near(1, 1, 0.5f, receiver.localScale);

        Run("frames 1\ncloud poster 42 400 200\n" + Picture + "track found\ntrack lost");
        receiver = Obj("MessageReceiver").transform;
        // Once lost after a find, the content moves under ARCamera, which is turned 90 degrees
        // about x. It then gets the same scale and 0.6 offset as an untracked picture.
        Assert.Equal("ARCamera", receiver.parent.name);
        Same(Quaternion.Euler(90, 0, 0), Obj("ARCamera").transform.rotation);
        Near(0.390f, 1, 0.195f, receiver.localScale);
        Near(0, 0, 0.6f, receiver.localPosition);
        More("track found");
        // A second find places the target at (0, -50, 200) in world space.
        Near(0, -50, 200, Obj("ImageTarget").transform.position);
    }

    [Fact]
    public void LostBeforeTheFirstFindLeavesTheContent()
    {
        // Without a prior find, track lost changes neither the content's parent nor the camera's
        // rotation.
        Run("frames 1\n" + Picture + "track lost");
        Assert.Null(Obj("MessageReceiver").transform.parent);
        Assert.Equal(Quaternion.identity, Obj("ARCamera").transform.rotation);
    }

    [Fact]
    public void VideoPlaysOnFoundAndPausesTwoSecondsAfterLost()
    {
        Run("frames 1\ncloud poster 42 400 200\nsend MessageReceiver onLoadVideo " + Data("v.mp4") + "1\nframes 3\ntrack found");
        VideoPlaybackBehaviour video = Obj("Video").GetComponent<VideoPlaybackBehaviour>();
        Assert.Equal(VideoPlayerHelper.MediaState.PLAYING, video.CurrentState);
        // The pause comes between 1.9 s and 2.5 s after the loss, so the video is still playing at
        // 1.9 s.
        More("track lost\nwait 1.9");
        Assert.Equal(VideoPlayerHelper.MediaState.PLAYING, video.CurrentState);
        More("wait 0.6");
        Assert.Equal(VideoPlayerHelper.MediaState.PAUSED, video.CurrentState);
    }

    [Fact]
    public void CameraSwitchTurnsTheBackgroundAndResizesLater()
    {
        Run("frames 1\n" + Picture + "send ARCamera ConvertCameraDir 0");
        Assert.Equal(CameraDevice.CameraDirection.CAMERA_FRONT, CameraDevice.Instance.Direction);
        // The resize log must not appear within 1.1 s of the switch, but must appear exactly once
        // by 1.3 s.
        Assert.Equal(0, Count(More("wait 1.1"), "changeSizeNotTracking is called"));
        Assert.Equal(1, Count(More("wait 0.2"), "changeSizeNotTracking is called"));
        // The front camera turns the background plane to this rotation.
        Same(Quaternion.Euler(-180, -90, -90), Obj("BackgroundPlane").transform.localRotation);
        More("send ARCamera ConvertCameraDir 1");
        Assert.Equal(CameraDevice.CameraDirection.CAMERA_BACK, CameraDevice.Instance.Direction);
    }
}
