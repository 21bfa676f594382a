// The engine stand-in's runtime: object registry, Unity messages, frame loop, coroutines, Invoke,
// Instantiate, Destroy, scene loading and trigger physics. The host and tests drive it through Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<MonoBehaviour> awakeQueue = new List<MonoBehaviour>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<(MonoBehaviour owner, string method, float due)> invokes = new();
        static readonly List<(Object obj, float due)> destroys = new();
        static readonly HashSet<(Collider, Collider)> contacts = new();
        static bool loading;
        static string pendingScene;
        static float fixedAccumulator;

        public static string ActiveScene { get; private set; } = "";
        public static int FixedSteps { get; private set; }
        public static bool QuitRequested { get; set; }
        public static readonly List<string> Errors = new List<string>();

        public static void Log(string line) => Console.WriteLine(line);
        internal static void Error(string message)
        {
            Errors.Add(message);
            Console.Error.WriteLine("error: " + message);
        }

        // ---- host API ------------------------------------------------------------------------
        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        public static void Reset()
        {
            foreach (var go in objects.ToList()) Kill(go, false);
            objects.Clear(); behaviours.Clear(); awakeQueue.Clear(); routines.Clear(); invokes.Clear(); destroys.Clear(); contacts.Clear();
            pendingScene = null; ActiveScene = ""; QuitRequested = false; Errors.Clear(); fixedAccumulator = 0; loading = false;
            UnityEngine.Time.Reset(); Input.Reset(); PlayerPrefs.Reset(); UnityEngine.Random.Reset(1);
            DG.Tweening.TweenRunner.Reset();
            StandInState.ResetAll();
        }

        public static void LoadScene(string name) { pendingScene = name; ApplySceneLoad(); }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }

        public static void SetMouse(float x01, bool held)
        {
            Input.nextPosition = new Vector3(x01 * Screen.width, Screen.height * 0.5f, 0);
            Input.nextHeld = held;
        }
        public static void SetMouseHeld(bool held) => Input.nextHeld = held;
        public static void PressKey(KeyCode key) => Input.PressKey(key);

        public static T MakePrefab<T>(T obj) where T : Object
        {
            var go = (obj as GameObject) ?? (obj as Component)?.gameObject;
            foreach (var t in Subtree(go.transform))
            {
                t.gameObject.isAsset = true;
                objects.Remove(t.gameObject);
                foreach (var c in t.gameObject.components.OfType<MonoBehaviour>()) { behaviours.Remove(c); awakeQueue.Remove(c); }
            }
            return obj;
        }

        public static IEnumerable<Component> FindAll(Type type, bool includeInactive) =>
            objects.Where(o => !o.destroyed && (includeInactive || o.activeInHierarchy))
                .SelectMany(o => o.components.Where(c => !c.destroyed && type.IsInstanceOfType(c))).ToList();

        // ---- registry ---------------------------------------------------------------------------
        internal static void Register(GameObject go) => objects.Add(go);

        internal static void ComponentAdded(Component c)
        {
            if (c.gameObject.isAsset || !(c is MonoBehaviour mb)) return;
            behaviours.Add(mb);
            if (loading) awakeQueue.Add(mb);
            else if (mb.gameObject.activeInHierarchy) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            if (mb.enabled && !mb.enableCalled && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.enableCalled = true;
                Send(mb, "OnEnable");
            }
        }

        static void Sleep(MonoBehaviour mb)
        {
            StopCoroutines(mb, r => true);
            if (mb.enableCalled) { mb.enableCalled = false; Send(mb, "OnDisable"); }
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (go.isAsset || loading) return;
            foreach (var t in Subtree(go.transform))
            {
                if (t != go.transform && !t.gameObject.activeSelf) continue;
                foreach (var mb in t.gameObject.components.OfType<MonoBehaviour>().ToList())
                {
                    if (mb.destroyed) continue;
                    if (nowActive) Wake(mb); else Sleep(mb);
                }
            }
        }

        internal static void EnabledChanged(MonoBehaviour mb, bool enabled)
        {
            if (mb.gameObject.isAsset || loading) return;
            if (enabled) Wake(mb);
            else if (mb.enableCalled) { mb.enableCalled = false; Send(mb, "OnDisable"); }
        }

        static IEnumerable<Transform> Subtree(Transform t)
        {
            yield return t;
            foreach (var c in t.children.ToList())
                foreach (var d in Subtree(c)) yield return d;
        }

        internal static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                var parts = name.TrimStart('/').Split('/', 2);
                foreach (var o in objects)
                    if (!o.destroyed && o.transform.parent == null && o.name == parts[0])
                    {
                        var t = o.transform.Find(parts[1]);
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            return objects.FirstOrDefault(o => !o.destroyed && o.name == name && o.activeInHierarchy);
        }

        internal static void DontDestroy(Object target)
        {
            var go = (target as GameObject) ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.dontDestroy = true;
        }

        // ---- messages -----------------------------------------------------------------------------
        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new();

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (methodCache.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount);
            return methodCache[key] = m;
        }

        static object Send(MonoBehaviour mb, string message, params object[] args)
        {
            var m = FindMethod(mb.GetType(), message, args.Length);
            if (m == null) return null;
            try { return m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Error($"{mb.GetType().Name}.{message}: {e.InnerException}"); }
            return null;
        }

        internal static void SendMessage(GameObject go, string method, object value)
        {
            // In this stub, a GameObject with no matching method is skipped silently. Unity's
            // SendMessage, with its default RequireReceiver option, logs an error when nothing
            // receives the message.
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (mb.destroyed) continue;
                if (FindMethod(mb.GetType(), method, 1) != null) Send(mb, method, value);
                else if (FindMethod(mb.GetType(), method, 0) != null) Send(mb, method);
            }
        }

        // ---- frame loop -----------------------------------------------------------------------------
        public static void Frame()
        {
            UnityEngine.Time.frameCount++;
            UnityEngine.Time.unscaledTime += FrameTime;
            float dt = FrameTime * UnityEngine.Time.timeScale;
            UnityEngine.Time.deltaTime = dt;
            UnityEngine.Time.time += dt;
            Input.BeginFrame();

            foreach (var mb in behaviours.ToList())
                if (!mb.started && mb.awoken && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    if (Send(mb, "Start") is IEnumerator e) StartCoroutine(mb, e, null);
                }

            fixedAccumulator += dt;
            float step = UnityEngine.Time.fixedDeltaTime;
            while (fixedAccumulator >= step - 1e-6f)
            {
                fixedAccumulator -= step;
                FixedSteps++;
                UnityEngine.Time.deltaTime = step;
                ForEachLive("FixedUpdate");
                Physics();
                ResumeRoutines(true);
            }
            UnityEngine.Time.deltaTime = dt;

            ForEachLive("Update");
            ResumeRoutines(false);
            RunInvokes();
            try { DG.Tweening.TweenRunner.Step(dt); }
            catch (Exception e) { Error("tweens: " + e); }
            ForEachLive("LateUpdate");

            EndOfFrame();
            Input.EndFrame();
        }

        static void ForEachLive(string message)
        {
            foreach (var mb in behaviours.ToList())
                if (mb.started && mb.isActiveAndEnabled) Send(mb, message);
        }

        static void EndOfFrame()
        {
            var due = destroys.Where(d => d.due <= UnityEngine.Time.time + 1e-6f).ToList();
            foreach (var d in due) { destroys.Remove(d); DestroyNow(d.obj); }
            // In this stub, PlayerPrefs.Save runs at the end of every frame. In Unity, PlayerPrefs
            // are written to disk only when Save is called or the application quits.
            PlayerPrefs.Save();
            if (pendingScene != null) ApplySceneLoad();
        }

        static void ApplySceneLoad()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (var go in objects.ToList())
                if (!go.destroyed && go.transform.parent == null && !go.transform.root.gameObject.dontDestroy) Kill(go, true);
            ActiveScene = name;
            if (!scenes.TryGetValue(name, out var build)) { Error("no scene named " + name); return; }
            loading = true;
            try { build(); }
            finally { loading = false; }
            var queue = awakeQueue.ToList();
            awakeQueue.Clear();
            foreach (var mb in queue)
                if (!mb.destroyed && mb.gameObject.activeInHierarchy) Wake(mb);
        }

        internal static void RequestScene(string name) => pendingScene = name;

        // ---- destroy -------------------------------------------------------------------------------
        internal static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            destroys.Add((obj, UnityEngine.Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            switch (obj)
            {
                case GameObject go: Kill(go, true); break;
                case Transform tr: Kill(tr.gameObject, true); break;
                case Component c:
                    if (c is MonoBehaviour mb) { Sleep(mb); if (mb.awoken) Send(mb, "OnDestroy"); behaviours.Remove(mb); }
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                    break;
                default: obj.destroyed = true; break;
            }
        }

        static void Kill(GameObject go, bool messages)
        {
            if (go.destroyed) return;
            var all = Subtree(go.transform).ToList();
            foreach (var t in all)
                foreach (var mb in t.gameObject.components.OfType<MonoBehaviour>().ToList())
                {
                    if (messages && !go.isAsset) { Sleep(mb); if (mb.awoken) Send(mb, "OnDestroy"); }
                    StopCoroutines(mb, r => true);
                    invokes.RemoveAll(i => i.owner == mb);
                }
            go.transform.m_Parent?.children.Remove(go.transform);
            go.transform.m_Parent = null;
            foreach (var t in all)
            {
                t.gameObject.destroyed = true;
                foreach (var c in t.gameObject.components)
                {
                    c.destroyed = true;
                    if (c is MonoBehaviour mb) behaviours.Remove(mb);
                }
                objects.Remove(t.gameObject);
            }
        }

        // ---- coroutines and Invoke -----------------------------------------------------------
        public sealed class Routine
        {
            internal MonoBehaviour owner;
            internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            internal string name;
            internal object wait;
            internal float until;
            internal int frame;
            internal bool done;
            internal readonly Coroutine handle = new Coroutine();
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator e, string name)
        {
            if (e == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Error($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var r = new Routine { owner = owner, name = name };
            r.handle.routine = r;
            r.stack.Push(e);
            routines.Add(r);
            Advance(r);
            return r.handle;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Routine, bool> match)
        {
            foreach (var r in routines.Where(r => r.owner == owner && match(r)).ToList()) { r.done = true; routines.Remove(r); }
        }

        static void Advance(Routine r)
        {
            try
            {
                while (!r.done)
                {
                    var top = r.stack.Peek();
                    if (!top.MoveNext())
                    {
                        r.stack.Pop();
                        if (r.stack.Count == 0) { r.done = true; break; }
                        continue;
                    }
                    var y = top.Current;
                    if (y is IEnumerator nested) { r.stack.Push(nested); continue; }
                    r.wait = y;
                    r.frame = UnityEngine.Time.frameCount;
                    if (y is WaitForSeconds w) r.until = UnityEngine.Time.time + w.seconds;
                    return;
                }
            }
            catch (Exception ex) { Error($"coroutine on {r.owner.GetType().Name}: {ex}"); r.done = true; }
            routines.Remove(r);
        }

        static void ResumeRoutines(bool fixedStep)
        {
            foreach (var r in routines.ToList())
            {
                if (r.done || r.owner.destroyed) { routines.Remove(r); continue; }
                bool ready = fixedStep
                    ? r.wait is WaitForFixedUpdate
                    : r.wait switch
                    {
                        WaitForFixedUpdate _ => false,
                        WaitForSeconds _ => UnityEngine.Time.time + 1e-5f >= r.until && r.frame < UnityEngine.Time.frameCount,
                        Coroutine c => c.routine == null || c.routine.done,
                        AsyncOperation op => op.isDone,
                        _ => r.frame < UnityEngine.Time.frameCount,
                    };
                if (ready) Advance(r);
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time) => invokes.Add((owner, method, UnityEngine.Time.time + time));

        static void RunInvokes()
        {
            foreach (var i in invokes.Where(i => i.due <= UnityEngine.Time.time + 1e-6f).ToList())
            {
                invokes.Remove(i);
                if (!i.owner.destroyed) Send(i.owner, i.method);
            }
        }

        // ---- trigger physics ----------------------------------------------------------------------
        static void Physics()
        {
            var live = objects.Where(o => !o.destroyed && o.activeInHierarchy)
                .SelectMany(o => o.components.OfType<Collider>()).Where(c => c.enabled && !c.destroyed).ToList();
            var bodies = live.Where(c => c.GetComponentInParent<Rigidbody>() != null).ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var a in bodies)
                foreach (var b in live)
                {
                    if (a == b || (bodies.Contains(b) && b.GetInstanceID() < a.GetInstanceID())) continue;
                    if (a.transform.root == b.transform.root && a.GetComponentInParent<Rigidbody>() == b.GetComponentInParent<Rigidbody>()) continue;
                    if (Overlap(a, b)) now.Add((a, b));
                }
            foreach (var p in now.Where(p => !contacts.Contains(p)).ToList()) Trigger(p, "OnTriggerEnter");
            foreach (var p in contacts.Where(p => !now.Contains(p)).ToList())
                if (!p.Item1.destroyed && !p.Item2.destroyed && p.Item1.gameObject.activeInHierarchy && p.Item2.gameObject.activeInHierarchy) Trigger(p, "OnTriggerExit");
            contacts.Clear();
            contacts.UnionWith(now);
        }

        static void Trigger((Collider a, Collider b) p, string message)
        {
            // In this stub, messages go only to the active and enabled behaviours on each
            // collider's own GameObject. In Unity, trigger events also reach disabled
            // MonoBehaviours and the scripts on the attached Rigidbody's GameObject.
            foreach (var mb in p.b.gameObject.components.OfType<MonoBehaviour>().ToList())
                if (!p.a.destroyed && mb.isActiveAndEnabled) Send(mb, message, p.a);
            foreach (var mb in p.a.gameObject.components.OfType<MonoBehaviour>().ToList())
                if (!p.b.destroyed && mb.isActiveAndEnabled) Send(mb, message, p.b);
        }

        static float MaxScale(Transform t) { var s = t.lossyScale; return Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }

        static bool Overlap(Collider a, Collider b)
        {
            if (a is SphereCollider sa && b is SphereCollider sb)
                return Vector3.Distance(a.transform.TransformPoint(sa.center), b.transform.TransformPoint(sb.center)) <= sa.radius * MaxScale(a.transform) + sb.radius * MaxScale(b.transform);
            if (a is SphereCollider s1) return SphereBox(s1, b);
            if (b is SphereCollider s2) return SphereBox(s2, a);
            // In this stub, box against box is tested with world-axis bounds around each
            // transformed box. A rotated box therefore reaches further than its real shape,
            // whereas Unity tests the oriented boxes.
            var (amin, amax) = Bounds(a); var (bmin, bmax) = Bounds(b);
            return amin.x <= bmax.x && amax.x >= bmin.x && amin.y <= bmax.y && amax.y >= bmin.y && amin.z <= bmax.z && amax.z >= bmin.z;
        }

        /// <summary>
        /// Any collider that is neither a box nor a sphere is treated here as a unit box around its
        /// center. Unity uses each collider's actual shape.
        /// </summary>
        static Vector3 LocalSize(Collider c) => c switch
        {
            BoxCollider bc => bc.size,
            SphereCollider sc => Vector3.one * sc.radius * 2,
            _ => Vector3.one,
        };

        static bool SphereBox(SphereCollider s, Collider box)
        {
            var centre = s.transform.TransformPoint(s.center);
            float r = s.radius * MaxScale(s.transform);
            var half = LocalSize(box) * 0.5f;
            var local = box.transform.InverseTransformPoint(centre) - box.center;
            var clamped = new Vector3(Mathf.Clamp(local.x, -half.x, half.x), Mathf.Clamp(local.y, -half.y, half.y), Mathf.Clamp(local.z, -half.z, half.z));
            return Vector3.Distance(box.transform.TransformPoint(clamped + box.center), centre) <= r;
        }

        static (Vector3, Vector3) Bounds(Collider c)
        {
            var half = LocalSize(c) * 0.5f;
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
            for (int i = 0; i < 8; i++)
            {
                var corner = c.center + new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
                var w = c.transform.TransformPoint(corner);
                min = Vector3.Min(min, w); max = Vector3.Max(max, w);
            }
            return (min, max);
        }

        // ---- Instantiate --------------------------------------------------------------------------
        internal static Transform TransformOf(Object o) => (o as GameObject)?.transform ?? (o as Component)?.transform;

        internal static T Clone<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcRoot = TransformOf(original);
            if (srcRoot == null) throw new ArgumentException("cannot instantiate " + original.GetType().Name);
            var map = new Dictionary<Object, Object>();
            bool wasLoading = loading;
            loading = true;
            var pending = new List<MonoBehaviour>();
            GameObject rootClone;
            try
            {
                rootClone = CopyTree(srcRoot.gameObject, map, pending);
                foreach (var kv in map.ToList())
                    if (kv.Key is Component sc) CopyFields(sc, (Component)kv.Value, map);
                rootClone.name = srcRoot.gameObject.name + "(Clone)";
                var t = rootClone.transform;
                if (parent != null)
                {
                    t.m_Parent = parent;
                    parent.children.Add(t);
                    if (worldPositionStays) { t.position = srcRoot.position; t.rotation = srcRoot.rotation; }
                }
                else if (srcRoot.parent != null) { t.position = srcRoot.position; t.rotation = srcRoot.rotation; t.localScale = srcRoot.lossyScale; }
            }
            finally { loading = wasLoading; }
            if (loading) awakeQueue.AddRange(pending);
            else if (rootClone.activeInHierarchy)
                foreach (var mb in pending)
                    if (!mb.destroyed && mb.gameObject.activeInHierarchy) Wake(mb);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, List<MonoBehaviour> pending)
        {
            var go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go.m_Active = src.m_Active; go.m_Tag = src.m_Tag; go.layer = src.layer;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
                if (copy is MonoBehaviour mb) { behaviours.Add(mb); pending.Add(mb); }
            }
            foreach (var child in src.transform.children)
            {
                var cc = CopyTree(child.gameObject, map, pending);
                cc.transform.m_Parent = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new();

        static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        list.Add(f);
            return fieldCache[type] = list.ToArray();
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(src.GetType()))
            {
                if (!Serializable(f.FieldType)) continue;
                f.SetValue(dst, CopyValue(f.GetValue(src), map));
            }
        }

        /// <summary>
        /// Unlike Unity, this accepts any struct, even one without the Serializable attribute. It
        /// also accepts nested containers such as arrays of arrays or lists of lists, which Unity
        /// does not serialize.
        /// </summary>
        static bool Serializable(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)
            || (t.IsArray && Serializable(t.GetElementType()))
            || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]))
            || (t.IsClass && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && t.Namespace != "System.Collections" && t.Namespace != "System.Collections.Generic");

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map), i);
                    return arr;
                case IList l when v.GetType().IsGenericType:
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l) list.Add(CopyValue(x, map));
                    return list;
            }
            var type = v.GetType();
            if (type.IsValueType) return v;
            var copy = Activator.CreateInstance(type, true);
            CopyFields(v, copy, map);
            return copy;
        }
    }
}
