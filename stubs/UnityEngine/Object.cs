// Stand-in for UnityEngine's object model: Object, GameObject, Component, Behaviour, Transform, RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int count;
        internal readonly int id = ++count;
        internal bool destroyed;
        string objectName = "";
        public virtual string name { get { return objectName; } set { objectName = value; } }

        static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static implicit operator bool(Object o) { return !Dead(o); }
        public static bool operator ==(Object a, Object b) { return ReferenceEquals(a, b) || Dead(a) && Dead(b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object x ? this == x : o == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null, true, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Engine.Clone(original, parent, worldPositionStays, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Engine.Clone(original, null, true, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Engine.Clone(original, parent, true, position, rotation); }
        public static void Destroy(Object obj, float t = 0f) { Engine.Destroy(obj, t); }
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null && go.transform.parent == null) go.persistent = true;
        }
        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return Engine.Components(true).OfType<T>().ToArray(); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, persistent, visible;
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            Engine.objects.Add(this);
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        public void SetActive(bool value)
        {
            // A destroyed object silently ignores SetActive here, while in Unity the call throws a
            // MissingReferenceException.
            if (active == value || destroyed) return;
            active = value;
            Engine.ActiveChanged(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return type.IsInstanceOfType(transform) ? transform : transform.Become((Transform)Activator.CreateInstance(type));
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in r.types) if (GetComponent(t) == null) AddComponent(t);
            var c = (Component)Activator.CreateInstance(type, true);
            Engine.Attach(this, c);
            Engine.Refresh(c);
            return c;
        }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return Engine.Walk(this, false).SelectMany(g => g.GetComponents<T>()).ToArray(); }

        public static GameObject Find(string name)
        {
            var path = name.Split('/');
            return Engine.objects.FirstOrDefault(g => g.activeInHierarchy && Engine.Matches(g.transform, path));
        }
        /// <summary>
        /// An undefined tag just yields an empty array here, while Unity throws a UnityException
        /// for it.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray(); }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        /// <summary>
        /// Read-only here; Unity's Component.tag can also be set.
        /// </summary>
        public string tag { get { return gameObject.tag; } }
        public bool CompareTag(string t) { return gameObject.tag == t; }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled { get { return isEnabled; } set { if (isEnabled == value) return; isEnabled = value; Engine.Refresh(this); } }
        public bool isActiveAndEnabled { get { return isEnabled && gameObject.activeInHierarchy; } }
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return parentT; } set { SetParent(value); } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        public Vector3 position
        {
            get { return parentT == null ? localPosition : parentT.TransformPoint(localPosition); }
            set { localPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
            set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }
        public Vector3 lossyScale { get { return parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale); } }
        /// <summary>
        /// Only settable here; Unity's eulerAngles can also be read.
        /// </summary>
        public Vector3 eulerAngles { set { rotation = Quaternion.Euler(value); } }
        public Vector3 right { get { return rotation * Vector3.right; } }

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parentT == null ? v : parentT.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var v = Quaternion.Inverse(localRotation) * ((parentT == null ? p : parentT.InverseTransformPoint(p)) - localPosition);
            return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
        }
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }
        public void Translate(Vector3 translation) { position += rotation * translation; }

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            if (p == parentT) return;
            Vector3 pos = position, scale = lossyScale; var rot = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                var ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (wasActive != gameObject.activeInHierarchy) Engine.ActiveChanged(gameObject);
        }
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/')) if ((t = t.children.FirstOrDefault(c => c.name == part)) == null) return null;
            return t;
        }

        public void SetSiblingIndex(int index)
        {
            if (parentT == null) return;
            parentT.children.Remove(this);
            parentT.children.Insert(Math.Max(0, Math.Min(index, parentT.children.Count)), this);
        }

        internal virtual void CopyFrom(Transform t) { localPosition = t.localPosition; localRotation = t.localRotation; localScale = t.localScale; }
        internal Transform Become(Transform n)
        {
            n.gameObject = gameObject;
            n.CopyFrom(this);
            n.parentT = parentT;
            if (parentT != null) parentT.children[parentT.children.IndexOf(this)] = n;
            foreach (var c in children) { c.parentT = n; n.children.Add(c); }
            gameObject.components[0] = n;
            destroyed = true;
            return n;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100f, 100f);
        /// <summary>
        /// Here it is just the x and y of localPosition, with no anchors or pivot; Unity measures
        /// anchoredPosition from the anchors.
        /// </summary>
        public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
        internal override void CopyFrom(Transform t)
        {
            base.CopyFrom(t);
            var r = t as RectTransform;
            if (r != null) sizeDelta = r.sizeDelta;
        }
    }
}
