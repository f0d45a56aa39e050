// Part of the UnityEngine stand-in (a plain headless stand-in for the engine, written from the game's callers): the player loop, messages, coroutines, time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done, endOfFrame;
        internal int frame;
        internal double resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }
    }

    /// <summary>Advances with the simulated frames only.</summary>
    public static class Time
    {
        internal static double now, realtime;
        private static float scale = 1;

        public static float deltaTime { get; internal set; }
        public static float smoothDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get { return (float)realtime; } }
        public static int frameCount { get; internal set; }
        public static float timeScale { get { return scale; } set { scale = Math.Max(0, value); } }
    }

    /// <summary>The message methods of a MonoBehaviour class, found once per class.</summary>
    internal sealed class Messages
    {
        private const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();

        /// <summary>
        /// Only these nine messages are ever looked up, so no behaviour here receives the others
        /// Unity sends, such as OnDestroy, OnTriggerExit or the collision messages.
        /// </summary>
        internal MethodInfo Awake, OnEnable, OnDisable, Start, Update, LateUpdate, FixedUpdate, OnTriggerEnter, OnApplicationPause;

        internal static Messages Of(Type type)
        {
            Messages m;
            if (cache.TryGetValue(type, out m)) return m;
            m = new Messages
            {
                Awake = Find(type, "Awake"),
                OnEnable = Find(type, "OnEnable"),
                OnDisable = Find(type, "OnDisable"),
                Start = Find(type, "Start"),
                Update = Find(type, "Update"),
                LateUpdate = Find(type, "LateUpdate"),
                FixedUpdate = Find(type, "FixedUpdate"),
                OnTriggerEnter = Find(type, "OnTriggerEnter", typeof(Collider)),
                OnApplicationPause = Find(type, "OnApplicationPause", typeof(bool)),
            };
            return cache[type] = m;
        }

        internal static MethodInfo Find(Type type, string name, params Type[] parameters)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethod(name, Declared, null, parameters, null);
                if (m != null && !m.IsAbstract && !m.ContainsGenericParameters) return m;
            }
            return null;
        }

        internal static T Bind<T>(MethodInfo m, object target) where T : Delegate
        {
            return m != null && m.ReturnType == typeof(void) ? (T)m.CreateDelegate(typeof(T), target) : null;
        }
    }

    /// <summary>The host's side of the engine: scene load, frames, pause.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        private static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        private static readonly List<MonoBehaviour> updaters = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        private static bool holding, inFrame, inEndOfFrame;

        /// <summary>
        /// Runs build with every message held back, then wakes the live components in creation
        /// order: Awake, then OnEnable if enabled.
        /// </summary>
        public static void LoadScene(Action build)
        {
            holding = true;
            try { build(); }
            finally { holding = false; }
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.awoken && mb.gameObject.activeInHierarchy) Wake(mb);
        }

        /// <summary>
        /// One frame: Start, FixedUpdate, triggers, Update, coroutines, LateUpdate, end-of-frame
        /// coroutines, then time advances by dt (scaled by Time.timeScale).
        /// </summary>
        public static void Frame(float dt = 1f / 60f)
        {
            inFrame = true;
            Time.deltaTime = Time.timeScale > 0 ? dt * Time.timeScale : 0;
            // Unity smooths smoothDeltaTime over recent frames, but here it always equals this
            // frame's deltaTime.
            Time.smoothDeltaTime = Time.deltaTime;
            Input.BeginFrame();

            foreach (var b in pendingStart.ToArray())
            {
                if (b.started || !b.awoken || !b.enabledField || !b.gameObject.activeInHierarchy) continue;
                b.started = true;
                if (Invoke(b, b.messages.Start) is IEnumerator routine) StartCoroutine(b, routine);
            }
            pendingStart.RemoveAll(b => b.started);

            // FixedUpdate runs exactly once per frame here, whatever dt is, while Unity runs it
            // zero or more times per frame to keep a fixed timestep.
            RunUpdates(b => b.fixedUpdate);
            CheckTriggers();
            RunUpdates(b => b.update);
            RunCoroutines(false);
            RunUpdates(b => b.lateUpdate);
            inEndOfFrame = true;
            RunCoroutines(true);
            inEndOfFrame = false;

            Input.EndFrame();
            coroutines.RemoveAll(c => c.done);
            Time.now += Time.deltaTime;
            Time.realtime += dt;
            Time.frameCount++;
            inFrame = false;
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++) Frame();
        }

        /// <summary>OnApplicationPause(paused) to every live MonoBehaviour that has it.</summary>
        public static void Pause(bool paused)
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && mb.messages.OnApplicationPause != null && mb.gameObject.activeInHierarchy)
                    Invoke(mb, mb.messages.OnApplicationPause, paused);
        }

        internal static void Register(Component c, bool wake)
        {
            components.Add(c);
            if (c is Collider col) colliders.Add(col);
            if (c is Rigidbody body) bodies.Add(body);
            if (!(c is MonoBehaviour mb)) return;
            var m = mb.messages = Messages.Of(mb.GetType());
            mb.update = Messages.Bind<Action>(m.Update, mb);
            mb.lateUpdate = Messages.Bind<Action>(m.LateUpdate, mb);
            mb.fixedUpdate = Messages.Bind<Action>(m.FixedUpdate, mb);
            mb.onTriggerEnter = Messages.Bind<Action<Collider>>(m.OnTriggerEnter, mb);
            if (mb.update != null || mb.lateUpdate != null || mb.fixedUpdate != null) updaters.Add(mb);
            pendingStart.Add(mb);
            if (wake && !holding && mb.gameObject.activeInHierarchy) Wake(mb);
        }

        private static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Invoke(mb, mb.messages.Awake);
            }
            if (mb.enabledField && mb.gameObject.activeInHierarchy) Invoke(mb, mb.messages.OnEnable);
        }

        /// <summary>Sends Awake/OnEnable or OnDisable when the object went live or stopped being live.</summary>
        internal static void LivenessChanged(GameObject g, bool wasLive)
        {
            if (holding || wasLive == g.activeInHierarchy) return;
            if (wasLive) Sleep(g);
            else WakeTree(g);
        }

        private static void WakeTree(GameObject g)
        {
            foreach (var c in g.components.ToArray())
            {
                if (!g.activeInHierarchy) return;
                if (c is MonoBehaviour mb) Wake(mb);
            }
            foreach (var child in g.transform.children.ToArray())
                if (child.gameObject.activeInHierarchy) WakeTree(child.gameObject);
        }

        // Deactivation also stops the coroutines on the object and below it.
        private static void Sleep(GameObject g)
        {
            foreach (var c in g.components.ToArray())
            {
                if (!(c is MonoBehaviour mb)) continue;
                if (mb.awoken && mb.enabledField) Invoke(mb, mb.messages.OnDisable);
                StopCoroutines(mb);
            }
            foreach (var child in g.transform.children.ToArray())
                if (child.gameObject.active) Sleep(child.gameObject);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (holding || !mb.awoken || !mb.gameObject.activeInHierarchy) return;
            Invoke(mb, mb.enabledField ? mb.messages.OnEnable : mb.messages.OnDisable);
        }

        private static void RunUpdates(Func<MonoBehaviour, Action> message)
        {
            foreach (var b in updaters.ToArray())
            {
                var action = message(b);
                if (action == null || !b.started || !b.enabledField || !b.gameObject.activeInHierarchy) continue;
                try { action(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        private static object Invoke(MonoBehaviour target, MethodInfo method, params object[] args)
        {
            if (method == null) return null;
            try { return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args.Length == 0 ? null : args, null); }
            catch (Exception e) { Debug.LogException(e); return null; }
        }

        /// <summary>Calls the method (any access) on every MonoBehaviour of a live object.</summary>
        internal static void SendMessage(GameObject g, string methodName, object value, bool hasValue)
        {
            if (!g.activeInHierarchy) return;
            bool received = false;
            foreach (var c in g.components.ToArray())
            {
                if (!(c is MonoBehaviour mb)) continue;
                for (var t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    MethodInfo method = null;
                    foreach (var m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        if (m.Name != methodName || m.ContainsGenericParameters) continue;
                        var ps = m.GetParameters();
                        if (ps.Length == 0 && method == null) method = m;
                        else if (ps.Length == 1 && hasValue && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) method = m;
                    }
                    if (method == null) continue;
                    received = true;
                    if (method.GetParameters().Length == 1) Invoke(mb, method, value);
                    else Invoke(mb, method);
                    break;
                }
            }
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new ArgumentNullException("routine");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine);
            owner.coroutines.Add(c);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in owner.coroutines) c.done = true;
            owner.coroutines.Clear();
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || c.endOfFrame != endOfFrame || Time.frameCount < c.frame) continue;
                // A small tolerance, so 3 frames of 1/60 s count as 0.05 s.
                if (Time.now + 1e-6 < c.resumeTime) continue;
                Step(c);
            }
        }

        // Runs the coroutine to its next yield and decides when it resumes.
        private static void Step(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (c.done) return;
            if (!more)
            {
                c.done = true;
                c.owner.coroutines.Remove(c);
                return;
            }
            object current = c.routine.Current;
            c.endOfFrame = current is WaitForEndOfFrame;
            if (c.endOfFrame) c.frame = inEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
            else c.frame = inFrame ? Time.frameCount + 1 : Time.frameCount;
            var wait = current as WaitForSeconds;
            // Any yielded value other than WaitForSeconds or WaitForEndOfFrame, a yielded
            // Coroutine included, resumes on the next frame run. Unity instead waits for a yielded
            // Coroutine to finish.
            c.resumeTime = wait == null ? double.NegativeInfinity : Time.now + wait.seconds;
        }

        /// <summary>
        /// OnTriggerEnter(trigger) to the behaviours of a live rigidbody's object when one of its
        /// solid colliders, on it or on its children as in Unity's compound bodies, starts to
        /// overlap an enabled trigger collider (world bounds) on a layer that its layer meets.
        /// </summary>
        private static void CheckTriggers()
        {
            var solids = new List<(Collider, GameObject)>();
            foreach (var body in bodies)
            {
                if (!body.gameObject.activeInHierarchy) continue;
                foreach (var col in body.gameObject.GetComponentsInChildren<Collider>())
                    if (col.enabled && !col.isTrigger) solids.Add((col, body.gameObject));
            }
            var next = new HashSet<(Collider, Collider)>();
            var entered = new List<(GameObject, Collider)>();
            if (solids.Count > 0)
            {
                var triggers = new List<(Collider, Bounds)>();
                foreach (var col in colliders)
                    if (col.enabled && col.isTrigger && col.gameObject.activeInHierarchy) triggers.Add((col, col.bounds));
                foreach (var (solid, owner) in solids)
                {
                    Bounds b = solid.bounds;
                    foreach (var (trigger, tb) in triggers)
                    {
                        // Overlap is tested on axis-aligned world bounds, not on the collider
                        // shapes Unity uses, so a sphere or a rotated box can count as touching
                        // before its shape does.
                        if (trigger.gameObject == owner || Physics.Ignores(solid.gameObject.layer, trigger.gameObject.layer) || !b.Intersects(tb)) continue;
                        next.Add((solid, trigger));
                        if (!touching.Contains((solid, trigger))) entered.Add((owner, trigger));
                    }
                }
            }
            touching = next;
            foreach (var (owner, trigger) in entered)
            {
                if (!trigger.enabled || !trigger.gameObject.activeInHierarchy) continue;
                // Only the rigidbody's side gets OnTriggerEnter here. Unity also sends it to the
                // trigger collider's object, and it sends OnTriggerStay and OnTriggerExit, which
                // this stub never does.
                foreach (var c in owner.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb.onTriggerEnter == null || !mb.enabledField || !mb.gameObject.activeInHierarchy) continue;
                    try { mb.onTriggerEnter(trigger); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }
}
