// Stand-in for the Unity player loop, written for this project: the host runs frames here; each frame advances
// Time, finishes scene loads, then calls Start, Update, invokes and coroutines, LateUpdate, end-of-frame
// coroutines and pending destroys, as Unity orders them. An exception thrown by a script is logged and the
// frame goes on, as in Unity; EngineLoop.exceptions keeps them for the host and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public const string DontDestroyScene = "DontDestroyOnLoad";
        /// <summary>
        /// Each frame advances the clock by this fixed step, unlike Unity, where the step is the
        /// real time the frame took.
        /// </summary>
        public static float frameTime = 1f / 30f;
        public static readonly List<Exception> exceptions = new List<Exception>();
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<KeyValuePair<float, Action>> timed = new List<KeyValuePair<float, Action>>();
        internal static readonly List<Action> nextFrame = new List<Action>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly List<string> loadedScenes = new List<string>();
        internal static string activeScene = "";
        static string building;
        internal static bool deferring;

        internal static string SceneForNewObjects { get { return building ?? activeScene; } }

        static readonly Dictionary<string, string[]> sceneRoots = new Dictionary<string, string[]>();
        // roots: the scene's roots that the code finds by name, which GameObject.Find doesn't make while the scene isn't loaded.
        public static void RegisterScene(string name, Action builder, params string[] roots) { builders[name] = builder; sceneRoots[name] = roots; }
        internal static bool RootOfUnloadedScene(string root) { return sceneRoots.Any(s => !loadedScenes.Contains(s.Key) && s.Value.Contains(root)); }

        public static IEnumerable<GameObject> AllRoots() { return roots.Where(g => !g.destroyed).ToList(); }
        public static IEnumerable<GameObject> AllObjects()
        {
            var all = new List<GameObject>();
            foreach (GameObject r in AllRoots()) Collect(r.transform, all);
            return all;
        }
        static void Collect(Transform t, List<GameObject> all)
        {
            all.Add(t.gameObject);
            foreach (Transform c in t.children) Collect(c, all);
        }

        // Builds a scene at once: single mode first destroys every object not marked DontDestroyOnLoad.
        public static void LoadSceneNow(string name, LoadSceneMode mode)
        {
            if (!builders.TryGetValue(name, out Action build))
                throw new ArgumentException("Scene '" + name + "' couldn't be loaded: no builder is registered for it");
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject r in AllRoots().Where(r => r.scene != DontDestroyScene)) r.DestroyNow();
                loadedScenes.Clear();
                activeScene = name;
            }
            loadedScenes.Add(name);
            building = name;
            deferring = true;
            try
            {
                build();
                deferring = false;
                Lifecycle.WakeBuilt();
            }
            finally { building = null; deferring = false; Lifecycle.built.Clear(); }
            Debug.Log("[scene] " + name + " loaded" + (mode == LoadSceneMode.Additive ? " (additive)" : ""));
        }
        internal static void UnloadSceneNow(string name)
        {
            foreach (GameObject r in AllRoots().Where(r => r.scene == name)) r.DestroyNow();
            loadedScenes.Remove(name);
            if (activeScene == name) activeScene = loadedScenes.FirstOrDefault() ?? "";
        }

        internal static void After(float seconds, Action action) { timed.Add(new KeyValuePair<float, Action>(Time.time + seconds, action)); }

        public static void Frames(int count) { for (int i = 0; i < count; i++) Frame(); }
        /// <summary>
        /// No FixedUpdate, physics, rendering or OnGUI step runs here, whereas Unity's player loop
        /// also runs those.
        /// </summary>
        public static void Frame()
        {
            Time.Advance(frameTime);
            foreach (Action a in nextFrame.ToList()) { nextFrame.Remove(a); Guard(a); }
            foreach (MonoBehaviour mb in Live())
                if (!mb.started && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    object r = Lifecycle.Call(mb, "Start");
                    if (r is IEnumerator e) Scheduler.Start(mb, e, "Start");
                }
            foreach (MonoBehaviour mb in Live()) if (mb.started && mb.isActiveAndEnabled) Lifecycle.Call(mb, "Update");
            foreach (var t in timed.Where(t => t.Key <= Time.time).ToList()) { timed.Remove(t); Guard(t.Value); }
            Scheduler.RunInvokes();
            Scheduler.Resume(false);
            foreach (MonoBehaviour mb in Live()) if (mb.started && mb.isActiveAndEnabled) Lifecycle.Call(mb, "LateUpdate");
            Scheduler.Resume(true);
            foreach (Object o in pendingDestroy.ToList()) Object.DestroyImmediate(o);
            pendingDestroy.Clear();
            behaviours.RemoveAll(b => b.destroyed);
            Input.EndFrame();
        }
        static List<MonoBehaviour> Live() { return behaviours.Where(b => !b.destroyed).ToList(); }

        internal static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Report(e); }
        }
        public static void Report(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            exceptions.Add(e);
            Debug.LogException(e);
        }

        // Clears every object, scene, timer and the clock, for a fresh start in the same process.
        public static void Reset()
        {
            foreach (GameObject r in AllRoots()) r.DestroyNow();
            roots.Clear(); behaviours.Clear(); pendingDestroy.Clear(); timed.Clear(); nextFrame.Clear();
            loadedScenes.Clear(); activeScene = ""; exceptions.Clear();
            Scheduler.Clear();
            Time.Reset();
        }
    }

    internal static class Lifecycle
    {
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int args)
        {
            string key = type.FullName + "." + name + "/" + args;
            if (methods.TryGetValue(key, out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
            return methods[key] = m;
        }
        internal static object Call(MonoBehaviour mb, string name)
        {
            MethodInfo m = Find(mb.GetType(), name, 0);
            if (m == null) return null;
            try { return m.Invoke(mb, null); }
            catch (Exception e) { EngineLoop.Report(e); return null; }
        }
        internal static object CallByName(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = Find(mb.GetType(), name, 1);
            if (m == null) return Call(mb, name);
            try { return m.Invoke(mb, new[] { arg }); }
            catch (Exception e) { EngineLoop.Report(e); return null; }
        }

        // A scene's scripts are linked and woken once all its objects are there, as Unity loads a scene.
        internal static readonly List<MonoBehaviour> built = new List<MonoBehaviour>();
        internal static void Added(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            EngineLoop.behaviours.Add(mb);
            if (EngineLoop.deferring) built.Add(mb);
            else if (c.gameObject.activeInHierarchy) Wake(mb);
        }
        internal static void WakeBuilt()
        {
            foreach (MonoBehaviour mb in built.ToList())
            {
                Placeholders.FillLinks(mb);
                if (!mb.destroyed && mb.gameObject.activeInHierarchy) Wake(mb);
            }
        }
        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.enabled && !mb.enabledCalled && !mb.destroyed) { mb.enabledCalled = true; Call(mb, "OnEnable"); }
        }
        static void Sleep(MonoBehaviour mb)
        {
            Scheduler.Stop(mb, (Scheduler.Routine r) => true);
            if (mb.enabledCalled) { mb.enabledCalled = false; Call(mb, "OnDisable"); }
        }
        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true).ToList())
            {
                if (mb.destroyed) continue;
                bool active = mb.gameObject.activeInHierarchy;
                if (nowActive && active) Wake(mb);
                else if (!nowActive && !active) Sleep(mb);
            }
        }
        internal static void EnabledChanged(MonoBehaviour mb, bool value)
        {
            if (value) Wake(mb);
            else if (mb.enabledCalled) { mb.enabledCalled = false; Call(mb, "OnDisable"); }
        }
        internal static void Destroying(Component c, bool wasActive)
        {
            if (!(c is MonoBehaviour mb)) return;
            Sleep(mb);
            Scheduler.CancelInvoke(mb, null);
            if (mb.awoken) Call(mb, "OnDestroy");
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal bool done;
    }

    internal static class Scheduler
    {
        internal sealed class Routine
        {
            internal MonoBehaviour owner;
            internal string methodName;
            internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            internal IEnumerator first;
            internal Coroutine handle = new Coroutine();
            internal object waitFor;
            internal int yieldFrame;
            internal float resumeAt;
            internal bool Matches(IEnumerator e) { return ReferenceEquals(first, e) || stack.Contains(e); }
        }
        sealed class Invoked
        {
            internal MonoBehaviour owner; internal string method; internal float due; internal float repeat;
        }
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<Invoked> invokes = new List<Invoked>();

        internal static void Clear() { routines.Clear(); invokes.Clear(); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var r = new Routine { owner = owner, methodName = methodName, first = routine };
            r.stack.Push(routine);
            routines.Add(r);
            Step(r);
            return r.handle;
        }
        static void Step(Routine r)
        {
            while (r.stack.Count > 0)
            {
                IEnumerator top = r.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { EngineLoop.Report(e); more = false; r.stack.Clear(); break; }
                if (!more) { r.stack.Pop(); continue; }
                object current = top.Current;
                if (current is IEnumerator nested) { r.stack.Push(nested); continue; }
                if (current is Coroutine c && c.done) continue;
                r.waitFor = current;
                r.yieldFrame = Time.frameCount;
                if (current is WaitForSeconds w) r.resumeAt = Time.time + w.seconds;
                return;
            }
            Finish(r);
            // Unity goes on with a coroutine waiting on this one as soon as it ends, in the same frame.
            foreach (Routine waiting in routines.Where(x => x.waitFor == r.handle).ToList())
                if (routines.Contains(waiting) && !waiting.owner.destroyed) Step(waiting);
        }
        static void Finish(Routine r)
        {
            r.handle.done = true;
            routines.Remove(r);
        }
        static bool Ready(Routine r, bool endOfFrame)
        {
            object w = r.waitFor;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is WaitForSeconds) return Time.time >= r.resumeAt;
            if (w is Coroutine c) return c.done;
            if (w is AsyncOperation op) return op.isDone;
            if (w is CustomYieldInstruction y) return !y.keepWaiting;
            return Time.frameCount > r.yieldFrame;
        }
        internal static void Resume(bool endOfFrame)
        {
            foreach (Routine r in routines.ToList())
                if (routines.Contains(r) && !r.owner.destroyed && Ready(r, endOfFrame)) Step(r);
        }
        internal static void Stop(MonoBehaviour owner, Func<Routine, bool> which)
        {
            foreach (Routine r in routines.Where(r => r.owner == (object)owner && which(r)).ToList()) Finish(r);
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add(new Invoked { owner = owner, method = method, due = Time.time + time, repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
        }
        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return invokes.Any(i => i.owner == (object)owner && (method == null || i.method == method));
        }
        internal static void RunInvokes()
        {
            foreach (Invoked i in invokes.Where(i => i.due <= Time.time).ToList())
            {
                if (i.owner.destroyed) { invokes.Remove(i); continue; }
                if (i.repeat > 0) i.due += i.repeat; else invokes.Remove(i);
                // When the named method doesn't exist, Call returns without any message, whereas
                // Unity's Invoke logs an error that the method couldn't be called.
                Lifecycle.Call(i.owner, i.method);
            }
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// Ready has no case for this type, so a coroutine yielding it waits one frame, as for null,
    /// because Frame runs no fixed steps; in Unity it resumes after the next FixedUpdate.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Progress is only ever 0 or 1 in this stub, whereas Unity reports values in between while
        /// an operation runs.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public bool allowSceneActivation = true;
        public int priority;
    }
}
