/*
 * Checks how each kind of loaded content (picture, gallery and gif) is shown, scaled and turned
 * while not tracked. It also covers how swipes and orientation changes act on that content, and
 * how clear and enableLastShown hide and restore it. Sizes are checked through MessageReceiver's
 * local scale. In every case asserted here, its x to z ratio matches the image's width to height.
 */
using UnityEngine;
using Xunit;
using static Support;

public class ContentTests
{
    [Fact]
    public void PictureIsShownAndSizedWhileNotTracked()
    {
        string output = Run("frames 1\nsend MessageReceiver onLoadPicture " + Png("p.png", 400, 200) + "\nframes 2");
        Assert.Contains("android: loadFinished(ImageView)", output);
        // Untracked content sits 0.6 in front of its parent. For 400x200 the scale is 0.390 by
        // 0.195, keeping the 2:1 proportion.
        Near(0, 0, 0.6f, Obj("MessageReceiver").transform.localPosition);
        Near(0.390f, 1, 0.195f, Obj("MessageReceiver").transform.localScale);
        Assert.Equal(400, Obj("ImageView").GetComponent<Renderer>().material.mainTexture.width);
        Assert.Equal(200, Obj("ImageView").GetComponent<Renderer>().material.mainTexture.height);
    }

    /// <summary>
    /// The gallery message is the folder, then '#', then comma-separated file names relative to
    /// that folder. Each name is cut from its full path just after the folder and its separator.
    /// </summary>
    static readonly string Gallery = "frames 1\nsend MessageReceiver onLoadMultipleImage " + Dir + "#" + Png("a.png", 400, 200).Substring(Dir.Length + 1)
        + "," + Png("b.png", 200, 400).Substring(Dir.Length + 1) + "," + Png("c.png", 300, 300).Substring(Dir.Length + 1) + "\nframes 4\n";

    /// <summary>
    /// Returns the name of the texture on an object's material, or null when the material has none.
    /// </summary>
    static string Shown(string name) { return Obj(name).GetComponent<Renderer>().material.mainTexture?.name; }

    [Fact]
    public void GallerySlidesWithWrapAroundAndResizes()
    {
        Assert.Contains("android: loadFinished(MultipleImage)", Run(Gallery));
        Transform receiver = Obj("MessageReceiver").transform;
        Near(0.390f, 1, 0.195f, receiver.localScale);
        // b.png is 200x400, so the width scale drops to 0.097, half of 0.195.
        More("send MultipleImage slideImage 1");
        Assert.Equal("b.png", Shown("MultipleImage"));
        Near(0.097f, 1, 0.195f, receiver.localScale);
        // Two steps back from b go to a and then wrap to the last image, c. Its 300x300 size gives
        // equal x and z scale.
        More("send MultipleImage slideImage -1\nsend MultipleImage slideImage -1");
        Assert.Equal("c.png", Shown("MultipleImage"));
        Near(0.195f, 1, 0.195f, receiver.localScale);
        // A step forward from the last image wraps to the first.
        More("send MultipleImage slideImage 1");
        Assert.Equal("a.png", Shown("MultipleImage"));
    }

    [Fact]
    public void SwipeDirectionFollowsTheContentOrientation()
    {
        // In portrait, a 300 px swipe to the left shows the next image and the reverse swipe shows
        // the previous one.
        Run(Gallery + "send OrientationController changeContentOrientation devicePortrait\ntouch 600,1000\ntouch 300,1000\nrelease");
        Assert.Equal("b.png", Shown("MultipleImage"));
        More("touch 300,1000\ntouch 600,1000\nrelease");
        Assert.Equal("a.png", Shown("MultipleImage"));
        // A 40 px swipe is too short to change the image.
        More("touch 300,1000\ntouch 340,1000\nrelease");
        Assert.Equal("a.png", Shown("MultipleImage"));
        // In landscape left a downward swipe moves forward; in landscape right the same swipe
        // moves back.
        More("send OrientationController changeContentOrientation deviceLandscapeLeft\ntouch 500,500\ntouch 500,900\nrelease");
        Assert.Equal("b.png", Shown("MultipleImage"));
        More("send OrientationController changeContentOrientation deviceLandscapeRight\ntouch 500,500\ntouch 500,900\nrelease");
        Assert.Equal("a.png", Shown("MultipleImage"));
    }

    [Fact]
    public void GifShowsItsFramesInTurn()
    {
        Assert.Contains("android: loadFinished(GifView)", Run("frames 1\nsend MessageReceiver onLoadGif " + Data("a.gif")));
        // The 6x4 gif starts on frame 0 with a 3:2 scale. With 0.1 s frames it advances at 0.15 s
        // and 0.25 s, then wraps to frame 0 by 0.35 s.
        Assert.Equal("a.gif#0", Shown("GifView"));
        Near(0.39f, 1, 0.26f, Obj("MessageReceiver").transform.localScale);
        More("wait 0.15");
        Assert.Equal("a.gif#1", Shown("GifView"));
        More("wait 0.1");
        Assert.Equal("a.gif#2", Shown("GifView"));
        More("wait 0.1");
        Assert.Equal("a.gif#0", Shown("GifView"));
    }

    [Fact]
    public void ContentOrientationTurnsAndResizesOnlyWhileNotTracking()
    {
        Run("frames 1\nsend MessageReceiver onLoadPicture " + Png("p.png", 400, 200) + "\nframes 2\nsend OrientationController changeContentOrientation deviceLandscapeLeft");
        Transform receiver = Obj("MessageReceiver").transform;
        // Landscape left turns the untracked content and enlarges it, keeping the 2:1 proportion
        // and the 0.6 offset.
        Same(Quaternion.Euler(180, -90, 90), receiver.localRotation);
        Near(0.693f, 1, 0.346f, receiver.localScale);
        Near(0, 0, 0.6f, receiver.localPosition);
        // The name sideways yields a different rotation.
        More("send OrientationController changeContentOrientation sideways");
        Same(Quaternion.Euler(270, -90, 90), receiver.localRotation);

        // While tracked, the new orientation is still recorded, but the content keeps the identity
        // rotation.
        More("cloud poster 42 400 200\ntrack found\nsend OrientationController changeContentOrientation deviceLandscapeRight");
        Assert.Equal(DeviceOrientation.LandscapeRight, Obj("OrientationController").GetComponent<OrientationHandle>().currentOrientation);
        Same(Quaternion.identity, receiver.localRotation);

        // SCREEN_ORIENTATION_LANDSCAPE sets the screen to landscape left, and upside leaves it
        // there.
        More("send OrientationController changeOrientation SCREEN_ORIENTATION_LANDSCAPE\nsend OrientationController changeOrientation upside");
        Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);
    }

    [Fact]
    public void MagnificationScalesTrackedContent()
    {
        Run("frames 1\ncloud poster 42 400 200\nsend MessageReceiver onLoadPicture " + Png("p.png", 400, 200) + "\nframes 2\nsend MessageReceiver setMagnification 2\ntrack found");
        // With magnification 2, the tracked picture's x and z double from the (1, 1, 0.5) seen
        // when tracking without it.
        Near(2, 1, 1, Obj("MessageReceiver").transform.localScale);
    }

    [Fact]
    public void ClearReleasesAndEnableLastShownRestores()
    {
        // Clearing with nothing loaded prints no error.
        Assert.DoesNotContain("error", Run("frames 1\nsend MessageReceiver clear"));
        More("send MessageReceiver onLoadPicture " + Png("p.png", 400, 200) + "\nframes 2\nsend MessageReceiver clear");
        Assert.False(Obj("ImageView").activeSelf);
        // Clear hides the picture and drops its texture; enableLastShown shows it again.
        Assert.Null(Shown("ImageView"));
        More("send MessageReceiver enableLastShown");
        Assert.True(Obj("ImageView").activeSelf);
        // Pausing hides the content, and re-initialising cloud recognition does not bring it back.
        More("pause true");
        Assert.False(Obj("ImageView").activeSelf);
        Assert.Contains("android: onInitARDone()", More("send MessageReceiver initCloudReco\nframes 1"));
        Assert.False(Obj("ImageView").activeSelf);
    }
}
