/*
 * The host's part, and no more: builds the scenes arcn_main and HistoryScene from the real
 * classes with their inspector fields wired, runs frames, and turns typed commands into what the
 * Android app, the camera's touches and Vuforia's tracking would send (see README).
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Vuforia;

public class Player
{
    /// <summary>
    /// The constructor loads the first scene without running a frame, so no Start runs until a
    /// command runs one. The builders only set fields, so those fields are in place before any
    /// Start reads them.
    /// </summary>
    public Player(TextWriter output, string dataPath)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Engine.Out = output;
        // Reset empties the scene list, so scenes can only be registered after it.
        Engine.Reset(dataPath);
        Engine.AddScene("arcn_main", BuildMain);
        Engine.AddScene("HistoryScene", BuildHistory);
        Engine.LoadScene(0);
    }

    /// <summary>
    /// Creates a root object, or a child when a parent is given, and adds the components in the
    /// order listed.
    /// </summary>
    static GameObject Make(string name, Transform parent, params Type[] components)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.parent = parent;
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    /// <summary>
    /// The content views are children of MessageReceiver, Icon is a child of Video, and the other
    /// objects are roots. The inspector fields are filled only after all objects exist, since they
    /// point at one another.
    /// </summary>
    static void BuildMain()
    {
        GameObject arCamera = Make("ARCamera", null, typeof(Camera), typeof(ConvertCamera));
        GameObject backgroundPlane = Make("BackgroundPlane", arCamera.transform, typeof(MeshRenderer));
        GameObject light = Make("Light", null);
        GameObject imageTarget = Make("ImageTarget", null, typeof(ImageTargetBehaviour), typeof(TrackingStateController), typeof(ARTrackableEventHandle));
        GameObject cloud = Make("CloudRecognition", null, typeof(CloudRecoBehaviour), typeof(SimpleCloudRecoHandle));
        GameObject scanLine = Make("ScanLine", null, typeof(MeshRenderer), typeof(ScanLineHandle));
        GameObject sizeController = Make("AROSizeController", null, typeof(ChangeSizeToAdapt));
        GameObject orientation = Make("OrientationController", null, typeof(OrientationHandle));
        GameObject receiver = Make("MessageReceiver", null, typeof(MessageHandle));
        Transform r = receiver.transform;
        GameObject imageView = Make("ImageView", r, typeof(MeshRenderer), typeof(LoadPicture));
        GameObject static3D = Make("Static3D", r, typeof(LoadObj), typeof(Examples), typeof(ModelInteraction));
        GameObject gifView = Make("GifView", r, typeof(MeshRenderer), typeof(AnimatedGifPlayer.AnimatedGifPlayer));
        GameObject multipleImage = Make("MultipleImage", r, typeof(MeshRenderer), typeof(LoadMultiplePicture));
        GameObject video = Make("Video", r, typeof(MeshRenderer), typeof(VideoPlaybackBehaviour));
        Make("Icon", video.transform, typeof(MeshRenderer));
        GameObject dynamic3D = Make("Dynamic3D", r, typeof(LoadDynamic3D), typeof(Dynamic3DInteraction));
        Make("Controller", null, typeof(ChangeScenes), typeof(ScreenCapture), typeof(ShareRecHandler));

        ConvertCamera convertCamera = arCamera.GetComponent<ConvertCamera>();
        convertCamera.backgroundPlane = backgroundPlane;

        TrackingStateController tracking = imageTarget.GetComponent<TrackingStateController>();
        tracking.messageReciver = receiver;
        tracking.ARCamera = arCamera;
        tracking.AROSizeController = sizeController;
        ARTrackableEventHandle trackableEvents = imageTarget.GetComponent<ARTrackableEventHandle>();
        trackableEvents.arCamera = arCamera;
        trackableEvents.mLight = light;

        SimpleCloudRecoHandle cloudHandle = cloud.GetComponent<SimpleCloudRecoHandle>();
        cloudHandle.messageReceiver = receiver;
        cloudHandle.scanLine = scanLine;
        cloudHandle.ImageTargetTemplate = imageTarget.GetComponent<ImageTargetBehaviour>();

        ChangeSizeToAdapt changeSize = sizeController.GetComponent<ChangeSizeToAdapt>();
        changeSize.imageTarget = imageTarget;
        changeSize.messageReciver = receiver;
        changeSize.orientationController = orientation;

        OrientationHandle orientationHandle = orientation.GetComponent<OrientationHandle>();
        orientationHandle.changeSizeObj = sizeController;
        orientationHandle.imageTarget = imageTarget;
        orientationHandle.messageReciver = receiver;

        MessageHandle messageHandle = receiver.GetComponent<MessageHandle>();
        messageHandle.imageView = imageView;
        messageHandle.static3D = static3D;
        messageHandle.gifView = gifView;
        messageHandle.multipleImage = multipleImage;
        messageHandle.video = video;
        messageHandle.dynamic3D = dynamic3D;
        messageHandle.changeSizeObj = sizeController;

        ModelInteraction modelInteraction = static3D.GetComponent<ModelInteraction>();
        modelInteraction.target = static3D.transform;
        modelInteraction.convertCamera = convertCamera;
        Dynamic3DInteraction dynamicInteraction = dynamic3D.GetComponent<Dynamic3DInteraction>();
        dynamicInteraction.target = dynamic3D.transform;
        dynamicInteraction.camera = arCamera;
        dynamicInteraction.convertCamera = convertCamera;
    }

    static void BuildHistory()
    {
        Make("Main Camera", null, typeof(Camera));
        Make("HistoryModel", null, typeof(HistoryLoadModel), typeof(Examples), typeof(HistoryDynamic3DInteraction));
        Make("Controller", null, typeof(ChangeScenes));
    }

    /// <summary>
    /// Each line runs in turn until the reader ends, and a failing line does not stop the ones
    /// after it.
    /// </summary>
    public void Run(TextReader input)
    {
        string line;
        while ((line = input.ReadLine()) != null) Execute(line);
    }

    public void Execute(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return;
        try
        {
            // The trimmed whole line goes along, so send, set and click can take their last
            // argument with its spaces.
            Command(words[0], words.Skip(1).ToArray(), line.Trim());
        }
        catch (Exception e)
        {
            // Bad input, such as a missing argument or a number that does not parse, is printed
            // here and the run goes on.
            Engine.Print("player: cannot run '" + line.Trim() + "': " + e.Message);
        }
    }

    void Command(string command, string[] args, string line)
    {
        switch (command)
        {
            case "send":
                GameObject target = GameObject.Find(args[0]);
                if (target == null) { Engine.Print("error: SendMessage: object " + args[0] + " not found!"); return; }
                // The line is split into at most four pieces, so the message argument keeps its
                // spaces: "send MessageReceiver onMessage a b" sends "a b", and with no argument
                // an empty string is sent.
                string[] parts = line.Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
                target.SendMessage(args[1], parts.Length > 3 ? parts[3] : "");
                // Only the end-of-frame work runs, with no Update, so destroys and a scene load
                // the handler asked for take effect now. If no frame has run yet, Start has not
                // run either.
                Engine.EndOfFrame();
                break;
            case "frames":
                Frames(int.Parse(args[0]));
                break;
            case "wait":
                // Seconds become whole frames, rounded up. The 1e-3 absorbs float error, so "wait
                // 1" gives 30 frames rather than 31, and "wait 0.1" gives 3.
                Frames((int)Math.Ceiling(float.Parse(args[0]) / Engine.FrameTime - 1e-3));
                break;
            case "touch":
                // Each argument is one finger as x,y, and the nth argument keeps finger id n. It
                // is Began if there was no nth finger before, else Moved with its delta, and then
                // one frame runs.
                Engine.SetTouches(args.Select(a => a.Split(',')).Select(p => new Vector2(float.Parse(p[0]), float.Parse(p[1]))).ToArray());
                Engine.RunFrame();
                break;
            case "release":
                Engine.ReleaseTouches();
                // The first frame sees the fingers as Ended and RunFrame drops them after it, so
                // the second frame sees no touch.
                Frames(2);
                break;
            case "track":
                // Any word other than found is taken as NOT_FOUND, and no frame is run.
                Find("ImageTarget").GetComponent<TrackableBehaviour>().OnTrackerUpdate(args[0] == "found" ? TrackableBehaviour.Status.TRACKED : TrackableBehaviour.Status.NOT_FOUND);
                break;
            case "cloud":
                TargetFinder finder = TrackerManager.Instance.GetTracker<ObjectTracker>().TargetFinder;
                // The arguments are metadata, target id, size and height, and the metadata cannot
                // hold spaces. One frame runs between starting the search and answering it, and
                // another runs after the answer.
                finder.Search();
                Engine.RunFrame();
                finder.Answer(new TargetFinder.TargetSearchResult { MetaData = args[0], UniqueTargetId = args[1], TargetSize = float.Parse(args[2]), TargetHeight = float.Parse(args[3]) });
                Engine.RunFrame();
                break;
            case "cloud-error":
                Find("CloudRecognition").GetComponent<CloudRecoBehaviour>().ReportError(args[0]);
                break;
            case "pause":
                // The filter accepts every behaviour, so disabled and not-yet-started ones on
                // active objects also get OnApplicationPause.
                Engine.ApplicationPause(bool.Parse(args[0]));
                Engine.EndOfFrame();
                break;
            case "add":
                // The new object is a root, and the Start of its components runs in the next
                // frame.
                GameObject added = new GameObject(args[0]);
                foreach (string typeName in args.Skip(1)) added.AddComponent(ComponentType(typeName));
                break;
            case "set":
                Component component = Find(args[0]).GetComponent(ComponentType(args[1]));
                // A private field is found only when it is declared on the component's own type,
                // not on a base class. If nothing matches, field is null and the next line throws.
                FieldInfo field = component.GetType().GetField(args[2], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                // The command has the form "set Object Component field value". Splitting into at
                // most five pieces keeps the value's spaces.
                string value = line.Split(' ', 5, StringSplitOptions.RemoveEmptyEntries)[4];
                // Enums are parsed by member name. Other types go through Convert.ChangeType, so
                // only convertible types such as strings, numbers and bool can be set.
                field.SetValue(component, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, value) : Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture));
                break;
            case "click":
                // The label is the rest of the line. A script claims it through Engine.Clicked
                // during OnGUI, and RunFrame drops it after OnGUI if none did.
                Engine.Click(line.Substring("click".Length).Trim());
                Engine.RunFrame();
                break;
            case "scene":
                Engine.LoadScene(args[0]);
                break;
            case "show":
                // "show Screen" prints the orientation; any other word names an object, found even
                // when it is inactive.
                Engine.Print(args[0] == "Screen" ? "Screen: orientation " + Screen.orientation : Describe(Find(args[0])));
                break;
            default:
                Engine.Print("player: unknown command '" + command + "'");
                break;
        }
    }

    static void Frames(int n)
    {
        for (int i = 0; i < n; i++) Engine.RunFrame();
    }

    static GameObject Find(string name)
    {
        GameObject go = Engine.FindAny(name);
        // A missing object throws, so Execute prints the error and goes on.
        if (go == null) throw new ArgumentException("no object " + name);
        return go;
    }

    static Type ComponentType(string name)
    {
        Assembly[] assemblies = { typeof(Player).Assembly, typeof(MessageHandle).Assembly, typeof(GameObject).Assembly };
        // The first Component type with this simple name wins, searching this assembly, then the
        // scripts', then the engine's; namespaces are ignored.
        Type type = assemblies.SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
        if (type == null) throw new ArgumentException("no component " + name);
        return type;
    }

    /// <summary>
    /// Each part is rounded to three decimals. Adding 0.0 turns a negative zero into 0, so -0.0001
    /// prints as 0 rather than -0.
    /// </summary>
    static string V(Vector3 v) { return "(" + string.Join(", ", new[] { v.x, v.y, v.z }.Select(f => (Math.Round(f, 3) + 0.0).ToString(CultureInfo.InvariantCulture))) + ")"; }

    /// <summary>
    /// Position, rotation and scale are local, and rotation is printed as Euler angles.
    /// </summary>
    public static string Describe(GameObject go)
    {
        Transform t = go.transform;
        string text = go.name + ": " + (go.activeInHierarchy ? "active" : "inactive") + ", parent " + (t.parent == null ? "none" : t.parent.name)
            + ", position " + V(t.localPosition) + ", rotation " + V(t.localRotation.eulerAngles) + ", scale " + V(t.localScale)
            + ", children [" + string.Join(", ", Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).name)) + "]";
        Renderer renderer = go.GetComponent<Renderer>();
        if (renderer != null)
        {
            Texture tex = renderer.material.mainTexture;
            text += ", renderer " + (renderer.enabled ? "on" : "off") + ", shader " + renderer.material.shader.name
                + ", texture " + (tex == null ? "none" : tex.name + " " + tex.width + "x" + tex.height);
        }
        return text;
    }
}
