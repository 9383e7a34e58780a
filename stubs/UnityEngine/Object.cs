// Stand-in for the Unity engine: Object (fake null, Destroy, Instantiate as a deep copy), ScriptableObject and attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string m_Name = "";
        static int nextId;
        readonly int id = ++nextId;
        public virtual string name { get => m_Name; set => m_Name = value; }
        public int GetInstanceID() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object o) => o is Object b ? this == b : o == null && destroyed;
        public override int GetHashCode() => id;
        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) { bool an = IsNull(a), bn = IsNull(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static void Destroy(Object o) { Destroy(o, 0f); }
        public static void Destroy(Object o, float t) { if (!IsNull(o)) EngineHost.QueueDestroy(o, t); }
        public static void DestroyImmediate(Object o) { EngineHost.DestroyNow(o); }
        /// <summary>
        /// allowDestroyingAssets is ignored here and the object is handed to EngineHost.DestroyNow
        /// either way; Unity refuses to destroy an asset unless this flag is true.
        /// </summary>
        public static void DestroyImmediate(Object o, bool allowDestroyingAssets) { EngineHost.DestroyNow(o); }
        public static void DontDestroyOnLoad(Object o)
        {
            var go = o as GameObject ?? (o as Component)?.gameObject;
            // Here an object below the root marks its whole root hierarchy as kept; Unity accepts
            // only root GameObjects or components on them and warns for others.
            if (!ReferenceEquals(go, null)) go.transform.root.gameObject.dontDestroy = true;
        }
        public static T FindObjectOfType<T>() where T : Object { foreach (var o in FindObjectsOfType<T>()) return o; return null; }
        public static T[] FindObjectsOfType<T>() where T : Object => Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
        public static Object FindObjectOfType(Type t) { var a = FindObjectsOfType(t); return a.Length > 0 ? a[0] : null; }
        /// <summary>
        /// Only GameObjects in EngineHost.objects and their components are searched, so a
        /// ScriptableObject or other plain Object is never found here, while Unity also returns
        /// loaded objects of those types.
        /// </summary>
        public static Object[] FindObjectsOfType(Type t)
        {
            var r = new List<Object>();
            foreach (var go in EngineHost.objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (t.IsInstanceOfType(go)) r.Add(go);
                foreach (var c in go.components) if (t.IsInstanceOfType(c)) r.Add(c);
            }
            return r.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, worldPositionStays, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, false, (position, rotation));
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, false, (position, rotation));
        public static Object Instantiate(Object original) => Clone(original, null, false, null);
        public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, false, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, null, false, (position, rotation));

        static Object Clone(Object orig, Transform parent, bool stays, (Vector3, Quaternion)? at)
        {
            if (IsNull(orig)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = orig as GameObject ?? (orig as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)Activator.CreateInstance(orig.GetType(), true);
                CopyFields(orig, copy, new Dictionary<Object, Object>(), 0);
                copy.name = orig.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(GameObject, GameObject)>();
            GameObject root = CopyTree(srcGo, map, pairs);
            root.name = srcGo.name + "(Clone)";
            // A copy of an asset is always made active here, even from an inactive source; Unity
            // gives the copy the source's activeSelf.
            root.activeSelf = srcGo.activeSelf || srcGo.isAsset;
            foreach (var kv in map)
                if (kv.Key is Component c && !(c is Transform))
                {
                    CopyFields(c, kv.Value, map, 0);
                    if (c is Behaviour b) ((Behaviour)kv.Value).m_Enabled = b.m_Enabled;
                }
            Transform t = root.transform, st = srcGo.transform;
            if (parent != null)
            {
                t.Link(parent);
                if (stays) { t.position = st.position; t.rotation = st.rotation; }
            }
            else if (!srcGo.isAsset) { t.localPosition = st.position; t.localRotation = st.rotation; }
            if (at.HasValue) { t.position = at.Value.Item1; t.rotation = at.Value.Item2; }
            foreach (var p in pairs) EngineHost.objects.Add(p.Item2);
            foreach (var p in pairs) foreach (var c in p.Item2.components) if (c is MonoBehaviour mb) EngineHost.behaviours.Add(mb);
            EngineHost.Refresh(root);
            return map[orig];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, List<(GameObject, GameObject)> pairs)
        {
            var go = new GameObject(src.name, src.transform is RectTransform, false);
            go.activeSelf = src.activeSelf; go.tag = src.tag; go.layer = src.layer;
            map[src] = go; pairs.Add((src, go));
            go.transform.CopyFrom(src.transform);
            map[src.transform] = go.transform;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.go = go; go.components.Add(nc); map[c] = nc;
            }
            foreach (var ch in src.transform.children)
                CopyTree(ch.gameObject, map, pairs).transform.Link(go.transform);
            return go;
        }

        static bool Serialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (var t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Serialized(f)) continue;
                    bool ok; var v = CopyValue(f.GetValue(src), f.GetValue(dst), map, depth, out ok);
                    if (ok) f.SetValue(dst, v);
                }
        }

        static object CopyValue(object v, object cur, Dictionary<Object, Object> map, int depth, out bool ok)
        {
            ok = true;
            if (v == null) return null;
            if (v is Object o) { Object m; return !ReferenceEquals(o, null) && map.TryGetValue(o, out m) ? m : o; }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || t.IsValueType || v is string) return v;
            if (depth > 10) { ok = false; return null; }
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { bool k; var e = CopyValue(a.GetValue(i), null, map, depth + 1, out k); if (k) na.SetValue(e, i); }
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) { bool k; var c = CopyValue(e, null, map, depth + 1, out k); nl.Add(k ? c : null); }
                return nl;
            }
            if (v is UnityEventBase ev)
            {
                var ne = (UnityEventBase)Activator.CreateInstance(t, true);
                // Runtime listeners added with AddListener are carried into the copy here, with
                // targets inside the copied tree remapped to their clones; Unity copies only
                // persistent listeners and leaves runtime ones behind.
                foreach (var d in ev.listeners)
                {
                    Object m;
                    if (d.Target is Object to && map.TryGetValue(to, out m)) ne.listeners.Add(Delegate.CreateDelegate(d.GetType(), m, d.Method));
                    else ne.listeners.Add(d);
                }
                return ne;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t))
            {
                object n = cur != null && cur.GetType() == t ? cur : null;
                if (n == null) { try { n = Activator.CreateInstance(t, true); } catch { n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); } }
                CopyFields(v, n, map, depth + 1);
                return n;
            }
            ok = false; return null;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        /// <summary>
        /// The instance is only constructed here, so no Awake or OnEnable runs, whereas Unity calls
        /// both on a new ScriptableObject.
        /// </summary>
        public static ScriptableObject CreateInstance(Type t) => (ScriptableObject)Activator.CreateInstance(t, true);
    }

    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal IEnumerator routine;
        internal object wait;
        internal int waitFrame;
        internal double until;
        internal bool done;
    }

    public class YieldInstruction { internal virtual bool KeepWaiting => false; }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public class CustomYieldInstruction : YieldInstruction
    {
        public virtual bool keepWaiting => false;
        internal override bool KeepWaiting => keepWaiting;
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> p;
        public WaitUntil(Func<bool> predicate) { p = predicate; }
        public override bool keepWaiting => !p();
    }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type a) { m_Type0 = a; }
        public RequireComponent(Type a, Type b) { m_Type0 = a; m_Type1 = b; }
        public RequireComponent(Type a, Type b, Type c) { m_Type0 = a; m_Type1 = b; m_Type2 = c; }
    }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    public class PropertyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : PropertyAttribute { public readonly float height; public SpaceAttribute() { height = 8f; } public SpaceAttribute(float height) { this.height = height; } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    /// <summary>
    /// minLines and maxLines are dropped here; Unity keeps them as fields on the attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    [AttributeUsage(AttributeTargets.Field)] public class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
}
