// Stand-in for the KBEngine client plugin, written for this project from how the game's scripts call it:
// KBEMain, KBEngineApp, Entity and Event. The server behind it is the in-process stand-in in Server.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace KBEngine
{
    public class Entity
    {
        public int id;
        public string className;
        public bool inWorld;
        public UnityEngine.Object renderObj;
        internal readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public bool isPlayer() { return KBEngineApp.app != null && id == KBEngineApp.app.entity_id; }
        public object getDefinedProperty(string name)
        {
            return properties.TryGetValue(name, out object value) ? value : null;
        }
        /// <summary>
        /// Unlike the real plugin, which sends these calls to the server, baseCall and cellCall
        /// send nothing here: they only hand the call to Server.Record.
        /// </summary>
        public void baseCall(string methodname, params object[] arguments) { Server.Record(this, "baseCall", methodname, arguments); }
        public void cellCall(string methodname, params object[] arguments) { Server.Record(this, "cellCall", methodname, arguments); }

        public virtual void __init__() { }
        public virtual void onDestroy() { }
        public virtual void onEnterWorld() { inWorld = true; }
        public virtual void onLeaveWorld() { inWorld = false; }
    }

    public class KBEngineApp
    {
        public static KBEngineApp app;
        public UInt64 entity_uuid;
        public int entity_id;
        public string username = "";
        public Dictionary<int, Entity> entities = new Dictionary<int, Entity>();

        public Entity player() { return entities.TryGetValue(entity_id, out Entity e) ? e : null; }
    }

    // Events between the plugin (In) and the game's scripts (Out). An Out event is queued and delivered on the
    // main thread when KBEMain pumps the queue each frame; the listener's method is found by name.
    public static class Event
    {
        sealed class Pair { internal object obj; internal string method; }
        static readonly Dictionary<string, List<Pair>> outs = new Dictionary<string, List<Pair>>();
        static readonly Dictionary<string, List<Pair>> ins = new Dictionary<string, List<Pair>>();
        static readonly List<KeyValuePair<string, object[]>> fired = new List<KeyValuePair<string, object[]>>();

        static bool Register(Dictionary<string, List<Pair>> table, string eventname, object obj, string funcname)
        {
            if (!table.TryGetValue(eventname, out List<Pair> list)) table[eventname] = list = new List<Pair>();
            list.Add(new Pair { obj = obj, method = funcname });
            return true;
        }
        static void Deregister(Dictionary<string, List<Pair>> table, object obj)
        {
            foreach (List<Pair> list in table.Values) list.RemoveAll(p => p.obj == obj);
        }
        public static bool registerOut(string eventname, object obj, string funcname) { return Register(outs, eventname, obj, funcname); }
        public static bool registerIn(string eventname, object obj, string funcname) { return Register(ins, eventname, obj, funcname); }
        public static void deregisterOut(object obj) { Deregister(outs, obj); }
        public static void deregisterIn(object obj) { Deregister(ins, obj); }

        public static void fireOut(string eventname, params object[] args) { fired.Add(new KeyValuePair<string, object[]>(eventname, args)); }
        public static void fireIn(string eventname, params object[] args) { Deliver(ins, eventname, args); }

        public static void processOutEvents()
        {
            while (fired.Count > 0)
            {
                var e = fired[0];
                fired.RemoveAt(0);
                Deliver(outs, e.Key, e.Value);
            }
        }
        static void Deliver(Dictionary<string, List<Pair>> table, string eventname, object[] args)
        {
            if (!table.TryGetValue(eventname, out List<Pair> list)) return;
            foreach (Pair p in list.ToList())
            {
                MethodInfo m = p.obj.GetType().GetMethod(p.method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                try { m.Invoke(p.obj, args); }
                catch (TargetInvocationException e) { UnityEngine.EngineLoop.Report(e); }
            }
        }
        internal static void Clear() { outs.Clear(); ins.Clear(); fired.Clear(); }
    }

    // The plugin's MonoBehaviour: it keeps itself across scenes, sets up KBEngineApp.app and pumps the events.
    public class KBEMain : UnityEngine.MonoBehaviour
    {
        protected virtual void Awake() { DontDestroyOnLoad(transform.gameObject); }
        protected virtual void Start()
        {
            installEvents();
            initKBEngine();
        }
        public virtual void installEvents() { }
        /// <summary>
        /// Unlike the real plugin, which builds the app from its connection settings and starts
        /// connecting, this stub only creates a bare KBEngineApp when there is none.
        /// </summary>
        public virtual void initKBEngine()
        {
            if (KBEngineApp.app == null) KBEngineApp.app = new KBEngineApp();
        }
        protected virtual void Update() { Event.processOutEvents(); }
        protected virtual void OnDestroy() { KBEngineApp.app = null; }
    }
}
