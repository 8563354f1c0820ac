// The start of the game: Unity's part and no more. It builds the first scene, logs the account named on the
// command line in through the KBEngine stand-in (the login screen is missing; that call was its only job), runs
// frames, and performs the action lines read from standard input (see README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using KBEngine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GameObject = UnityEngine.GameObject;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: host ACCOUNT < actions");
            return 2;
        }
        Start(args[0]);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            try { Perform(line); }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is MissingMethodException || e is JsonException)
            {
                Console.WriteLine("! " + e.Message);
            }
        }
        return 0;
    }

    // Builds the first scene, lets it start, logs the account in and runs a second for the main UI to come up.
    public static void Start(string account)
    {
        Scenes.Register();
        EngineLoop.LoadSceneNow("Start", LoadSceneMode.Single);
        EngineLoop.Frame();
        Server.Login(account);
        Run(1f);
    }

    public static void Run(float seconds)
    {
        EngineLoop.Frames(Mathf.CeilToInt(seconds / EngineLoop.frameTime));
    }

    // One action line; see README for the list.
    public static void Perform(string line)
    {
        string[] w = line.Split(' ', 2);
        string rest = w.Length > 1 ? w[1] : "";
        switch (w[0])
        {
            case "frames": EngineLoop.Frames(int.Parse(rest)); break;
            case "wait": Run(float.Parse(rest, CultureInfo.InvariantCulture)); break;
            case "show": Show(rest); break;
            case "click": Click(rest); break;
            case "touch": Touch(rest); break;
            case "type": Type(rest); break;
            case "key": Input.keysDown.Add((KeyCode)Enum.Parse(typeof(KeyCode), rest)); EngineLoop.Frame(); break;
            case "server": ServerCall(rest); break;
            case "set": SetProperty(rest); break;
            case "space": Server.AddSpace(rest); EngineLoop.Frame(); break;
            case "relogin": Server.Relogin(); EngineLoop.Frame(); break;
            case "enter" when rest == "player": Server.EnterAgain(Entity(rest)); EngineLoop.Frame(); break;
            case "enter": EnterEntity(rest); break;
            case "leave": Server.Leave(Entity(rest)); EngineLoop.Frame(); break;
            case "requests": foreach (Server.Request r in Server.requests) Console.WriteLine(r); break;
            default: throw new ArgumentException("unknown action " + w[0]);
        }
    }

    // An object by its path from a root ("Canvas/IF_MoneyInfo/I_Bottom_Copper"), without creating anything.
    public static GameObject Find(string path)
    {
        string[] parts = path.Split('/');
        GameObject found = null;
        foreach (GameObject root in EngineLoop.AllRoots().Where(r => r.name == parts[0]))
        {
            Transform t = root.transform;
            for (int i = 1; i < parts.Length && t != null; i++)
                t = t.Cast<Transform>().FirstOrDefault(c => c.name == parts[i]);
            if (t != null) { found = t.gameObject; break; }
        }
        if (found == null) throw new ArgumentException("no object " + path);
        return found;
    }

    static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

    // The texts under the object as the screen shows them: active objects only, in hierarchy order.
    public static List<string> Texts(string path)
    {
        var shown = new List<string>();
        foreach (Component c in Find(path).GetComponentsInChildren<Component>())
        {
            string text = c is Text t ? t.text : c is TextMesh m ? m.text : null;
            if (text != null && text.Length > 0) shown.Add(PathOf(c.transform) + ": " + text);
        }
        return shown;
    }
    static void Show(string path)
    {
        foreach (string s in Texts(path)) Console.WriteLine("  " + s);
    }

    // A scene button's OnClick: object path, component (on the object or its nearest parent, as a list's buttons call
    // the list's script; or OBJECTPATH:COMPONENT, a script on another object), method, and an argument if the method
    // takes one. The object becomes the selected one.
    static void Click(string rest)
    {
        string[] w = rest.Split(' ', 4);
        GameObject go = Find(w[0]);
        string[] on = w[1].Split(':');
        Component target = null;
        for (Transform t = (on.Length > 1 ? Find(on[0]) : go).transform; t != null && target == null; t = t.parent)
            target = t.gameObject.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == on[on.Length - 1]);
        if (target == null) throw new ArgumentException(w[0] + " has no " + w[1]);
        MethodInfo m = target.GetType().GetMethods().FirstOrDefault(x => x.Name == w[2] && x.GetParameters().Length == (w.Length > 3 ? 1 : 0));
        if (m == null) throw new MissingMethodException(w[1] + " has no public " + w[2] + (w.Length > 3 ? " with one argument" : ""));
        EventSystem.current?.SetSelectedGameObject(go);
        object[] args = w.Length > 3 ? new[] { Argument(w[3], m.GetParameters()[0].ParameterType) } : null;
        try { m.Invoke(target, args); }
        catch (TargetInvocationException e) { EngineLoop.Report(e); }
        EngineLoop.Frame();
    }
    static object Argument(string text, Type type)
    {
        if (typeof(GameObject) == type) return Find(text);
        if (typeof(Component).IsAssignableFrom(type)) return Find(text).GetComponent(type);
        if (typeof(UnityEngine.Object).IsAssignableFrom(type)) return Asset(type, text);
        if (type.IsEnum) return Enum.Parse(type, text);
        return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    // An asset the scene would hand the button (a sound, a sprite): missing art, so a blank one by that name.
    static UnityEngine.Object Asset(Type type, string name)
    {
        var asset = (UnityEngine.Object)Activator.CreateInstance(type);
        asset.name = name;
        return asset;
    }

    // A finger on an object: down, up, click (down and up), or drag by dx dy.
    static void Touch(string rest)
    {
        string[] w = rest.Split(' ');
        GameObject go = Find(w[1]);
        Vector2 at = Camera.main != null ? (Vector2)Camera.main.WorldToScreenPoint(go.transform.position) : Vector2.zero;
        EventSystem es = EventSystem.current ?? throw new ArgumentException("no EventSystem in the scene");
        switch (w[0])
        {
            case "down": es.PointerDown(go, at); break;
            case "up": es.PointerUp(go, at); break;
            case "click": es.PointerClick(go, at); break;
            case "drag":
                var d = new Vector2(float.Parse(w[2], CultureInfo.InvariantCulture), float.Parse(w[3], CultureInfo.InvariantCulture));
                es.PointerDrag(go, at + d, d);
                break;
            default: throw new ArgumentException("touch down|up|click|drag");
        }
        EngineLoop.Frame();
    }

    static void Type(string rest)
    {
        string[] w = rest.Split(' ', 2);
        Find(w[0]).GetComponent<InputField>().Type(w.Length > 1 ? w[1] : "");
        EngineLoop.Frame();
    }

    // "player" or an entity id.
    static Entity Entity(string name)
    {
        if (name == "player") return KBEngineApp.app.player();
        if (int.TryParse(name, out int id) && KBEngineApp.app.entities.TryGetValue(id, out Entity e)) return e;
        throw new ArgumentException("no entity " + name);
    }
    static object Json(string text) { return Server.Plain(JsonDocument.Parse(text).RootElement); }

    // server ENTITY METHOD [JSON array of arguments]
    static void ServerCall(string rest)
    {
        string[] w = rest.Split(' ', 3);
        object[] args = w.Length > 2 ? ((List<object>)Json(w[2])).ToArray() : new object[0];
        Server.Call(Entity(w[0]), w[1], args);
        EngineLoop.Frame();
    }
    // set ENTITY PROPERTY JSON-VALUE
    static void SetProperty(string rest)
    {
        string[] w = rest.Split(' ', 3);
        Server.Set(Entity(w[0]), w[1], Json(w[2]));
        EngineLoop.Frame();
    }
    // enter CLASS NAME [JSON object of properties]
    static void EnterEntity(string rest)
    {
        string[] w = rest.Split(' ', 3);
        var values = w.Length > 2 ? (Dictionary<string, object>)Json(w[2]) : new Dictionary<string, object>();
        Console.WriteLine("  entity id " + Server.Enter(w[0], w[1], values).id);
        EngineLoop.Frame();
    }
}
