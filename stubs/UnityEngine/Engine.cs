/*
 * Stand-in for the Unity engine's player loop, the part the host (player/) drives: scenes built
 * by registered builders, frames of 1/30 s (Start once, then Update, LateUpdate, OnGUI, coroutines, then
 * deferred destroys and scene loads), touches, GUI clicks and the log. Not Unity's API: the
 * scripts never call it directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every frame here is exactly this long, unlike Unity, where a frame's length varies.
        /// </summary>
        public const float FrameTime = 1f / 30;

        internal static List<GameObject> roots = new List<GameObject>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static List<Object> toDestroy = new List<Object>();
        static List<Action> atEndOfFrame = new List<Action>();
        static List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        static Dictionary<Type, object> singles = new Dictionary<Type, object>();
        static object pendingScene;
        static string pendingClick;

        internal static int frameCount;
        internal static Touch[] touches = new Touch[0];

        public static TextWriter Out { get; set; } = Console.Out;
        public static string SceneName { get; private set; }

        /// <summary>Starts afresh: no scene, no objects, time 0, data kept under dataPath.</summary>
        public static void Reset(string dataPath)
        {
            roots.Clear();
            coroutines.Clear();
            toDestroy.Clear();
            atEndOfFrame.Clear();
            scenes.Clear();
            singles.Clear();
            pendingScene = null;
            pendingClick = null;
            frameCount = 0;
            touches = new Touch[0];
            Screen.orientation = ScreenOrientation.Portrait;
            Application.persistentDataPath = dataPath;
            Directory.CreateDirectory(dataPath);
        }

        public static void AddScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }

        /// <summary>Loads a scene (by name or build index) at once: every object goes, the builder makes the new ones.</summary>
        public static void LoadScene(object scene)
        {
            pendingScene = null;
            // This loads at once, whereas Unity's SceneManager.LoadScene completes in the next
            // frame. A load asked for through RequestScene waits for EndOfFrame.
            KeyValuePair<string, Action> s = scene is int i ? scenes[i] : scenes.First(e => e.Key == (string)scene);
            foreach (GameObject go in roots.ToArray()) go.Destroy();
            coroutines.Clear();
            SceneName = s.Key;
            s.Value();
        }

        internal static void RequestScene(object scene) { pendingScene = scene; }

        internal static T Single<T>() where T : new()
        {
            if (!singles.TryGetValue(typeof(T), out object o)) singles[typeof(T)] = o = new T();
            return (T)o;
        }

        public static void Print(string line) { Out.WriteLine(line); }

        public static void LogException(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            MethodBase site = e.TargetSite;
            Print("error: " + e.GetType().Name + ": " + e.Message + (site == null ? "" : " (at " + site.DeclaringType?.Name + "." + site.Name + ")"));
        }

        /// <summary>Every active object of the scene, parents before their children.</summary>
        internal static IEnumerable<GameObject> Active() { return All().Where(go => go.activeInHierarchy); }

        internal static IEnumerable<GameObject> All()
        {
            foreach (GameObject root in roots.ToArray())
                foreach (GameObject go in Tree(root)) yield return go;
        }

        static IEnumerable<GameObject> Tree(GameObject go)
        {
            return new[] { go }.Concat(go.transform.children.ToArray().SelectMany(c => Tree(c.gameObject)));
        }

        /// <summary>Finds an object by name, active or not.</summary>
        public static GameObject FindAny(string name) { return All().FirstOrDefault(go => go.name == name); }

        internal static MethodInfo FindMethod(Type type, string name, Func<ParameterInfo[], bool> fits)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(mi => mi.Name == name && fits(mi.GetParameters()));
                if (m != null) return m;
            }
            return null;
        }

        internal static void Invoke(object target, MethodInfo m, object[] args)
        {
            try { m.Invoke(target, args); }
            catch (Exception e) { LogException(e); }
        }

        /// <summary>Calls a message such as Start or OnApplicationPause on every live, active MonoBehaviour.</summary>
        static void Broadcast(string method, Func<MonoBehaviour, bool> which, params object[] args)
        {
            foreach (MonoBehaviour mb in Active().SelectMany(go => go.components.OfType<MonoBehaviour>()).ToArray())
            {
                if (!mb || !mb.gameObject.activeInHierarchy || !which(mb)) continue;
                MethodInfo m = FindMethod(mb.GetType(), method, p => p.Length == args.Length);
                if (method == "Start") mb.started = true;
                if (m != null) Invoke(mb, m, args.Length == 0 ? null : args);
            }
        }

        public static void RunFrame()
        {
            EndOfFrame();
            frameCount++;
            Broadcast("Start", mb => mb.enabled && !mb.started);
            Broadcast("Update", mb => mb.enabled && mb.started);
            Broadcast("LateUpdate", mb => mb.enabled && mb.started);
            Broadcast("OnGUI", mb => mb.enabled && mb.started);
            pendingClick = null;
            // Coroutines resume here after OnGUI, whereas Unity resumes those waiting on null or
            // WaitForSeconds after Update and before LateUpdate.
            foreach (Coroutine c in coroutines.ToArray()) c.Step();
            EndOfFrame();
            touches = touches.Where(t => t.phase != TouchPhase.Ended)
                .Select(t => new Touch { fingerId = t.fingerId, position = t.position, phase = TouchPhase.Stationary }).ToArray();
        }

        /// <summary>Destroys what Destroy marked, does the frame's end work (screenshots) and loads a scene that was asked for.</summary>
        public static void EndOfFrame()
        {
            foreach (Object o in toDestroy.ToArray()) Object.DestroyImmediate(o);
            toDestroy.Clear();
            foreach (Action a in atEndOfFrame.ToArray()) a();
            atEndOfFrame.Clear();
            if (pendingScene != null) LoadScene(pendingScene);
        }

        public static void ApplicationPause(bool pause) { Broadcast("OnApplicationPause", mb => true, pause); }

        /// <summary>Fingers at these points this frame: Began when new, else Moved.</summary>
        public static void SetTouches(Vector2[] points)
        {
            Touch[] last = touches;
            touches = points.Select((p, i) => new Touch
            {
                fingerId = i,
                position = p,
                phase = i < last.Length ? TouchPhase.Moved : TouchPhase.Began,
                deltaPosition = i < last.Length ? p - last[i].position : new Vector2(0, 0)
            }).ToArray();
        }

        public static void ReleaseTouches()
        {
            touches = touches.Select(t => new Touch { fingerId = t.fingerId, position = t.position, phase = TouchPhase.Ended }).ToArray();
        }

        public static void Click(string label) { pendingClick = label; }

        internal static bool Clicked(string label)
        {
            if (pendingClick != label) return false;
            pendingClick = null;
            return true;
        }

        internal static void DestroyLater(Object obj) { toDestroy.Add(obj); }

        internal static void AtEndOfFrame(Action work) { atEndOfFrame.Add(work); }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine(owner, routine);
            coroutines.Add(c);
            c.Step();
            return c;
        }

        internal static void StopInactiveCoroutines() { coroutines.RemoveAll(c => !c.Alive); }

        internal static void EndCoroutine(Coroutine c) { coroutines.Remove(c); }
    }

    public sealed class Coroutine
    {
        readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        double resumeAt;
        int steppedFrame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool Alive { get { return owner && owner.gameObject.activeInHierarchy; } }

        /// <summary>Runs the routine to its next yield, unless what it waits for is not over.</summary>
        internal void Step()
        {
            if (!Alive) { Engine.EndCoroutine(this); return; }
            if (steppedFrame == Engine.frameCount || Time.now < resumeAt - 1e-6) return;
            steppedFrame = Engine.frameCount;
            bool more;
            try { more = routine.MoveNext(); }
            catch (Exception e) { Engine.LogException(e); more = false; }
            if (!more) { Engine.EndCoroutine(this); return; }
            // A yielded WWW, Coroutine or anything else but WaitForSeconds resumes on the next
            // frame here, while Unity waits for that download or routine to finish.
            resumeAt = routine.Current is WaitForSeconds w ? Time.now + w.seconds : 0;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
