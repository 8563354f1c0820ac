// Stand-in for the game's missing scenes and prefabs, written for this project. Unity would deserialize a scene
// into the scripts' fields; here, when a component is added:
//  - a serialized field (public or [SerializeField], not [HideInInspector]) of an engine object type that is null
//    gets a blank placeholder named after the field (an object beside the owner's other placeholders, at first a
//    child, carrying the component type it asks for, or a blank asset); a field of a game script type links to a
//    live instance of that script other than the owner (not to a placeholder made for the same field of another
//    instance), else a new placeholder (a game type built on an engine component, such as a Text, always gets
//    its own placeholder), except on an object already kept across scenes (DontDestroyOnLoad): a scene
//    cannot reference another scene's objects, so such a field stays null until the game's code assigns it; while a
//    scene is built, these links wait until all its objects are there, and its scripts wake after that; on a
//    prefab's copy (made by Instantiate) such a field stays null, as a prefab cannot reference a scene's objects;
//  - arrays declared with a size get placeholders in their empty slots; null serialized arrays, lists and strings
//    come out empty, as Unity deserializes them;
//  - Transform.Find of a missing path and GetChild past the last child create the missing children (but a missing
//    "X(Clone)", which only Instantiate makes at run time, is not there: Find returns null),
//    GameObject.Find of a missing name creates that root (not a root of a scene that isn't loaded, which the host
//    names when it registers the scene's builder: Unity's null), GetComponent of a missing component adds one (an Image
//    so added carries a blank sprite; a game script that a parent holds, or that a prefab's copy holding other game
//    scripts lacks, is not added: Unity's null).
// A component the game adds while it runs (AddComponent outside a scene's build) gets none of these placeholders.
// Instantiate copies an object with its children and its components' serialized fields, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Placeholders
    {
        static readonly Assembly engine = typeof(Object).Assembly;

        internal static Transform NewChild(Transform parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go.transform;
        }

        // A scene's image that the stand-in adds (GetComponent of a missing Image) carries blank art, as its sprite is missing.
        internal static Component Art(Component c)
        {
            if (c is UI.Image image && image.sprite == null) image.sprite = new Sprite();
            return c;
        }

        internal static bool CanAdd(Type type)
        {
            return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(Component)
                && type != typeof(Behaviour) && type != typeof(MonoBehaviour);
        }

        // A game script that a parent holds is its row's, as the prefab has it: the object lacks it, and the code tells
        // the two apart (the row's script on the parent or the grandparent) by Unity's null. A prefab's copy that holds
        // game scripts holds only those (a soldier has no FX_Hole: the code tells it from a hole by that null).
        internal static bool Lacks(GameObject go, Type type)
        {
            if (!IsScript(type)) return false;
            if (go.instance && go.components.Any(c => IsScript(c.GetType()) && !c.destroyed)) return true;
            for (Transform t = go.transform.parent; t != null; t = t.parent)
                if (t.gameObject.Existing(type) != null) return true;
            return false;
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (t.Assembly == engine || (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType)) yield return f;
                }
        }

        // What Unity serializes: plain values, strings, enums, engine objects, [Serializable] types, and 1-D arrays and lists of them.
        static bool Serializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == engine;
        }

        internal static void FillFields(Component c, bool scene)
        {
            Type type = c.GetType();
            if (type.Assembly == engine) return;
            foreach (FieldInfo f in SerializedFields(type))
            {
                Type ft = f.FieldType;
                object value = f.GetValue(c);
                bool wired = !f.IsDefined(typeof(HideInInspector), false);
                if (typeof(Object).IsAssignableFrom(ft))
                {
                    if (wired && scene && (Object)value == null && !(IsScript(ft) && (EngineLoop.deferring || InInstance(c.transform)))) f.SetValue(c, Make(ft, f.Name, c, f));
                }
                else if (ft.IsArray)
                {
                    var array = (Array)value;
                    if (array == null) { f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0)); continue; }
                    if (!wired || !scene || !typeof(Object).IsAssignableFrom(ft.GetElementType())) continue;
                    for (int i = 0; i < array.Length; i++)
                        if ((Object)array.GetValue(i) == null) array.SetValue(Make(ft.GetElementType(), f.Name + i, c, f), i);
                }
                else if (value == null && ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                    f.SetValue(c, Activator.CreateInstance(ft));
                else if (value == null && ft == typeof(string))
                    f.SetValue(c, "");
                else if (value == null && ft == typeof(AnimationCurve))
                    f.SetValue(c, new AnimationCurve());
            }
        }

        // A game script links to its live instance; a game type built on an engine component (a Text) is a widget of its own.
        static Type EngineBase(Type type)
        {
            while (type.Assembly != engine) type = type.BaseType;
            return type;
        }

        static bool InInstance(Transform t)
        {
            for (; t != null; t = t.parent) if (t.gameObject.instance) return true;
            return false;
        }
        static bool IsScript(Type type) { return typeof(Component).IsAssignableFrom(type) && type.Assembly != engine; }

        // While a scene is built, the links to game scripts wait until all its objects are there, as Unity
        // loads a whole scene before it links and wakes it.
        internal static void FillLinks(Component c)
        {
            if (c.destroyed || c.GetType().Assembly == engine) return;
            foreach (FieldInfo f in SerializedFields(c.GetType()))
                if (IsScript(f.FieldType) && !f.IsDefined(typeof(HideInInspector), false) && (Object)f.GetValue(c) == null)
                    f.SetValue(c, Make(f.FieldType, f.Name, c, f));
        }

        // A placeholder sits with the owner's other placeholders. A game script's placeholder is kept by the field
        // it was made for: another instance of the same script gets its own for that field, never itself.
        static Transform Placeholder(Component owner, string name)
        {
            Transform first = owner.firstPlaceholder;
            Transform made = NewChild(!ReferenceEquals(first, null) && !first.gameObject.destroyed ? first.parent : owner.transform, name);
            if (ReferenceEquals(first, null)) owner.firstPlaceholder = made;
            return made;
        }

        static Object Make(Type type, string name, Component owner, FieldInfo field)
        {
            if (type == typeof(GameObject)) return Placeholder(owner, name).gameObject;
            if (typeof(Transform).IsAssignableFrom(type)) return Placeholder(owner, name);
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (!CanAdd(type)) return null;
                if (type.Assembly != engine && EngineBase(type) == typeof(MonoBehaviour))
                {
                    Object live = EngineLoop.AllObjects().SelectMany(g => g.components).FirstOrDefault(x => type.IsInstanceOfType(x) && !x.destroyed
                        && x != owner && x.placeholderFor != field);
                    if (live != null || owner.transform.root.gameObject.scene == EngineLoop.DontDestroyScene) return live;
                }
                Component made = Placeholder(owner, name).gameObject.Add(type, true);
                made.placeholderFor = field;
                return made;
            }
            if (type.IsAbstract || type == typeof(Object)) return null;
            var asset = (Object)Activator.CreateInstance(type);
            asset.name = name;
            return asset;
        }
    }

    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = original.Copy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>();
            GameObject root = CopyTree(source, map);
            root.name = source.name + "(Clone)";
            root.transform.SetParent(parent, worldPositionStays);
            if (position.HasValue) root.transform.position = position.Value;
            if (rotation.HasValue) root.transform.rotation = rotation.Value;
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            foreach (Component c in root.GetComponentsInChildren<Component>(true)) Lifecycle.Added(c);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer, instance = true };
            if (!source.activeSelf) go.SetActive(false);
            map[source] = go;
            var from = (RectTransform)source.transform;
            var to = (RectTransform)go.transform;
            map[from] = to;
            to.localPosition = from.localPosition; to.localRotation = from.localRotation; to.localScale = from.localScale;
            to.sizeDelta = from.sizeDelta; to.anchorMin = from.anchorMin; to.anchorMax = from.anchorMax; to.pivot = from.pivot;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType());
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
                CopyTree(child.gameObject, map).transform.SetParent(to, false);
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).SetEnabledQuietly(b.enabled);
            foreach (FieldInfo f in Placeholders.SerializedFields(from.GetType()))
                f.SetValue(to, Remap(f.GetValue(from), map));
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            if (value is Events.UnityEventBase e) return e.Fresh();
            if (value is Array array)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            // A [Serializable] class value is shared with the copy here, while Unity's Instantiate
            // gives the copy its own instance.
            return value;
        }
    }
}
