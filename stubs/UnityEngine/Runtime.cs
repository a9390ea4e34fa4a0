// Stand-in for Unity's runtime services: Time (simulated, 1/60 s a frame), Debug (one line per call), coroutine
// yield instructions, AsyncOperation, the scene manager over the host's registered scene builders, and attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float maximumDeltaTime = 1f / 3f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Advances by the simulated frame length in this stub, not by wall-clock time as in Unity,
        /// so real-time waits follow the simulated clock.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        /// <summary>
        /// Never reset by a scene load in this stub; Unity's counts from the last load.
        /// </summary>
        public static float timeSinceLevelLoad { get { return time; } }
        public static int frameCount { get; private set; }
        internal static void Advance(float frame)
        {
            frameCount++;
            unscaledDeltaTime = frame;
            deltaTime = frame * timeScale;
            time += deltaTime;
            unscaledTime += frame;
            realtimeSinceStartup += frame;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>Where the host writes the log lines; standard output unless the host says otherwise.</summary>
        public static Action<LogType, string> Sink = (type, text) => Console.WriteLine("[" + (type == LogType.Exception ? "Error" : type.ToString()) + "] " + text);
        /// <summary>
        /// Always true in this stub; Unity gives true only in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
        public static void Log(object message) { Sink(LogType.Log, Convert.ToString(message)); }
        /// <summary>
        /// The context object is dropped here; Unity uses it to point at that object in the editor.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Sink(LogType.Warning, Convert.ToString(message)); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogError(object message) { Sink(LogType.Error, Convert.ToString(message)); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception exception) { Sink(LogType.Exception, exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
        /// <summary>
        /// Draws nothing in this stub; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        /// <summary>
        /// A failed assert is logged as an Error in this stub; Unity logs it with LogType.Assert.
        /// </summary>
        public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) LogError(message); }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float since, sinceReal;
        internal int frame;
        internal bool done;
        internal string methodName, invoke;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }
        internal bool Holds(IEnumerator e) { return stack.Contains(e); }
        internal void Finish() { done = true; owner.coroutines.Remove(this); }
    }

    public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime;
        readonly float until;
        public WaitForSecondsRealtime(float time) { waitTime = time; until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }

    public class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        internal float prog;
        public bool isDone { get { return done; } }
        public float progress { get { return done ? 1f : prog; } }
        public bool allowSceneActivation = true;
        public int priority;
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object result;
        public Object asset { get { return result; } }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    /// <summary>
    /// These inspector attributes drop their constructor arguments in this stub; Unity keeps them
    /// in public fields such as header, tooltip, min and max.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    [AttributeUsage(AttributeTargets.Field)] public class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } }
    public abstract class PropertyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName; public string menuName; public int order; }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        static int _next = 1;
        readonly string _name;
        readonly int _handle;
        internal Scene(string name, int handle) { _name = name; _handle = handle; }
        internal static int NextHandle() { return ++_next; }
        public string name { get { return _name; } }
        public int handle { get { return _handle; } }
        /// <summary>
        /// Returns the handle in this stub; Unity returns the scene's index in the build settings.
        /// </summary>
        public int buildIndex { get { return _handle; } }
        public bool isLoaded { get { var h = _handle; return Engine.loadedScenes.Any(s => s._handle == h); } }
        public bool IsValid() { return _name != null; }
        public GameObject[] GetRootGameObjects()
        {
            var h = _handle;
            return Engine.AllObjects().Where(g => g.transform.parent == null && g.ownScene.handle == h).ToArray();
        }
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode) { sceneLoaded?.Invoke(scene, mode); }
        public static int sceneCount { get { return Engine.loadedScenes.Count; } }
        public static Scene GetActiveScene() { return Engine.currentScene; }
        public static Scene GetSceneAt(int index) { return Engine.loadedScenes[index]; }
        public static Scene GetSceneByName(string name) { return Engine.loadedScenes.FirstOrDefault(s => s.name == name); }
        /// <summary>
        /// Accepts any scene and always returns true here; Unity returns false for a scene that is
        /// not loaded.
        /// </summary>
        public static bool SetActiveScene(Scene scene) { Engine.currentScene = scene; return true; }

        /// <summary>Loads at the end of the current frame, as Unity does.</summary>
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.pendingLoads.Add(() => Engine.LoadNow(sceneName, mode)); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            // Progress reads 0.9 from the start in this stub; Unity's progress rises while the
            // scene loads.
            var op = new AsyncOperation { prog = 0.9f };
            Action load = null;
            load = () =>
            {
                if (!op.allowSceneActivation) { Engine.pendingLoads.Add(load); return; }
                Engine.LoadNow(sceneName, mode);
                op.done = true;
            };
            Engine.pendingLoads.Add(load);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var op = new AsyncOperation();
            Engine.pendingLoads.Add(() => { Engine.Unload(scene); op.done = true; sceneUnloaded?.Invoke(scene); });
            return op;
        }
    }
}
