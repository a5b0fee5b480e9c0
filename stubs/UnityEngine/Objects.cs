/*
 * Stand-in for UnityEngine's objects: Object (null when destroyed), GameObject with its
 * components and messages, Component, Behaviour, MonoBehaviour, and the plain components the
 * scripts use (renderers, mesh, camera, collider, audio, animator, material, shader, textures).
 * Only the members the scripts call; the engine's loop is in Engine.cs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string mName;
        internal bool destroyed;

        public virtual string name { get { return mName; } set { mName = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b) { return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object other ? this == other : IsNull(this) && o == null; }
        public override int GetHashCode() { return base.GetHashCode(); }

        internal Object Copy() { return (Object)MemberwiseClone(); }

        /// <summary>
        /// Only a GameObject can be passed here: any other Object fails the cast, unlike Unity,
        /// which also clones a component's whole GameObject and returns the copy of that component.
        /// </summary>
        public static Object Instantiate(Object original) { return ((GameObject)original).Clone(null, "(Clone)"); }

        public static void Destroy(Object obj) { Engine.DestroyLater(obj); }

        public static void DestroyImmediate(Object obj)
        {
            if (obj is GameObject go) go.Destroy();
            else if (obj is Component c && !c.destroyed)
            {
                c.destroyed = true;
                // A Transform is not refused here, unlike Unity, which will not destroy a
                // Transform; removing it would put another component at index 0, where the
                // transform getter expects it.
                c.gameObject.components.Remove(c);
            }
            else if (!IsNull(obj)) obj.destroyed = true;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            Component[] found = Engine.Active().SelectMany(go => go.components).Where(type.IsInstanceOfType).ToArray();
            Array result = Array.CreateInstance(type, found.Length);
            Array.Copy(found, result, found.Length);
            return (Object[])result;
        }

        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene;

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            this.inScene = inScene;
            activeSelf = true;
            AddComponent<Transform>();
            if (inScene) Engine.roots.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeSelf { get; private set; }
        public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            activeSelf = value;
            if (!value) Engine.StopInactiveCoroutines();
        }

        /// <summary>
        /// Only an exact name match counts here, unlike Unity, which also reads a name containing
        /// '/' as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) { return Engine.Active().FirstOrDefault(go => go.name == name); }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>()
        {
            if (!activeInHierarchy) return new T[0];
            return components.OfType<T>().Concat(transform.children.SelectMany(t => t.gameObject.GetComponentsInChildren<T>())).ToArray();
        }

        public void SendMessage(string methodName) { Send(methodName, false, null); }
        public void SendMessage(string methodName, object value) { Send(methodName, true, value); }

        /// <summary>Calls the method on every MonoBehaviour here, public or not, with the value or with none.</summary>
        void Send(string methodName, bool hasValue, object value)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToArray())
            {
                MethodInfo m = Engine.FindMethod(mb.GetType(), methodName, p => p.Length == 0 || (hasValue && p.Length == 1
                    && (value == null ? !p[0].ParameterType.IsValueType : p[0].ParameterType.IsInstanceOfType(value))));
                if (m == null) continue;
                received = true;
                Engine.Invoke(mb, m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            if (!received) Engine.Print("error: SendMessage " + methodName + " has no receiver!");
        }

        internal void Destroy()
        {
            if (destroyed) return;
            foreach (Transform child in transform.children.ToArray()) child.gameObject.Destroy();
            transform.SetParentRaw(null);
            Engine.roots.Remove(this);
            foreach (Component c in components) c.destroyed = true;
            destroyed = true;
        }

        internal GameObject Clone(Transform parent, string suffix)
        {
            GameObject copy = new GameObject(name + suffix);
            copy.activeSelf = activeSelf;
            foreach (Component c in components.Skip(1))
            {
                // MemberwiseClone leaves each copied component's reference fields pointing at the
                // original's objects, unlike Unity, which gives the clone its own copies of
                // serialized arrays and lists.
                Component cc = (Component)c.Copy();
                cc.gameObject = copy;
                if (cc is MonoBehaviour mb) mb.started = false;
                copy.components.Add(cc);
            }
            Transform t = copy.transform;
            t.localPosition = transform.localPosition;
            t.localRotation = transform.localRotation;
            t.localScale = transform.localScale;
            if (parent != null) t.SetParentRaw(parent);
            foreach (Transform child in transform.children) child.gameObject.Clone(t, "");
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting enabled only changes this flag, unlike Unity, which calls OnEnable or OnDisable
        /// on a MonoBehaviour when it changes.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class HideInInspector : Attribute { }

    public enum Space { World, Self }

    public class Renderer : Component
    {
        Material mMaterial;

        public bool enabled { get; set; } = true;
        public Material material { get { return mMaterial ?? (mMaterial = new Material()); } set { mMaterial = value; } }
    }

    public class MeshRenderer : Renderer { }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
        public Bounds bounds { get; set; }

        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            Vector3 min = vertices[0], max = vertices[0];
            foreach (Vector3 v in vertices)
            {
                min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
            }
            bounds = new Bounds((min + max) / 2, max - min);
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public float nearClipPlane = 0.3f;
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        /// <summary>
        /// The first enabled camera on an active object is taken whatever its tag, unlike Unity,
        /// which looks only for a camera tagged MainCamera.
        /// </summary>
        public static Camera main { get { return Engine.Active().Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled); } }
    }

    public class AudioSource : Behaviour
    {
        public float time { get; set; }
    }

    public class Animator : Behaviour
    {
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            // Only prints the request: no state changes, unlike Unity, which moves the animator to
            // that state.
            Engine.Print("Animator " + name + ": state " + stateNameHash + " from " + normalizedTime);
        }
    }

    public class Shader : Object
    {
        /// <summary>Shaders are not compiled here: any name gives a shader of that name.</summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Shader shader { get; set; } = Shader.Find("Standard");
        public Texture mainTexture { get { return textures.TryGetValue("_MainTex", out Texture t) ? t : null; } set { textures["_MainTex"] = value; } }

        public void SetTexture(string name, Texture value) { textures[name] = value; }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }
}
