// Stand-in for Unity's device and platform side: Input fed by the host, Physics2D as a point test against collider
// bounds, Screen, Application (URL and quit reported to the host), SystemInfo, PlayerPrefs in a file the host names,
// Resources from the folder next to the start, WWW over local files, Caching and Handheld.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public float deltaTime;
        public int tapCount;
        public TouchPhase phase;
    }

    /// <summary>
    /// Only these keys exist, with Unity's numbers, so no other key can be pressed or queried.
    /// </summary>
    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, A = 97, D = 100, Mouse0 = 323 }

    public static class Input
    {
        static readonly List<Touch> touchList = new List<Touch>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly Queue<Action> scheduled = new Queue<Action>();
        static bool mouseHeld, mouseDown, mouseUp;
        public static bool multiTouchEnabled = true;
        public static bool simulateMouseWithTouches = true;
        public static bool touchSupported { get { return true; } }
        public static Vector3 mousePosition { get; private set; }
        public static int touchCount { get { return touchList.Count; } }
        public static Touch[] touches { get { return touchList.ToArray(); } }
        public static Touch GetTouch(int index) { return touchList[index]; }
        /// <summary>
        /// A key from PressKey is down for exactly one frame, so GetKey and GetKeyDown answer
        /// alike. In Unity, GetKey stays true for as long as the key is held.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetKey(KeyCode key) { return keysDown.Contains(key); }
        /// <summary>
        /// Only button 0 is ever reported. Unity also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }

        /// <summary>Host: a press at a screen point this frame, its release the next frame (touch and mouse alike).</summary>
        public static void Tap(Vector2 screenPoint)
        {
            scheduled.Enqueue(() => { mousePosition = screenPoint; mouseHeld = mouseDown = true; touchList.Add(new Touch { position = screenPoint, phase = TouchPhase.Began, tapCount = 1 }); });
            scheduled.Enqueue(() => { mousePosition = screenPoint; mouseUp = true; touchList.Add(new Touch { position = screenPoint, phase = TouchPhase.Ended, tapCount = 1 }); });
        }
        /// <summary>Host: a press at 'from', held while it moves in a straight line over the next frames, released at 'to'.</summary>
        public static void Drag(Vector2 from, Vector2 to, int frames)
        {
            scheduled.Enqueue(() => { mousePosition = from; mouseHeld = mouseDown = true; });
            // A drag moves only the mouse and adds no Touch, so touchCount stays 0 throughout,
            // unlike a finger drag on a Unity device.
            for (int i = 1; i < frames; i++) { var p = Vector2.Lerp(from, to, (float)i / frames); scheduled.Enqueue(() => mousePosition = p); }
            scheduled.Enqueue(() => { mousePosition = to; mouseUp = true; });
        }
        /// <summary>Host: the key is down for the next frame.</summary>
        public static void PressKey(KeyCode key) { scheduled.Enqueue(() => keysDown.Add(key)); }
        public static bool Busy { get { return scheduled.Count > 0; } }

        internal static void BeginFrame()
        {
            touchList.Clear(); keysDown.Clear();
            mouseDown = mouseUp = false;
            if (scheduled.Count > 0) scheduled.Dequeue()();
            if (mouseUp) mouseHeld = false;
        }
        internal static void EndFrame() { }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        /// <summary>
        /// The box is the transform's position and scale, ignoring the collider's shape and
        /// BoxCollider's size and center. Unity returns the world box around the actual collider.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }
    public class BoxCollider : Collider { public Vector3 size = Vector3.one; public Vector3 center; }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public virtual Bounds bounds { get { return new Bounds(transform.position + (Vector3)offset, Vector3.Scale(Vector3.one, transform.lossyScale)); } }
        /// <summary>
        /// Only the bounding box is tested, so a point in the corner of a circle's box counts as a
        /// hit. Unity tests the real shape.
        /// </summary>
        public bool OverlapPoint(Vector2 point) { return bounds.Contains(point); }
    }
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        /// <summary>
        /// Rotation is ignored here. Unity's box for a rotated collider encloses the rotated shape.
        /// </summary>
        public override Bounds bounds { get { var s = transform.lossyScale; return new Bounds(transform.position + Vector3.Scale(offset, s), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0)); } }
    }
    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        /// <summary>
        /// Only the x scale sizes the circle here. Unity uses the larger of the x and y scales.
        /// </summary>
        public override Bounds bounds { get { var s = Math.Abs(transform.lossyScale.x); return new Bounds(transform.position + (Vector3)offset * s, new Vector3(radius * 2 * s, radius * 2 * s, 0)); } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        /// <summary>A point test at the origin against enabled Collider2D bounds on active objects, nearest to the viewer first.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Raycast(origin, direction, Mathf.Infinity); }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return RaycastAll(origin, direction).FirstOrDefault(); }
        /// <summary>
        /// The layer mask is dropped here, whereas Unity hits only colliders on the masked layers.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) { return Raycast(origin, direction, distance); }
        /// <summary>
        /// Direction is ignored. Every hit has point = origin, distance 0 and is ordered by z.
        /// Unity returns the colliders met along the ray, up to the distance, ordered by that
        /// distance.
        /// </summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction)
        {
            return Engine.FindAll(typeof(Collider2D), false).Cast<Collider2D>()
                .Where(c => c.enabled && c.bounds.Contains(origin))
                .OrderBy(c => c.transform.position.z)
                .Select(c => new RaycastHit2D { collider = c, point = origin }).ToArray();
        }
        public static Collider2D OverlapPoint(Vector2 point) { return RaycastAll(point, Vector2.zero).Select(h => h.collider).FirstOrDefault(); }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed, writable portrait values. Unity reports the real display size and
        /// density.
        /// </summary>
        public static int width = 720, height = 1280;
        public static float dpi = 320f;
        public static int sleepTimeout;
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, WindowsWebPlayer = 5, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, WebGLPlayer = 17 }

    public static class Application
    {
        /// <summary>Host hooks: what the app was asked to open and that it was asked to quit.</summary>
        public static Action<string> OnOpenURL = url => Console.WriteLine("[OpenURL] " + url);
        public static Action OnQuit = () => Console.WriteLine("[Quit]");
        public static int targetFrameRate = -1;
        /// <summary>
        /// The platform is always Android and mobile, never the editor.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isMobilePlatform { get { return true; } }
        public static bool isConsolePlatform { get { return false; } }
        public static bool isEditor { get { return false; } }
        public static bool isWebPlayer { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static string absoluteURL { get { return ""; } }
        public static string bundleIdentifier { get { return "com.example.game"; } }
        public static string productName { get { return "Game"; } }
        public static string version { get { return "1.0"; } }
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
        public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "game-persistent");
        public static void OpenURL(string url) { OnOpenURL(url); }
        /// <summary>
        /// Quit and OpenURL only call the host hooks, so the process keeps running and no browser
        /// opens. Unity closes the player or opens the link.
        /// </summary>
        public static void Quit() { OnQuit(); }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Stand-in Device"; } }
        public static string graphicsDeviceName { get { return "Stand-in GPU"; } }
        /// <summary>
        /// These are fixed strings that are the same on every run. Unity reports the device it runs
        /// on.
        /// </summary>
        public static string deviceUniqueIdentifier { get { return "0000"; } }
        public static string operatingSystem { get { return "Android OS"; } }
    }

    public static class Caching
    {
        /// <summary>
        /// Nothing is cleared here. Unity's CleanCache deletes cached AssetBundles.
        /// </summary>
        public static bool CleanCache() { Debug.Log("Caching.CleanCache"); return true; }
        public static bool ClearCache() { return CleanCache(); }
    }

    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
    public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }
    public static class Handheld
    {
        /// <summary>
        /// Nothing plays here and the call returns true at once. Unity shows the movie full screen.
        /// </summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) { Debug.Log("Handheld.PlayFullScreenMovie " + path); return true; }
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode) { return PlayFullScreenMovie(path, bgColor, controlMode, FullScreenMovieScalingMode.AspectFit); }
    }

    /// <summary>PlayerPrefs kept in a file of key=type:value lines; the host names the file.</summary>
    public static class PlayerPrefs
    {
        static string file;
        static Dictionary<string, string> values = new Dictionary<string, string>();
        public static void UseFile(string path)
        {
            file = path;
            values = new Dictionary<string, string>();
            if (path != null && File.Exists(path))
                foreach (var line in File.ReadAllLines(path))
                {
                    int i = line.IndexOf('=');
                    if (i > 0) values[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1));
                }
        }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return values.TryGetValue(key, out var v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return values.TryGetValue(key, out var v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return values.TryGetValue(key, out var v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value.ToString(CultureInfo.InvariantCulture); }
        public static void SetFloat(string key, float value) { values[key] = value.ToString(CultureInfo.InvariantCulture); }
        public static void SetString(string key, string value) { values[key] = value ?? ""; }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { values.Remove(key); }
        public static void DeleteAll() { values.Clear(); }
        /// <summary>
        /// Changes reach disk only here, and only after UseFile has named a path; nothing is saved
        /// on quit as in Unity. Each line is the escaped key, "=", then the escaped value; escaping
        /// keeps "=" out of keys, so UseFile can split at the first one.
        /// </summary>
        public static void Save()
        {
            if (file == null) return;
            File.WriteAllLines(file, values.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
        }
    }

    /// <summary>Resources from the folder "Resources" next to the start: a file there is a blank placeholder asset named after it; a .txt file is a TextAsset.</summary>
    public static class Resources
    {
        public static string Folder = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        static Object Make(string file, Type type)
        {
            var key = file + "|" + type.FullName;
            if (cache.TryGetValue(key, out var o)) return o;
            var name = Path.GetFileNameWithoutExtension(file);
            // Each asset is a placeholder rather than file content, except text files. A plain
            // Load of a non-.txt file gives an AudioClip of 44100 samples at 44100 Hz, that is one
            // second long. Unity returns the asset itself.
            if (type == typeof(TextAsset) || (type == typeof(Object) && file.EndsWith(".txt"))) o = new TextAsset(File.ReadAllText(file));
            else if (type == typeof(Sprite)) o = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            else if (type == typeof(Texture2D) || type == typeof(Texture)) o = new Texture2D(4, 4);
            else if (type == typeof(AudioClip) || type == typeof(Object)) o = AudioClip.Create(name, 44100, 1, 44100, false);
            else if (typeof(ScriptableObject).IsAssignableFrom(type)) o = ScriptableObject.CreateInstance(type);
            else return null;
            o.name = name;
            return cache[key] = o;
        }

        static IEnumerable<string> Files(string path)
        {
            var full = Path.Combine(Folder, path.Replace('\\', '/'));
            var dir = Path.GetDirectoryName(full);
            if (dir == null || !Directory.Exists(dir)) return new string[0];
            var stem = Path.GetFileName(full);
            return Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == stem || Path.GetFileName(f) == stem).OrderBy(f => f);
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type type)
        {
            foreach (var f in Files(path))
            {
                var o = Make(f, type);
                if (o != null) return o;
            }
            return null;
        }
        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static Object[] LoadAll(string path, Type type)
        {
            var dir = Path.Combine(Folder, path);
            if (!Directory.Exists(dir)) return Files(path).Select(f => Make(f, type)).Where(o => o != null).ToArray();
            return Directory.GetFiles(dir).OrderBy(f => f).Select(f => Make(f, type)).Where(o => o != null).ToArray();
        }
        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        /// <summary>
        /// The load finishes before this returns. Unity loads over later frames.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest { result = Load(path, type), done = true }; }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { done = true }; }
        /// <summary>
        /// Nothing is released here, unlike Unity.
        /// </summary>
        public static void UnloadAsset(Object asset) { }
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Engine.FindAll(typeof(T), true).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfTypeAll(Type type) { return Engine.Typed(Engine.FindAll(type, true), type); }
    }

    /// <summary>Reads local files (the only ones here): done a frame after it is made.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly int frame;
        readonly byte[] data;
        public string url { get; private set; }
        public string error { get; private set; }
        public WWW(string url)
        {
            this.url = url;
            frame = Time.frameCount;
            var path = url.StartsWith("file://") ? url.Substring(7) : url;
            // The whole file is read here, at construction; URLs that are not local files fail and
            // never reach the network as Unity's WWW would. On failure, error holds the exception
            // message, bytes is null and text is empty.
            try { data = File.ReadAllBytes(path); }
            catch (Exception ex) { error = ex.Message; }
        }
        public bool isDone { get { return Time.frameCount > frame; } }
        public override bool keepWaiting { get { return !isDone; } }
        public string text { get { return data == null ? "" : System.Text.Encoding.UTF8.GetString(data); } }
        public byte[] bytes { get { return data; } }
        public float progress { get { return isDone ? 1f : 0f; } }
        public void Dispose() { }
    }
}
