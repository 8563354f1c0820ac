// Stand-in for the game's KBEngine server, written for this project. The server is not rebuilt: it computes none
// of the game's rules and answers nothing by itself. Logging in an account creates its Avatar with the defined
// properties the scripts read (first values from Avatar.def.json beside this file), runs __init__ and enters it
// into the world. Every baseCall and cellCall is recorded and printed. What the server would send (a method call,
// a property change through set_<name>(old), a space, another entity entering or leaving, a relogin after the
// connection dropped) is delivered when the host or a test says; a method's FIXED_DICT/ARRAY arguments take the
// field types "<class>.methods" gives there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace KBEngine
{
    public static class Server
    {
        public sealed class Request
        {
            public Entity entity;
            public string kind;
            public string method;
            public object[] args;
            public override string ToString()
            {
                return kind + " " + entity.className + "(" + entity.id + ")." + method + "(" + string.Join(", ", args.Select(Show)) + ")";
            }
        }

        public static readonly List<Request> requests = new List<Request>();
        static Dictionary<string, Dictionary<string, JsonElement[]>> definitions;
        static readonly Dictionary<string, ulong> accounts = new Dictionary<string, ulong>();
        static int nextEntityId = 1000;
        static ulong nextUuid = 1;

        internal static void Record(Entity entity, string kind, string method, object[] args)
        {
            var r = new Request { entity = entity, kind = kind, method = method, args = args ?? new object[0] };
            requests.Add(r);
            UnityEngine.Debug.Log("[server] <- " + r);
        }

        static Dictionary<string, JsonElement[]> Definition(string className)
        {
            if (definitions == null)
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Avatar.def.json");
                definitions = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, JsonElement[]>>>(File.ReadAllText(file));
            }
            return definitions.TryGetValue(className, out var d) ? d : new Dictionary<string, JsonElement[]>();
        }
        static object Typed(string type, JsonElement v)
        {
            switch (type)
            {
                case "INT32": return v.GetInt32();
                case "UINT32": return v.GetUInt32();
                case "UINT64": return v.GetUInt64();
                case "UINT8": return v.GetByte();
                case "UNICODE": return v.GetString();
                case "ARRAY": return v.EnumerateArray().Select(Plain).ToList();
                case "VECTOR2": return new UnityEngine.Vector2(v[0].GetSingle(), v[1].GetSingle());
                default: throw new InvalidDataException("unknown property type " + type);
            }
        }
        // An argument typed as the definition's "<class>.methods" says, as the plugin decodes it: FIXED_DICT fields, ARRAY items.
        static object Typed(JsonElement spec, object v)
        {
            if (spec.ValueKind == JsonValueKind.Object && v is Dictionary<string, object> d)
                return d.ToDictionary(p => p.Key, p => spec.TryGetProperty(p.Key, out JsonElement s) ? Typed(s, p.Value) : p.Value);
            if (spec.ValueKind == JsonValueKind.Array && v is List<object> l)
                return l.Select(x => Typed(spec[0], x)).ToList();
            return spec.ValueKind == JsonValueKind.String && v != null ? Typed(spec.GetString(), JsonSerializer.SerializeToElement(v)) : v;
        }
        // A JSON value as the plugin hands it on: FIXED_DICT as Dictionary<string,object>, ARRAY as List<object>.
        public static object Plain(JsonElement v)
        {
            switch (v.ValueKind)
            {
                case JsonValueKind.Object: return v.EnumerateObject().ToDictionary(p => p.Name, p => Plain(p.Value));
                case JsonValueKind.Array: return v.EnumerateArray().Select(Plain).ToList();
                case JsonValueKind.String: return v.GetString();
                case JsonValueKind.Number: return v.TryGetInt32(out int i) ? i : v.TryGetInt64(out long l) ? l : (object)v.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        static Entity Create(string className, string entityName)
        {
            Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType("KBEngine." + className)).FirstOrDefault(t => t != null);
            if (type == null) throw new InvalidOperationException("no entity class KBEngine." + className);
            var e = (Entity)Activator.CreateInstance(type);
            e.id = nextEntityId++;
            e.className = className;
            foreach (var p in Definition(className)) e.properties[p.Key] = Typed(p.Value[0].GetString(), p.Value[1]);
            if (entityName != null) e.properties["name"] = e.properties["nameB"] = entityName;
            return e;
        }
        // As the plugin does on creation: __init__, then every set_<name>(old) with the property's default as old.
        static void EnterWorld(Entity e)
        {
            KBEngineApp.app.entities[e.id] = e;
            Guard(e.__init__);
            foreach (var p in e.properties.ToList())
                CallSetter(e, p.Key, p.Value == null || p.Value is string ? (object)"" : p.Value is List<object> ? new List<object>() : Activator.CreateInstance(p.Value.GetType()));
            Guard(e.onEnterWorld);
            Event.fireOut("onEnterWorld", e);
        }
        static void Guard(Action call)
        {
            try { call(); }
            catch (Exception x) { UnityEngine.EngineLoop.Report(x); }
        }

        // Logs the account in: its Avatar (DBID kept per account) becomes the player and enters the world.
        public static Entity Login(string account)
        {
            if (KBEngineApp.app == null) throw new InvalidOperationException("KBEngine is not started: no KBEMain has run");
            if (!accounts.TryGetValue(account, out ulong dbid)) accounts[account] = dbid = 10001 + (ulong)accounts.Count;
            Entity e = Create("Avatar", account);
            e.properties["UID"] = dbid;
            KBEngineApp.app.username = account;
            KBEngineApp.app.entity_uuid = nextUuid++;
            KBEngineApp.app.entity_id = e.id;
            UnityEngine.Debug.Log("[server] login " + account + ": Avatar(" + e.id + ") DBID " + dbid);
            EnterWorld(e);
            return e;
        }

        // Another entity enters the player's view, with its own defined properties over the definition's.
        public static Entity Enter(string className, string name, Dictionary<string, object> values)
        {
            Entity e = Create(className, name);
            foreach (var v in values) e.properties[v.Key] = Convert(v.Value, e.properties.TryGetValue(v.Key, out object old) && old != null ? old.GetType() : v.Value.GetType());
            UnityEngine.Debug.Log("[server] enter " + className + "(" + e.id + ") " + name);
            EnterWorld(e);
            return e;
        }
        // The player's entity stays when it leaves a space's world (it enters the next one again); another is destroyed.
        public static void Leave(Entity e)
        {
            UnityEngine.Debug.Log("[server] leave " + e.className + "(" + e.id + ")");
            Guard(e.onLeaveWorld);
            Event.fireOut("onLeaveWorld", e);
            if (e.isPlayer()) return;
            KBEngineApp.app.entities.Remove(e.id);
            Guard(e.onDestroy);
        }
        public static void EnterAgain(Entity player)
        {
            UnityEngine.Debug.Log("[server] enter " + player.className + "(" + player.id + ") again");
            Guard(player.onEnterWorld);
            Event.fireOut("onEnterWorld", player);
        }

        // The server sets a defined property: the value takes the property's type, then set_<name>(old) is called.
        public static void Set(Entity e, string name, object value)
        {
            e.properties.TryGetValue(name, out object old);
            e.properties[name] = old == null ? value : Convert(value, old.GetType());
            UnityEngine.Debug.Log("[server] -> " + e.className + "(" + e.id + ")." + name + " = " + Show(e.properties[name]));
            CallSetter(e, name, old);
        }
        static void CallSetter(Entity e, string name, object old)
        {
            MethodInfo setter = e.GetType().GetMethod("set_" + name, new[] { typeof(object) });
            if (setter != null) Invoke(e, setter, new[] { old });
        }

        // The server calls a method on the entity: the arguments take the types of its parameters.
        public static void Call(Entity e, string method, params object[] args)
        {
            MethodInfo m = e.GetType().GetMethods().FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
            if (m == null) throw new MissingMethodException(e.className + " has no method " + method + " with " + args.Length + " arguments");
            ParameterInfo[] ps = m.GetParameters();
            Definition(e.className + ".methods").TryGetValue(method, out JsonElement[] spec);
            object[] typed = args.Select((a, i) => Convert(spec != null && i < spec.Length ? Typed(spec[i], a) : a, ps[i].ParameterType)).ToArray();
            UnityEngine.Debug.Log("[server] -> " + e.className + "(" + e.id + ")." + method + "(" + string.Join(", ", typed.Select(Show)) + ")");
            Invoke(e, m, typed);
        }

        // The connection dropped and the plugin logged in again to the baseapp: the entities are kept.
        public static void Relogin()
        {
            UnityEngine.Debug.Log("[server] relogin " + KBEngineApp.app.username);
            Event.fireOut("onReloginBaseappSuccessfully");
        }

        // The space the player is put in: the plugin tells the game its geometry mapping.
        public static void AddSpace(string respath)
        {
            UnityEngine.Debug.Log("[server] -> space " + respath);
            Event.fireOut("addSpaceGeometryMapping", respath);
        }

        static void Invoke(Entity e, MethodInfo m, object[] args)
        {
            try { m.Invoke(e, args); }
            catch (TargetInvocationException x) { UnityEngine.EngineLoop.Report(x); }
        }

        static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            if (type == typeof(UnityEngine.Vector2) && value is List<object> xy)
                return new UnityEngine.Vector2(System.Convert.ToSingle(xy[0]), System.Convert.ToSingle(xy[1]));
            return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }
        static string Show(object v)
        {
            if (v is string s) return "\"" + s + "\"";
            if (v is Dictionary<string, object> d) return "{" + string.Join(", ", d.Select(p => p.Key + ": " + Show(p.Value))) + "}";
            if (v is System.Collections.IList l) return "[" + string.Join(", ", l.Cast<object>().Select(Show)) + "]";
            return v == null ? "null" : System.Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
        }

        // Forgets the requests, the entities and the event listeners, for a fresh start in the same process.
        public static void Reset()
        {
            requests.Clear();
            accounts.Clear();
            nextEntityId = 1000;
            Event.Clear();
            KBEngineApp.app = null;
        }
    }
}
