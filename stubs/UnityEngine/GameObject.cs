// Stand-in for the Unity engine: GameObject, Component, Behaviour, MonoBehaviour, Transform and RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true, dontDestroy, isAsset;
        /// <summary>
        /// Any string is accepted as a tag and any int as a layer, unlike Unity, which rejects tags
        /// not defined in the project and layers outside 0 to 31.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, true) { }
        public GameObject(string name, params Type[] components) : this(name, false, true) { foreach (var t in components) AddComponent(t); }
        internal GameObject(string name, bool rect, bool register)
        {
            this.name = name;
            var tr = rect ? new RectTransform() : new Transform();
            tr.go = this; components.Add(tr);
            if (register) EngineHost.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf { get => activeSelfFlag; internal set => activeSelfFlag = value; }
        public bool activeInHierarchy => activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public bool CompareTag(string t) => tag == t;
        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            activeSelfFlag = value;
            EngineHost.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type t)
        {
            foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var r in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (r != null && GetComponent(r) == null) AddComponent(r);
            if (t == typeof(RectTransform) || t == typeof(Transform))
            {
                if (t == typeof(Transform) || transform is RectTransform) return transform;
                var old = transform; var nt = new RectTransform(); nt.go = this;
                nt.CopyFrom(old); nt.parentT = old.parentT; nt.children.AddRange(old.children);
                foreach (var ch in nt.children) ch.parentT = nt;
                if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = nt;
                components[0] = nt; old.destroyed = true;
                return nt;
            }
            var c = (Component)Activator.CreateInstance(t, true);
            // As Unity's serializer does, a serialized UnityEvent field is never null.
            for (var bt = t; bt != null && bt != typeof(MonoBehaviour); bt = bt.BaseType)
                foreach (var f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract && f.GetValue(c) == null && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                        f.SetValue(c, Activator.CreateInstance(f.FieldType));
            c.go = this; components.Add(c);
            if (c is MonoBehaviour mb) EngineHost.behaviours.Add(mb);
            if (c is Behaviour b && activeInHierarchy) b.RefreshState(true);
            return c;
        }

        public T GetComponent<T>() { foreach (var c in components) if (c is T t && !c.destroyed) return t; return default(T); }
        public Component GetComponent(Type t) { foreach (var c in components) if (t.IsInstanceOfType(c) && !c.destroyed) return c; return null; }
        public Component GetComponent(string type) { foreach (var c in components) if (c.GetType().Name == type) return c; return null; }
        public T[] GetComponents<T>() { var r = new List<T>(); foreach (var c in components) if (c is T t) r.Add(t); return r.ToArray(); }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) { var a = GetComponentsInChildren<T>(includeInactive); return a.Length > 0 ? a[0] : default(T); }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) { var r = new List<T>(); Collect(this, includeInactive, r); return r.ToArray(); }
        static void Collect<T>(GameObject g, bool inactive, List<T> r)
        {
            if (!inactive && !g.activeInHierarchy) return;
            foreach (var c in g.components) if (c is T t && !c.destroyed) r.Add(t);
            foreach (var ch in g.transform.children.ToArray()) Collect(ch.gameObject, inactive, r);
        }
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parentT) { if (!t.gameObject.activeInHierarchy) continue; var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default(T);
        }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var r = new List<T>();
            for (var t = transform; t != null; t = t.parentT) if (includeInactive || t.gameObject.activeInHierarchy) r.AddRange(t.gameObject.GetComponents<T>());
            return r.ToArray();
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            foreach (var c in components.ToArray())
            {
                // Behaviours are reached even when their GameObject is inactive, unlike Unity,
                // which sends no message to inactive objects.
                if (!(c is MonoBehaviour) || c.destroyed) continue;
                var m = EngineHost.FindMethod(c.GetType(), methodName, 1) ?? EngineHost.FindMethod(c.GetType(), methodName, 0);
                if (m == null) continue;
                any = true;
                EngineHost.Invoke(c, m, m.GetParameters().Length == 1 ? new[] { value } : null);
            }
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.DontRequireReceiver)
        {
            // The options argument never reaches SendMessage at any level, so a broadcast with no
            // receiver logs nothing even with RequireReceiver, unlike Unity, which logs an error
            // in that case.
            SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
            foreach (var ch in transform.children.ToArray()) ch.gameObject.BroadcastMessage(methodName, value, options);
        }

        public static GameObject Find(string name)
        {
            foreach (var g in EngineHost.objects.ToArray())
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                if (name.Contains("/")) { if (g.transform.parentT == null) { var p = name.TrimStart('/'); int i = p.IndexOf('/'); if (g.name == p.Substring(0, i)) { var f = g.transform.Find(p.Substring(i + 1)); if (f != null && f.gameObject.activeInHierarchy) return f.gameObject; } } }
                else if (g.name == name) return g;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject FindGameObjectWithTag(string tag) { var a = FindGameObjectsWithTag(tag); return a.Length > 0 ? a[0] : null; }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var r = new List<GameObject>();
            foreach (var g in EngineHost.objects) if (!g.destroyed && g.activeInHierarchy && g.tag == tag) r.Add(g);
            return r.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string t) => go.tag == t;
        public T GetComponent<T>() => go == null ? default(T) : go.GetComponent<T>();
        public Component GetComponent(Type t) => go?.GetComponent(t);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => go.GetComponentsInParent<T>(includeInactive);
        public void SendMessage(string methodName) => go.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => go.SendMessage(methodName, value, options);
        public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, options);
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.DontRequireReceiver) => go.BroadcastMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        internal bool isOn;
        public bool enabled
        {
            get => m_Enabled;
            set { if (m_Enabled == value) return; m_Enabled = value; if (go != null && !destroyed) RefreshState(go.activeInHierarchy); }
        }
        public bool isActiveAndEnabled => m_Enabled && go != null && !destroyed && go.activeInHierarchy;
        internal virtual void EngineEnabled() { }
        internal void RefreshState(bool goActive)
        {
            if (destroyed) return;
            var mb = this as MonoBehaviour;
            if (goActive && mb != null && !mb.awoken) { mb.awoken = true; EngineHost.Message(mb, "Awake"); if (destroyed) return; }
            bool want = goActive && m_Enabled;
            if (want && !isOn) { isOn = true; if (mb != null) EngineHost.Message(mb, "OnEnable"); EngineEnabled(); }
            else if (!want && isOn) { isOn = false; if (mb != null) EngineHost.Message(mb, "OnDisable"); }
            if (!goActive && mb != null) mb.StopAllCoroutines();
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        public static void print(object message) => Debug.Log(message);
        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartRoutine(this, routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in EngineHost.coroutines) if (c.owner == this && c.routine == routine) c.done = true; }
        public void StopAllCoroutines() { foreach (var c in EngineHost.coroutines) if (c.owner == this) c.done = true; }
        public void Invoke(string methodName, float time) => EngineHost.invokes.Add(new EngineHost.Timer { owner = this, method = methodName, due = EngineHost.time + time, frame = Time.frameCount });
        public void InvokeRepeating(string methodName, float time, float repeatRate) => EngineHost.invokes.Add(new EngineHost.Timer { owner = this, method = methodName, due = EngineHost.time + time, frame = Time.frameCount, repeat = repeatRate });
        public void CancelInvoke() => EngineHost.invokes.RemoveAll(t => t.owner == this);
        public void CancelInvoke(string methodName) => EngineHost.invokes.RemoveAll(t => t.owner == this && t.method == methodName);
        public bool IsInvoking() => EngineHost.invokes.Exists(t => t.owner == this);
        public bool IsInvoking(string methodName) => EngineHost.invokes.Exists(t => t.owner == this && t.method == methodName);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 lp, ls = Vector3.one;
        Quaternion lr = Quaternion.identity;

        internal virtual void CopyFrom(Transform o) { lp = o.lp; lr = o.lr; ls = o.ls; }
        internal void Link(Transform p)
        {
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
        }

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
        public Vector3 position { get => parentT == null ? lp : parentT.TransformPoint(lp); set => lp = parentT == null ? value : parentT.InverseTransformPoint(value); }
        public Quaternion rotation { get => parentT == null ? lr : parentT.rotation * lr; set => lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls);
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 TransformPoint(Vector3 p)
        {
            var q = lp + lr * Vector3.Scale(ls, p);
            return parentT == null ? q : parentT.TransformPoint(q);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var q = parentT == null ? p : parentT.InverseTransformPoint(p);
            q = Quaternion.Inverse(lr) * (q - lp);
            return new Vector3(D(q.x, ls.x), D(q.y, ls.y), D(q.z, ls.z));
        }
        static float D(float a, float b) => b == 0 ? 0 : a / b;

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentT) return;
            Vector3 wp = position, sc = lossyScale; Quaternion wr = rotation;
            Link(p);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                var ps = p == null ? Vector3.one : p.lossyScale;
                ls = new Vector3(D(sc.x, ps.x), D(sc.y, ps.y), D(sc.z, ps.z));
            }
            if (go != null && EngineHost.objects.Contains(go)) EngineHost.Refresh(go);
        }
        public int GetSiblingIndex() => parentT == null ? 0 : parentT.children.IndexOf(this);
        public void SetSiblingIndex(int i)
        {
            if (parentT == null) return;
            var l = parentT.children; l.Remove(this); l.Insert(Math.Max(0, Math.Min(i, l.Count)), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                Transform f = null;
                foreach (var c in t.children) if (c.name == part) { f = c; break; }
                if (f == null) return null;
                t = f;
            }
            return t;
        }
        public Transform FindChild(string n) => Find(n);
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentT) if (t == p) return true; return false; }
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100), anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f), offsetMin, offsetMax;
        internal override void CopyFrom(Transform o)
        {
            base.CopyFrom(o);
            if (o is RectTransform r) { sizeDelta = r.sizeDelta; anchorMin = r.anchorMin; anchorMax = r.anchorMax; pivot = r.pivot; offsetMin = r.offsetMin; offsetMax = r.offsetMax; }
        }
        /// <summary>
        /// anchoredPosition is read and written as localPosition, ignoring anchors and the parent's
        /// rect, unlike Unity, where it is measured from the anchor reference point.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }
        /// <summary>
        /// Size comes from sizeDelta alone, and offsetMin and offsetMax are plain fields not tied
        /// to it, unlike Unity, where size adds the anchor span times the parent's size and the
        /// offsets are derived from both.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
        public enum Axis { Horizontal, Vertical }
        /// <summary>
        /// Writes sizeDelta directly, which gives Unity's result only when anchorMin equals
        /// anchorMax on that axis.
        /// </summary>
        public void SetSizeWithCurrentAnchors(Axis axis, float size) { if (axis == Axis.Horizontal) sizeDelta = new Vector2(size, sizeDelta.y); else sizeDelta = new Vector2(sizeDelta.x, size); }
    }
}
