// Runs the player as README starts it, on commands given as text, and makes the files it reads.
using System.IO;
using System.Linq;
using StbImageWriteSharp;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Support
{
    public static readonly string Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "arviewer-tests")).FullName;

    static Player player;
    static StringWriter output;

    /// <summary>A fresh player on arcn_main; returns what it printed.</summary>
    public static string Run(string commands)
    {
        output = new StringWriter();
        player = new Player(output, Path.Combine(Dir, "data"));
        return More(commands);
    }

    /// <summary>The same player goes on; returns what it printed for these commands.</summary>
    public static string More(string commands)
    {
        int start = output.GetStringBuilder().Length;
        foreach (string line in commands.Split('\n')) player.Execute(line);
        return output.ToString().Substring(start);
    }

    /// <summary>A file of tests/data: v.mp4 (640x360), a.gif (6x4, 3 frames of 0.1 s).</summary>
    public static string Data(string name) { return Path.Combine(System.AppContext.BaseDirectory, "data", name); }

    public static GameObject Obj(string name) { return Engine.FindAny(name); }

    public static string Png(string name, int width, int height)
    {
        string path = Path.Combine(Dir, name);
        using (FileStream f = File.Create(path)) new ImageWriter().WritePng(new byte[width * height * 3], width, height, ColorComponents.RedGreenBlue, f);
        return path;
    }

    public static void Near(float x, float y, float z, Vector3 v)
    {
        Assert.True(System.Math.Abs(v.x - x) < 2e-3 && System.Math.Abs(v.y - y) < 2e-3 && System.Math.Abs(v.z - z) < 2e-3, "expected (" + x + ", " + y + ", " + z + "), got " + v.x + ", " + v.y + ", " + v.z);
    }

    public static void Same(Quaternion expected, Quaternion actual)
    {
        float dot = expected.x * actual.x + expected.y * actual.y + expected.z * actual.z + expected.w * actual.w;
        Assert.True(System.Math.Abs(dot) > 0.9999f, "expected " + expected.eulerAngles + ", got " + actual.eulerAngles);
    }

    public static int Count(string output, string line) { return output.Split('\n').Count(l => l.TrimEnd() == line); }
}
