// Stand-in for Unity's player loop: Engine (host control), MonoBehaviour messages, coroutines, Invoke, Time, Instantiate/Destroy.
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
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, double>> doomed = new List<KeyValuePair<Object, double>>();
        static readonly List<MonoBehaviour> waking = new List<MonoBehaviour>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly object Unserializable = new object();
        static int frameCount, deferring;
        static bool endPass;
        static double fixedTime;

        public static void Reset()
        {
            foreach (var g in objects.Where(o => o.transform.parent == null).ToList()) DestroyNow(g);
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); doomed.Clear(); waking.Clear();
            deferring = 0; frameCount = 0; fixedTime = 0;
            Time.Reset(); Input.Reset(); Physics2D.Reset(); SceneManager.Reset();
        }

        public static void Run(float seconds) { for (int i = 0, n = (int)Math.Round(seconds * 30); i < n; i++) Step(); }

        public static void Step()
        {
            frameCount++;
            // Each frame here is a fixed 1/30 second, while Unity's frame time varies with the
            // real frame rate.
            Time.Advance(1f / 30);
            SceneManager.LoadPending();
            foreach (var mb in behaviours.ToArray()) if (mb.enabledState && !mb.started && !mb.destroyed) { mb.started = true; Send(mb, "Start"); }
            for (fixedTime += Time.deltaTime; fixedTime >= Time.fixedDeltaTime - 1e-6; fixedTime -= Time.fixedDeltaTime)
            {
                Time.inFixedStep = true;
                Broadcast("FixedUpdate");
                Physics2D.Simulate(Time.fixedDeltaTime);
                Time.inFixedStep = false;
            }
            Broadcast("Update");
            RunCoroutines();
            foreach (var inv in invokes.ToArray())
            {
                if (inv.frame >= frameCount || Time.time + 1e-4 < inv.at || !invokes.Contains(inv)) continue;
                invokes.Remove(inv);
                Send(inv.owner, inv.method);
            }
            Broadcast("LateUpdate");
            Camera.CheckVisibility();
            endPass = true;
            RunCoroutines();
            endPass = false;
            for (KeyValuePair<Object, double> d; !ReferenceEquals((d = doomed.FirstOrDefault(x => x.Value <= Time.time + 1e-4)).Key, null);)
            {
                doomed.Remove(d);
                DestroyNow(d.Key);
            }
            Input.EndFrame();
        }

        static void Broadcast(string message)
        {
            foreach (var mb in behaviours.ToArray()) if (mb.enabledState && mb.started && !mb.destroyed) Send(mb, message);
        }

        static MethodInfo Method(Type type, string name, int args)
        {
            var key = (type, name, args);
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && !x.IsGenericMethodDefinition && x.GetParameters().Length <= args).OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
            return methods[key] = m;
        }

        internal static void Send(MonoBehaviour mb, string message, params object[] args)
        {
            if (Call(mb, message, args) is IEnumerator e) mb.StartCoroutine(e);
        }

        internal static object Call(MonoBehaviour mb, string message, params object[] args)
        {
            var m = Method(mb.GetType(), message, args.Length);
            if (m == null) return null;
            try { return m.Invoke(mb, args.Take(m.GetParameters().Length).ToArray()); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        internal static void SendToObject(GameObject go, string message, object arg)
        {
            foreach (var mb in go.GetComponents<MonoBehaviour>()) if (!mb.destroyed && go.activeInHierarchy) Send(mb, message, arg);
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.gameObject = go;
            go.components.Add(c);
            if (c is MonoBehaviour mb) behaviours.Add(mb);
        }

        internal static void Refresh(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null || mb.destroyed) return;
            bool active = mb.gameObject.activeInHierarchy;
            if (!mb.awoken)
            {
                if (!active) return;
                if (deferring > 0) { if (!waking.Contains(mb)) waking.Add(mb); return; }
                mb.awoken = true;
                Send(mb, "Awake");
                active = mb.gameObject.activeInHierarchy;
            }
            if (!active) StopCoroutines(mb, co => true);
            bool want = mb.enabled && active && !mb.destroyed;
            if (want == mb.enabledState) return;
            mb.enabledState = want;
            Send(mb, want ? "OnEnable" : "OnDisable");
        }

        internal static void ActiveChanged(GameObject go)
        {
            foreach (var g in Walk(go, true).ToList()) foreach (var c in g.components.ToArray()) Refresh(c);
        }

        internal static IEnumerable<GameObject> Walk(GameObject go, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) yield break;
            yield return go;
            foreach (var t in go.transform.children.ToArray())
                foreach (var g in Walk(t.gameObject, includeInactive)) yield return g;
        }

        internal static IEnumerable<Component> Components(bool activeOnly)
        {
            return objects.Where(g => !activeOnly || g.activeInHierarchy).SelectMany(g => g.components).Where(c => !c.destroyed).ToList();
        }

        internal static bool Matches(Transform t, string[] path)
        {
            for (int i = path.Length - 1; i >= 0; i--, t = t.parent)
            {
                if (path[i] == "" && i == 0) return t == null;
                if (t == null || t.name != path[i]) return false;
            }
            return true;
        }

        internal static void Build(Action build)
        {
            deferring++;
            try { build(); }
            finally
            {
                if (--deferring == 0) { var list = waking.ToList(); waking.Clear(); foreach (var mb in list) Refresh(mb); }
            }
        }

        internal static void Destroy(Object o, float t)
        {
            if (o) doomed.Add(new KeyValuePair<Object, double>(o, Time.time + t));
        }

        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            var go = o as GameObject;
            if (go == null && o is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
            var gos = go != null ? Walk(go, true).ToList() : new List<GameObject>();
            var comps = go != null ? gos.SelectMany(g => g.components).ToList() : new List<Component> { (Component)o };
            foreach (var mb in comps.OfType<MonoBehaviour>().Where(m => m.enabledState)) { mb.enabledState = false; Send(mb, "OnDisable"); }
            foreach (var c in comps)
            {
                var mb = c as MonoBehaviour;
                if (mb != null)
                {
                    if (mb.awoken) Send(mb, "OnDestroy");
                    StopCoroutines(mb, co => true);
                    invokes.RemoveAll(i => i.owner == mb);
                    behaviours.Remove(mb);
                    waking.Remove(mb);
                }
                c.destroyed = true;
            }
            if (go == null) { ((Component)o).gameObject.components.Remove((Component)o); return; }
            foreach (var g in gos) { g.destroyed = true; objects.Remove(g); }
            go.transform.parent?.children.Remove(go.transform);
        }

        internal static void UnloadScene()
        {
            foreach (var g in objects.Where(o => o.transform.parent == null && !o.persistent).ToList()) DestroyNow(g);
        }

        // Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator e, string name)
        {
            if (e == null) return null;
            if (!mb.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb, name = name };
            co.stack.Push(e);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour mb, Func<Coroutine, bool> which)
        {
            foreach (var co in coroutines.Where(c => c.owner == mb && which(c)).ToList()) { co.done = true; coroutines.Remove(co); }
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; co.stack.Clear(); }
                if (co.done) break;
                if (!more)
                {
                    if (co.stack.Count > 0) co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.wait = y; co.frame = frameCount; co.waitedAtEnd = endPass;
                if (y is WaitForSeconds w) co.until = Time.time + w.seconds;
                return;
            }
            coroutines.Remove(co);
        }

        static bool Ready(Coroutine co)
        {
            if (co.wait is WaitForEndOfFrame) return endPass && (co.frame < frameCount || !co.waitedAtEnd);
            if (endPass) return false;
            if (co.wait is Coroutine c) return c.done;
            if (co.wait is AsyncOperation op) return op.isDone;
            if (co.frame >= frameCount) return false;
            if (co.wait is WaitForSeconds) return Time.time + 1e-4 >= co.until;
            return true;
        }

        static void RunCoroutines()
        {
            foreach (var co in coroutines.ToArray()) if (!co.done && Ready(co)) Advance(co);
        }

        // Invoke
        class Invocation { public MonoBehaviour owner; public string method; public double at; public int frame; }
        internal static void Invoke(MonoBehaviour mb, string method, float time) { invokes.Add(new Invocation { owner = mb, method = method, at = Time.time + time, frame = frameCount }); }
        internal static void CancelInvoke(MonoBehaviour mb, string method) { invokes.RemoveAll(i => i.owner == mb && i.method == method); }

        // Instantiate
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null) return null;
            GameObject root = null;
            Build(() =>
            {
                root = CloneTree(srcGo, map);
                root.name = srcGo.name + "(Clone)";
                foreach (var pair in map.ToList())
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
                root.transform.SetParent(parent, worldPositionStays);
                if (position.HasValue) root.transform.position = position.Value;
                if (rotation.HasValue) root.transform.rotation = rotation.Value;
                ActiveChanged(root);
            });
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer, active = src.active };
            map[src] = go;
            var t = src.transform is RectTransform ? go.transform.Become(new RectTransform()) : go.transform;
            t.CopyFrom(src.transform);
            map[src.transform] = t;
            foreach (var c in src.components.Skip(1).Where(x => !x.destroyed))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                Attach(go, n);
                map[c] = n;
            }
            foreach (var child in src.transform.children) CloneTree(child.gameObject, map).transform.SetParent(t, false);
            return go;
        }

        static bool Serialized(FieldInfo f, bool all)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (all || f.IsPublic || f.IsDefined(typeof(SerializeField), false)) return true;
            // Auto-property backing fields of types in this stub's assembly are copied as well,
            // which Unity does not do unless SerializeField is put on the backing field itself.
            return f.DeclaringType.Assembly == typeof(Engine).Assembly && f.Name.EndsWith(">k__BackingField");
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, bool all = false)
        {
            if (src is Behaviour b) ((Behaviour)dst).enabled = b.enabled;
            for (var t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Serialized(f, all)) continue;
                    var v = CopyValue(f.GetValue(src), map);
                    if (v != Unserializable) f.SetValue(dst, v);
                }
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            object r;
            // Delegates are copied here, and those whose targets are among the cloned objects are
            // rebound to the clones; Unity does not serialize delegate fields, so they are not
            // carried to its clones.
            if (v is Delegate d) return d.Target != null && map.TryGetValue(d.Target, out r) ? Delegate.CreateDelegate(d.GetType(), r, d.Method) : v;
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            // The map keeps shared references and cycles among plain serializable objects, whereas
            // Unity copies each such field by value on its own, so two fields pointing at one
            // object get two separate copies.
            if (map.TryGetValue(v, out r)) return r;
            if (v is Object) return v;
            var type = v.GetType();
            if (v is Array a)
            {
                var arr = Array.CreateInstance(type.GetElementType(), a.Length);
                map[v] = arr;
                for (int i = 0; i < a.Length; i++) { var c = CopyValue(a.GetValue(i), map); if (c != Unserializable) arr.SetValue(c, i); }
                return arr;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                map[v] = list;
                foreach (var x in (IList)v) { var c = CopyValue(x, map); if (c != Unserializable) list.Add(c); }
                return list;
            }
            // Structs without the Serializable attribute are still copied here, though Unity skips
            // fields of such custom types.
            if (type.Assembly == typeof(object).Assembly || !type.IsDefined(typeof(SerializableAttribute), false) && !type.IsValueType) return Unserializable;
            var copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            map[v] = copy;
            CopyFields(v, copy, map, true);
            return copy;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, enabledState, started;
        public static void print(object message) { Debug.Log(message); }
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var e = (value == null ? Engine.Call(this, methodName) : Engine.Call(this, methodName, value)) as IEnumerator;
            return Engine.StartCoroutine(this, e, methodName);
        }
        public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c.name == methodName); }
        public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }
        public void Invoke(string methodName, float time) { Engine.Invoke(this, methodName, time); }
        public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string name;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int frame;
        internal double until;
        internal bool done, waitedAtEnd;
    }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public static class Time
    {
        static double now, unscaledNow, sinceLoad;
        static float delta, unscaledDelta;
        internal static bool inFixedStep;
        public static float timeScale = 1f;
        /// <summary>
        /// This is a constant here, while Unity's Time.fixedDeltaTime is a public property that
        /// scripts can set.
        /// </summary>
        internal const float fixedDeltaTime = 0.02f;
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : delta; } }
        public static float unscaledDeltaTime { get { return unscaledDelta; } }
        public static float time { get { return (float)now; } }
        public static float unscaledTime { get { return (float)unscaledNow; } }
        public static float timeSinceLevelLoad { get { return (float)sinceLoad; } }
        internal static void Advance(float dt)
        {
            unscaledDelta = dt; delta = dt * timeScale;
            unscaledNow += dt; now += delta; sinceLoad += delta;
        }
        internal static void LevelLoaded() { sinceLoad = 0; }
        internal static void Reset() { now = unscaledNow = sinceLoad = 0; delta = unscaledDelta = 0; timeScale = 1f; inFixedStep = false; }
    }
}
