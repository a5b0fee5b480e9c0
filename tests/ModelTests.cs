/*
 * Checks model, video and OBJ loading. It covers the scale and offset given to loaded content,
 * replacement of earlier models, the shader chosen for videos, and the output for missing files.
 * It also checks how ObjImporter turns OBJ text into a mesh. Cube and Bundle are written into the
 * test folder by the Obj helper here and are shared with the gesture and app tests.
 */
using System.IO;
using UnityEngine;
using Xunit;
using static Support;

public class ModelTests
{
    /// <summary>
    /// A 2-unit cube around the origin, given as 8 vertices, 3 texture coordinates, one normal and
    /// 6 quad faces in v/vt/vn form.
    /// </summary>
    public static readonly string Cube = Obj("cube.obj", "v -1 -1 -1\nv 1 -1 -1\nv 1 1 -1\nv -1 1 -1\nv -1 -1 1\nv 1 -1 1\nv 1 1 1\nv -1 1 1\nvt 0 0\nvt 1 0\nvt 1 1\nvn 0 0 -1\n"
        + "f 1/1/1 2/2/1 3/3/1 4/1/1\nf 5/1/1 6/2/1 7/3/1 8/1/1\nf 1/1/1 2/2/1 6/3/1 5/1/1\nf 4/1/1 3/2/1 7/3/1 8/1/1\nf 1/1/1 4/2/1 8/3/1 5/1/1\nf 2/1/1 3/2/1 7/3/1 6/1/1\n");
    /// <summary>
    /// The file read by onLoad3D and LoadDynamic3D.
    /// </summary>
    public static readonly string Bundle = Obj("robot.bundle", "bundle");

    /// <summary>
    /// Writes the text to the named file in the test folder and returns the full path. It hides
    /// Support.Obj, so the tests here call that one by its class name.
    /// </summary>
    static string Obj(string name, string text)
    {
        string path = Path.Combine(Dir, name);
        File.WriteAllText(path, text);
        return path;
    }

    [Fact]
    public void StaticModelIsScaledToTheTarget()
    {
        string output = Run("frames 1\nsend MessageReceiver onLoadObj " + Cube + "\nframes 2");
        Assert.Contains("android: loadFinished(Static3D)", output);
        Transform static3D = Support.Obj("Static3D").transform;
        Assert.Equal(1, static3D.childCount);
        Same(Quaternion.Euler(-90, 0, -180), static3D.GetChild(0).localRotation);
        // Without a cloud result, the cube child gets scale 0.5 and the receiver sits 1.6 away.
        // After a 960x480 target result, the next load gives scale 1.
        Near(0.5f, 0.5f, 0.5f, static3D.GetChild(0).localScale);
        Near(0, 0, 1.6f, Support.Obj("MessageReceiver").transform.localPosition);

        More("cloud poster 42 960 480\nsend MessageReceiver onLoadObj " + Cube + "\nframes 2");
        // The new load replaces the old cube.
        Assert.Equal(1, static3D.childCount);
        Near(1, 1, 1, static3D.GetChild(0).localScale);
    }

    [Fact]
    public void VideoIsLoadedPausedAndShownLater()
    {
        // The character after the path is a flag appended to it: 1 gives the
        // VideoShader/FilterfColor shader, 0 gives Mobile/Diffuse.
        string output = Run("frames 1\nsend MessageReceiver onLoadVideo " + Data("v.mp4") + "1\nframes 3");
        Assert.Contains("android: loadFinished(Video)", output);
        GameObject video = Support.Obj("Video");
        Assert.Equal("VideoShader/FilterfColor", video.GetComponent<Renderer>().material.shader.name);
        // The video loads paused with its renderer hidden, and the renderer turns on within 0.35
        // s.
        Assert.False(video.GetComponent<Renderer>().enabled);
        Assert.Equal(VideoPlayerHelper.MediaState.PAUSED, video.GetComponent<VideoPlaybackBehaviour>().CurrentState);
        Near(0.390f, 1, 0.390f, Support.Obj("MessageReceiver").transform.localScale);
        Near(0, 0, 0.6f, Support.Obj("MessageReceiver").transform.localPosition);
        More("wait 0.35");
        Assert.True(video.GetComponent<Renderer>().enabled);

        More("send MessageReceiver clear\nsend MessageReceiver onLoadVideo " + Data("v.mp4") + "0\nframes 3");
        Assert.Equal("Mobile/Diffuse", video.GetComponent<Renderer>().material.shader.name);
    }

    [Fact]
    public void DynamicModelReplacesTheLastOne()
    {
        Assert.Contains("android: loadFinished(Dynamic3D)", Run("frames 1\nsend MessageReceiver onLoad3D " + Bundle + "\nframes 2"));
        More("send MessageReceiver onLoad3D " + Bundle + "\nframes 2");
        Transform dynamic3D = Support.Obj("Dynamic3D").transform;
        Assert.Equal(1, dynamic3D.childCount);
        // A second load leaves a single child, named after the instantiated prefab.
        Assert.Equal("robot(Clone)", dynamic3D.GetChild(0).name);
    }

    [Fact]
    public void MissingFilesReportNothing()
    {
        string output = Run("frames 1\nsend MessageReceiver onLoadObj /nonexistent/a.obj\nframes 2");
        Assert.Contains("error: Exception: WWW download had an error:Couldn't open file /nonexistent/a.obj", output);
        output += More("send MessageReceiver onLoad3D /nonexistent/a.bundle\nframes 2");
        Assert.Contains("error: Exception: WWW download had an error:Couldn't open file /nonexistent/a.bundle", output);
        // The video case runs in a new player, and its output is appended so the final check
        // covers all three loads. The video ends in the ERROR state.
        output += Run("frames 1\nsend MessageReceiver onLoadVideo /nonexistent/a.mp41\nframes 3");
        Assert.Equal(VideoPlayerHelper.MediaState.ERROR, Support.Obj("Video").GetComponent<VideoPlaybackBehaviour>().CurrentState);
        Assert.DoesNotContain("loadFinished", output);
    }

    [Fact]
    public void ObjImporterSplitsPolygonsAndKeepsGivenAttributes()
    {
        Mesh quads = new ObjImporter().ImportText(File.ReadAllText(Cube));
        // Each quad splits into two triangles, giving 6 × 2 × 3 = 36 indices, fanned from its
        // first corner as 0,1,2 and 0,2,3.
        Assert.Equal(6 * 2 * 3, quads.triangles.Length);
        Assert.Equal(new[] { 0, 1, 2, 0, 2, 3 }, quads.triangles[..6]);
        // Every vertex gets a texture coordinate.
        Assert.Equal(quads.vertices.Length, quads.uv.Length);
        Near(2, 2, 2, quads.bounds.size);
        Near(0, 0, 0, quads.bounds.center);

        // This face uses the v//vn form with no texture indices, and index -1 counts back to the
        // last vertex, so the face is 0,1,2. With no vt lines the uv array is empty, and the
        // bounds span 4 by 2 centred at (2, 1, 0).
        Mesh normalsOnly = new ObjImporter().ImportText("v 0 0 0\nv 4 0 0\nv 0 2 0\nvn 0 0 1\nf 1//1 2//1 -1//1\n");
        Assert.Equal(new[] { 0, 1, 2 }, normalsOnly.triangles);
        Assert.Equal(3, normalsOnly.normals.Length);
        Assert.Empty(normalsOnly.uv);
        Near(4, 2, 0, normalsOnly.bounds.size);
        Near(2, 1, 0, normalsOnly.bounds.center);
    }
}
