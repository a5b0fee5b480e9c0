/*
 * Stand-in for the rest of UnityEngine that the scripts call: Debug, Time, Input and touches,
 * Screen, Application (data folder, screenshots), WWW for local files, asset bundles, Resources,
 * Caching, GUI buttons, the Android bridge and SceneManager. Each does the plain work the
 * scripts expect of it on this machine.
 */
using System;
using System.IO;
using System.Linq;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Engine.Print(message?.ToString()); }
    }

    public static class Time
    {
        public static float deltaTime { get { return Engine.FrameTime; } }
        internal static double now { get { return Engine.frameCount * (double)Engine.FrameTime; } }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }

    public static class Input
    {
        public static int touchCount { get { return Engine.touches.Length; } }
        public static Touch[] touches { get { return Engine.touches.ToArray(); } }
        public static Touch GetTouch(int index) { return Engine.touches[index]; }

        /// <summary>"Mouse X"/"Mouse Y": the first finger's move since the last frame, times 0.1.</summary>
        public static float GetAxis(string axisName)
        {
            if (Engine.touches.Length == 0) return 0;
            Vector2 d = Engine.touches[0].deltaPosition;
            return (axisName == "Mouse X" ? d.x : axisName == "Mouse Y" ? d.y : 0) * 0.1f;
        }
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

    public static class Screen
    {
        public const int width = 1080, height = 1920;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool fullScreen { get; set; } = true;
    }

    public static class Application
    {
        public static string persistentDataPath { get; internal set; }

        /// <summary>
        /// As in Unity, the file is written when the frame ends. The renderer is not rebuilt: it is a
        /// blank (black) PNG of the screen's size.
        /// </summary>
        public static void CaptureScreenshot(string filename) { Engine.AtEndOfFrame(() => WriteScreenshot(filename)); }

        static void WriteScreenshot(string filename)
        {
            using (FileStream f = File.Create(Path.Combine(persistentDataPath, filename)))
                new ImageWriter().WritePng(new byte[Screen.width * Screen.height * 3], Screen.width, Screen.height,
                    StbImageWriteSharp.ColorComponents.RedGreenBlue, f);
        }
    }

    public class WWW : IDisposable
    {
        readonly string path;

        public WWW(string url)
        {
            path = url.StartsWith("file://") ? url.Substring("file://".Length) : url;
            if (File.Exists(path)) bytes = File.ReadAllBytes(path);
            else error = "Couldn't open file " + path;
        }

        public string error { get; private set; }
        internal byte[] bytes { get; private set; }
        public string text { get { return bytes == null ? "" : System.Text.Encoding.UTF8.GetString(bytes); } }

        /// <summary>The picture's real size; null when the file is missing or no picture.</summary>
        public Texture2D texture
        {
            get
            {
                ImageInfo? info = bytes == null ? null : ImageInfo.FromStream(new MemoryStream(bytes));
                return info == null ? null : new Texture2D(info.Value.Width, info.Value.Height) { name = Path.GetFileName(path) };
            }
        }

        /// <summary>The engine's bundle format is not rebuilt: a bundle holds one model named after the file.</summary>
        public AssetBundle assetBundle
        {
            get { return bytes == null ? null : new AssetBundle(new GameObject(Path.GetFileNameWithoutExtension(path), false)); }
        }

        public void Dispose() { }
    }

    public class AssetBundle : Object
    {
        readonly Object[] assets;

        internal AssetBundle(params Object[] assets) { this.assets = assets; }

        public AssetBundleRequest LoadAllAssetsAsync<T>() { return new AssetBundleRequest(assets.OfType<T>().Cast<Object>().ToArray()); }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (Object o in assets) DestroyImmediate(o);
            destroyed = true;
        }
    }

    public class AssetBundleRequest
    {
        internal AssetBundleRequest(Object[] allAssets) { this.allAssets = allAssets; }

        internal Object[] allAssets { get; private set; }
        public Object asset { get { return allAssets.FirstOrDefault(); } }
    }

    public static class Resources
    {
        public static void UnloadUnusedAssets() { }
    }

    public static class Caching
    {
        /// <summary>Nothing is cached on this machine, so there is never anything to clean.</summary>
        public static bool CleanCache() { return true; }
    }

    public static class GUI
    {
        /// <summary>True in the frame in which the host clicked the button with this label.</summary>
        public static bool Button(Rect position, string text) { return Engine.Clicked(text); }
    }

    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;

        public AndroidJavaObject(string className) { this.className = className; }

        /// <summary>Hands the call to the host app, which here prints it.</summary>
        public void Call(string methodName, params object[] args)
        {
            Engine.Print("android: " + methodName + "(" + string.Join(", ", args) + ")");
        }

        /// <summary>No Java reference is held here.</summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }

        public T GetStatic<T>(string fieldName) { return (T)(object)new AndroidJavaObject(className + "." + fieldName); }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>As in Unity, the scene is loaded when the current frame ends.</summary>
        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }
        public static void LoadScene(int sceneBuildIndex) { Engine.RequestScene(sceneBuildIndex); }
    }
}

// The scripts name these namespaces in using lines and use nothing in them; a namespace exists
// for the compiler only with a type in it.
namespace UnityEngine.UI { static class Namespace { } }
namespace UnityEngine.EventSystems { static class Namespace { } }
namespace UnityEngine.Networking { static class Namespace { } }
