/*
 * Checks app-level commands sent to Controller and HistoryModel: snapshots, screen recording,
 * scene switching and history model loading. It also runs a set of standalone scripts that are
 * added straight onto objects. Results are matched as Android call lines in the output, and the
 * files the player writes are checked on disk.
 */
using System.IO;
using System.Text.RegularExpressions;
using StbImageSharp;
using UnityEngine;
using Vuforia;
using Xunit;
using static Support;

public class AppTests
{
    [Fact]
    public void TakePhotoWritesAScreenSizedPng()
    {
        // The snapshot is reported only on the frame after takePhoto, not within the same command
        // batch.
        Assert.DoesNotContain("saveSnapshot", Run("frames 1\nsend Controller takePhoto"));
        // Group 1 is the full path, group 2 the file name inside that path, and group 3 the name
        // passed as the second argument. Both names are IMG plus 17 digits and must be equal.
        Match m = Regex.Match(More("frames 1"), @"android: saveSnapshot\((.*/(IMG\d{17}\.png)), (IMG\d{17}\.png)\)");
        Assert.True(m.Success);
        Assert.Equal(m.Groups[2].Value, m.Groups[3].Value);
        using (FileStream f = File.OpenRead(m.Groups[1].Value))
        {
            ImageInfo info = ImageInfo.FromStream(f).Value;
            // The PNG on disk has the player's 1080x1920 screen size.
            Assert.Equal(1080, info.Width);
            Assert.Equal(1920, info.Height);
        }
    }

    [Fact]
    public void RecordingReportsItsFileAndOnlyAfterAStart()
    {
        string recordings = Path.Combine(Dir, "data", "ShareREC");
        // Old recordings are removed so that the existence check below can only pass on a file
        // written during this run.
        if (Directory.Exists(recordings)) Directory.Delete(recordings, true);
        string output = Run("frames 1\nsend Controller stopRecorderView\nsend Controller OnRecorderStopped");
        // Stopping without a start, and the stop callback, print no Android call besides the
        // startup one.
        Assert.DoesNotContain("android:", output.Replace("android: onInitARDone()", ""));

        output = More("send Controller startRecorderView\nsend Controller stopRecorderView");
        Assert.Contains("android: onUnityRecorderStarted()", output);
        Match m = Regex.Match(output, @"android: onUnityRecorderPath\((.*)\)");
        // The reported path must point to a file that exists.
        Assert.True(File.Exists(m.Groups[1].Value));
    }

    [Fact]
    public void ScenesSwitchAfterTheTrackersStop()
    {
        Run("frames 1\nsend Controller toHistoryScene");
        // The tracker stops at once while the scene change waits. By 0.6 s the history scene is
        // loaded and announced.
        Assert.False(TrackerManager.Instance.GetTracker<ObjectTracker>().IsActive);
        Assert.Equal("arcn_main", Engine.SceneName);
        Assert.Contains("android: historySceneStarted()", More("wait 0.6"));
        Assert.Equal("HistoryScene", Engine.SceneName);
        // Returning to the main scene runs AR initialization again.
        Assert.Contains("android: onInitARDone()", More("send Controller toMainScene\nframes 1"));
        Assert.Equal("arcn_main", Engine.SceneName);
    }

    [Fact]
    public void HistoryLoadsReplacesAndClearsModels()
    {
        Run("scene HistoryScene\nframes 1\nsend HistoryModel LoadStatic3D " + ModelTests.Cube + "\nframes 2");
        Transform history = Obj("HistoryModel").transform;
        Assert.Equal(1, history.childCount);
        // Static history models get the same import rotation and 0.5 scale as in the main scene.
        Same(Quaternion.Euler(-90, 0, -180), history.GetChild(0).localRotation);
        Near(0.5f, 0.5f, 0.5f, history.GetChild(0).localScale);
        More("send HistoryModel LoadStatic3D " + ModelTests.Cube + "\nframes 2");
        // Loading again replaces the previous model rather than adding a second child.
        Assert.Equal(1, history.childCount);
        More("send HistoryModel ClearLastObject");
        Assert.Equal(0, history.childCount);
        // Dynamic loads report completion and also replace the previous model, leaving a single
        // child.
        Assert.Contains("android: historyLoadFinished(Dynamic3D)", More("send HistoryModel LoadDynamic3D " + ModelTests.Bundle + "\nframes 2"));
        More("send HistoryModel LoadDynamic3D " + ModelTests.Bundle + "\nframes 2");
        Assert.Equal(1, history.childCount);
    }

    [Fact]
    public void AuthorsTestScriptsRun()
    {
        // The scripts read files from fixed absolute locations, so those files are created first.
        // The current directory is set to the test folder.
        Directory.SetCurrentDirectory(Dir);
        Directory.CreateDirectory("E:/SVN/src/Unity/ARCN/Assets/StreamingAssets");
        File.Copy(Data("a.gif"), "E:/SVN/src/Unity/ARCN/Assets/StreamingAssets/aaac.gif", true);
        Directory.CreateDirectory("E:/21");
        File.Copy(ModelTests.Cube, "E:/21/feiji.obj", true);

        Run("add Pic MeshRenderer TestScript\nset Pic TestScript path " + Png("p.png", 400, 200) + "\nadd Gif MeshRenderer AnimatedGifPlayer TestGif\nadd Empty TestObj"
            + "\nadd Feiji Examples LoadObj TestSimpleObj\nadd Rock MeshRendererExample\nadd Spin update1\nframes 2");
        // Pic's script loads the 400x200 picture as its texture, and Empty gets a mesh filter with
        // a mesh plus a renderer. Feiji gets a child named after the loaded model file.
        Assert.Equal(400, Obj("Pic").GetComponent<Renderer>().material.mainTexture.width);
        Assert.NotNull(Obj("Empty").GetComponent<MeshFilter>().mesh);
        Assert.NotNull(Obj("Empty").GetComponent<MeshRenderer>());
        Assert.Equal("feiji", Obj("Feiji").transform.GetChild(0).name);
        More("wait 0.2");
        // After 0.2 s the three-frame gif shows its third frame; a click on disable resets it to
        // the first.
        Assert.Equal("aaac.gif#2", Obj("Gif").GetComponent<Renderer>().material.mainTexture.name);
        More("click disable");
        Assert.Equal("aaac.gif#0", Obj("Gif").GetComponent<Renderer>().material.mainTexture.name);
        More("wait 3");
        // After these waits, the two spinning objects have turned 16.5 and 48.33 degrees about y.
        Same(Quaternion.Euler(0, 16.5f, 0), Obj("Spin").transform.rotation);
        Same(Quaternion.Euler(0, 48.33f, 0), Obj("Rock").transform.rotation);
    }
}
