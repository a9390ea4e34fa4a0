// Stand-in for the Unity player loop: the host (the start) steps frames of 1/60 s through Engine.Step, and this
// class runs the lifecycle callbacks, coroutines, animators, delayed destroys, scene loads and visibility messages the way
// Unity orders them. It also clones objects for Instantiate and fills serialized fields as Unity's loader does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Each frame is a fixed 1/60 s here, whereas Unity's frame time varies with the real time
        /// each frame takes.
        /// </summary>
        public const float FrameTime = 1f / 60f;
        internal static bool buildingPrefab;
        internal static Scene currentScene = new Scene("Init", 0);
        internal static readonly Scene keepScene = new Scene("DontDestroyOnLoad", -1);
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Animator> animators = new List<Animator>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<KeyValuePair<float, Object>> destroyQueue = new List<KeyValuePair<float, Object>>();
        static readonly List<MonoBehaviour> deferred = new List<MonoBehaviour>();
        static readonly HashSet<Renderer> visible = new HashSet<Renderer>();
        static int deferDepth;
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly List<Scene> loadedScenes = new List<Scene>();
        internal static readonly List<Action> pendingLoads = new List<Action>();

        /// <summary>Registers the code that builds a scene, as a scene file would hold it.</summary>
        public static void RegisterScene(string name, Action build) { builders[name] = build; }
        internal static bool HasScene(string name) { return builders.ContainsKey(name); }

        /// <summary>Creates a prefab asset: it and its children never get callbacks and Find never sees them.</summary>
        public static GameObject CreatePrefab(string name, params Type[] components)
        {
            buildingPrefab = true;
            try { return new GameObject(name, components); } finally { buildingPrefab = false; }
        }

        internal static void Register(GameObject go) { objects.Add(go); }
        internal static bool IsAsset(GameObject go) { return go.transform.root.gameObject.isAsset; }
        internal static IEnumerable<GameObject> AllObjects() { return objects.Where(g => !g.destroyed && !IsAsset(g)).ToArray(); }

        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            foreach (var go in AllObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components.ToArray())
                    if (!c.destroyed && type.IsInstanceOfType(c) && (includeInactive || !(c is Behaviour b) || b.enabled || !(c is MonoBehaviour))) yield return c;
            }
        }

        /// <summary>An array of the asked type, as Unity returns, so that "as T[]" works.</summary>
        internal static Object[] Typed(IEnumerable<Object> found, Type type)
        {
            var list = found.ToList();
            var array = Array.CreateInstance(type, list.Count);
            for (int i = 0; i < list.Count; i++) array.SetValue(list[i], i);
            return (Object[])array;
        }

        // ---------- lifecycle ----------
        internal static void Added(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                if (IsAsset(c.gameObject)) return;
                if (deferDepth > 0) { deferred.Add(mb); return; }
                Wake(mb);
            }
        }

        static void Wake(MonoBehaviour mb)
        {
            if (mb.destroyed || IsAsset(mb.gameObject) || !mb.gameObject.activeInHierarchy) return;
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (!mb.destroyed && mb.isActiveAndEnabled && !mb.enabledCalled) { mb.enabledCalled = true; Call(mb, "OnEnable"); }
        }

        internal static GameObject ActiveSnapshot(GameObject go) { return go; }

        internal static void ActiveChanged(GameObject go)
        {
            if (go.destroyed || IsAsset(go)) return;
            foreach (var t in go.transform.Hierarchy().ToArray())
                foreach (var c in t.gameObject.components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if (mb == null || mb.destroyed || (deferDepth > 0 && !mb.awoken)) continue;
                    bool goActive = mb.gameObject.activeInHierarchy;
                    if (goActive) Wake(mb);
                    else
                    {
                        if (mb.enabledCalled) { mb.enabledCalled = false; Call(mb, "OnDisable"); }
                        mb.StopAllCoroutines();
                    }
                    if (goActive && !mb.enabled && mb.enabledCalled) { mb.enabledCalled = false; Call(mb, "OnDisable"); }
                }
        }

        static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name, object arg)
        {
            var key = type.FullName + ":" + name;
            if (!methodCache.TryGetValue(key, out var m))
            {
                for (var t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
                        .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                methodCache[key] = m;
            }
            return m;
        }

        internal static object Call(MonoBehaviour mb, string name, object arg = null, bool startRoutine = true)
        {
            var m = FindMethod(mb.GetType(), name, arg);
            if (m == null) return null;
            try
            {
                var ps = m.GetParameters();
                var r = m.Invoke(mb, ps.Length == 1 ? new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) } : null);
                if (startRoutine && r is IEnumerator e && mb.gameObject.activeInHierarchy) StartRoutine(mb, e);
                return r;
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
            catch (Exception ex) { Debug.LogException(ex); }
            return null;
        }

        internal static bool Message(GameObject go, string name, object arg, bool any)
        {
            bool found = false;
            foreach (var c in go.components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed || FindMethod(mb.GetType(), name, arg) == null) continue;
                found = true;
                Call(mb, name, arg);
            }
            return found;
        }

        // ---------- coroutines ----------
        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            var c = new Coroutine(owner, routine);
            owner.coroutines.Add(c);
            routines.Add(c);
            Advance(c);
            return c;
        }

        internal static IEnumerator InvokeLater(MonoBehaviour mb, string method, float delay, float repeat)
        {
            var c = mb.coroutines.Count > 0 ? null : (Coroutine)null;
            yield return new WaitForSeconds(delay);
            do
            {
                Call(mb, method);
                if (repeat < 0) yield break;
                yield return new WaitForSeconds(repeat);
            } while (true);
        }

        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); c.Finish(); return; }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { c.Finish(); return; }
                    continue;
                }
                var y = top.Current;
                c.wait = y;
                c.since = Time.time;
                c.sinceReal = Time.realtimeSinceStartup;
                c.frame = Time.frameCount;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { c.stack.Push(nested); c.wait = null; continue; }
                return;
            }
        }

        static bool Ready(Coroutine c, int phase)
        {
            var y = c.wait;
            // No fixed-timestep loop runs in this stub, so a routine waiting on WaitForFixedUpdate
            // resumes at most once per frame, at the start of the next frame. Unity resumes it
            // after each physics step, which can happen several times in one frame or not at all.
            if (y is WaitForFixedUpdate) return phase == 0 && Time.frameCount > c.frame;
            if (y is WaitForEndOfFrame) return phase == 2;
            if (phase != 1) return false;
            if (y == null) return Time.frameCount > c.frame;
            if (y is WaitForSeconds w) return Time.time >= c.since + w.seconds;
            if (y is WaitForSecondsRealtime r) return Time.realtimeSinceStartup >= c.sinceReal + r.waitTime;
            if (y is Coroutine other) return other.done;
            if (y is AsyncOperation op) return op.isDone;
            if (y is CustomYieldInstruction cy) return !cy.keepWaiting;
            return Time.frameCount > c.frame;
        }

        static void RunRoutines(int phase)
        {
            foreach (var c in routines.ToArray())
            {
                if (c.done || c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) continue;
                if (Ready(c, phase)) Advance(c);
            }
            routines.RemoveAll(c => c.done);
        }

        // ---------- frames ----------
        public static void Step()
        {
            Time.Advance(FrameTime);
            Input.BeginFrame();
            MouseEvents();
            foreach (var mb in behaviours.ToArray())
                if (!mb.started && mb.awoken && !mb.destroyed && mb.isActiveAndEnabled) { mb.started = true; Call(mb, "Start"); }
            // Step sends no FixedUpdate and runs no physics step. Unity calls FixedUpdate on
            // enabled behaviours before Update.
            RunRoutines(0);
            foreach (var mb in behaviours.ToArray())
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Call(mb, "Update", null, false);
            RunRoutines(1);
            foreach (var a in animators.ToArray())
                if (!a.destroyed && a.isActiveAndEnabled && !IsAsset(a.gameObject)) a.Advance(Time.deltaTime);
            foreach (var mb in behaviours.ToArray())
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Call(mb, "LateUpdate", null, false);
            Visibility();
            RunRoutines(2);
            FlushDestroys(false);
            var loads = pendingLoads.ToArray();
            pendingLoads.Clear();
            foreach (var l in loads) l();
            Input.EndFrame();
        }

        public static void Run(float seconds)
        {
            int frames = Mathf.RoundToInt(seconds / FrameTime);
            for (int i = 0; i < frames; i++) Step();
        }

        /// <summary>Sends OnApplicationPause to every live behaviour, as the player does when the app is paused or resumed.</summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnApplicationPause", paused);
        }

        static Collider2D mouseTarget;
        /// <summary>OnMouseDown, OnMouseUp and OnMouseUpAsButton on the collider under the mouse, as Unity sends them.</summary>
        static void MouseEvents()
        {
            var cam = Camera.main;
            if (cam == null || (!Input.GetMouseButtonDown(0) && !Input.GetMouseButtonUp(0))) return;
            // Only Physics2D colliders are hit here, and only OnMouseDown, OnMouseUp and
            // OnMouseUpAsButton are sent. Unity also finds 3D colliders and sends OnMouseEnter,
            // OnMouseOver, OnMouseExit and OnMouseDrag.
            var hit = Physics2D.Raycast(cam.ScreenToWorldPoint(Input.mousePosition), Vector2.zero).collider;
            if (Input.GetMouseButtonDown(0))
            {
                mouseTarget = hit;
                if (hit != null) Message(hit.gameObject, "OnMouseDown", null, true);
                return;
            }
            var target = mouseTarget;
            mouseTarget = null;
            if (target == null || target.destroyed) return;
            Message(target.gameObject, "OnMouseUp", null, true);
            if (target == hit) Message(target.gameObject, "OnMouseUpAsButton", null, true);
        }

        static void Visibility()
        {
            var cam = Camera.main;
            foreach (var r in FindAll(typeof(Renderer), false).Cast<Renderer>().ToArray())
            {
                // Visibility is judged against Camera.main alone, by a bounds test. Unity sends
                // OnBecameVisible and OnBecameInvisible based on whether any camera renders the
                // renderer.
                bool now = r.enabled && cam != null && cam.Sees(r.bounds);
                if (now == visible.Contains(r)) continue;
                if (now) visible.Add(r); else visible.Remove(r);
                Message(r.gameObject, now ? "OnBecameVisible" : "OnBecameInvisible", null, true);
            }
            visible.RemoveWhere(r => r.destroyed || !r.gameObject.activeInHierarchy);
        }
        internal static bool IsVisible(Renderer r) { return visible.Contains(r); }

        // ---------- destroy ----------
        internal static void Destroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null)) return;
            destroyQueue.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
        }

        static void FlushDestroys(bool all)
        {
            var due = destroyQueue.Where(p => all || p.Key <= Time.time).ToList();
            foreach (var p in due) destroyQueue.Remove(p);
            foreach (var p in due) DestroyNow(p.Value);
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is Transform tr) obj = tr.gameObject;
            if (obj is GameObject go)
            {
                foreach (var t in go.transform.Hierarchy().Reverse().ToArray()) DestroyOne(t.gameObject);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            }
            else if (obj is Component c) DestroyComponent(c);
            else obj.destroyed = true;
        }

        static void DestroyOne(GameObject go)
        {
            foreach (var c in go.components.ToArray()) DestroyComponent(c);
            go.destroyed = true;
            objects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.enabledCalled) { mb.enabledCalled = false; Call(mb, "OnDisable"); }
                if (mb.awoken) Call(mb, "OnDestroy", null, false);
                mb.StopAllCoroutines();
                behaviours.Remove(mb);
            }
            c.destroyed = true;
            if (c is Animator a) animators.Remove(a);
            if (!(c is Transform)) c.gameObject.components.Remove(c);
        }

        internal static void KeepOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.ownScene = keepScene;
        }

        // ---------- scenes ----------
        internal static Scene LoadNow(string name, LoadSceneMode mode)
        {
            if (!builders.TryGetValue(name, out var build)) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); return default(Scene); }
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in AllObjects().Where(g => g.transform.parent == null && g.ownScene.handle != keepScene.handle).ToArray()) DestroyNow(go);
                loadedScenes.Clear();
            }
            var scene = new Scene(name, Scene.NextHandle());
            loadedScenes.Add(scene);
            var previous = currentScene;
            currentScene = scene;
            deferDepth++;
            try { build(); }
            catch (Exception ex) { Debug.LogException(ex); }
            finally { deferDepth--; }
            if (mode == LoadSceneMode.Additive && previous.IsValid() && loadedScenes.Contains(previous)) currentScene = previous;
            var wake = deferred.ToArray();
            deferred.Clear();
            foreach (var mb in wake) Wake(mb);
            SceneManager.RaiseLoaded(scene, mode);
            return scene;
        }

        internal static void Unload(Scene scene)
        {
            foreach (var go in AllObjects().Where(g => g.transform.parent == null && g.ownScene.handle == scene.handle).ToArray()) DestroyNow(go);
            loadedScenes.RemoveAll(s => s.handle == scene.handle);
            if (currentScene.handle == scene.handle && loadedScenes.Count > 0) currentScene = loadedScenes[0];
        }

        // ---------- serialization ----------
        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) return false;
            // Any non-static, writable field declared in this stub assembly counts as serialized,
            // even a private one without SerializeField. Unity applies the
            // public-or-SerializeField rule to script fields.
            if (f.DeclaringType.Assembly == typeof(Engine).Assembly) return true;
            return f.IsPublic || f.IsDefined(typeof(SerializeField));
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) yield return f;
        }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t)
                && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        /// <summary>Sets every serialized field of a serializable class, array or List type that is still null, as Unity's loader leaves it.</summary>
        internal static void FillSerialized(object target, int depth = 0)
        {
            if (depth > 6) return;
            foreach (var f in Fields(target.GetType()))
            {
                if (f.DeclaringType.Assembly == typeof(Engine).Assembly) continue;
                var ft = f.FieldType;
                if (f.GetValue(target) != null) continue;
                if (ft.IsArray) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(ft));
                else if (IsSerializableClass(ft))
                {
                    var v = Activator.CreateInstance(ft, true);
                    FillSerialized(v, depth + 1);
                    f.SetValue(target, v);
                }
            }
        }

        // ---------- Instantiate ----------
        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<object, object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>();
            bool wasBuilding = buildingPrefab;
            buildingPrefab = false;
            deferDepth++;
            GameObject clone;
            try
            {
                clone = CloneTree(source, map);
                clone.name = source.name + "(Clone)";
                clone.isAsset = false;
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
                if (parent != null) clone.transform.SetParentRaw(parent);
                if (position.HasValue) clone.transform.position = position.Value;
                if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            }
            finally { deferDepth--; buildingPrefab = wasBuilding; }
            var clones = clone.transform.Hierarchy().SelectMany(t => t.gameObject.components).OfType<MonoBehaviour>().ToArray();
            foreach (var mb in clones) deferred.Remove(mb);
            if (!IsAsset(clone)) foreach (var mb in clones) Wake(mb);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name);
            go.tag = source.tag;
            go.layer = source.layer;
            go.active = source.active;
            map[source] = go;
            if (source.transform.GetType() != go.transform.GetType())
            {
                go.components.Clear();
                go.AddInternal(source.transform.GetType());
            }
            map[source.transform] = go.transform;
            foreach (var c in source.components.Skip(1).Where(c => !c.destroyed))
            {
                var nc = go.AddInternal(c.GetType());
                if (nc is MonoBehaviour mb) { behaviours.Add(mb); }
                map[c] = nc;
            }
            foreach (var child in source.transform.children.ToArray())
                CloneTree(child.gameObject, map).transform.SetParentRaw(go.transform);
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (var t = from.GetType(); t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType || depth > 8) return v;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)v) nl.Add(CopyValue(item, map, depth + 1));
                return nl;
            }
            if (IsSerializableClass(t))
            {
                var copy = Activator.CreateInstance(t, true);
                CopyFields(v, copy, map);
                return copy;
            }
            return v;
        }
    }
}
