// Stand-in for the Unity engine, not the real engine: objects, GameObjects, components and
// transforms, with Unity's lifecycle (Awake, OnEnable, Start, OnDisable, OnDestroy) found by
// reflection and Destroy done at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal readonly int id = ++nextId;
        string objectName;
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        static bool IsNull(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object other ? this == other : o is null && destroyed;
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object
        {
            // Unity clones any Object; here only GameObjects and Components can be cloned, and
            // other types throw NotSupportedException.
            if (original is GameObject go) return (T)(Object)Prefab.Instantiate(go);
            if (original is Component c) return (T)(Object)Prefab.Instantiate(c.gameObject).GetComponent(c.GetType());
            throw new NotSupportedException("Instantiate " + original);
        }

        public static void Destroy(Object obj)
        {
            if (!IsNull(obj)) Engine.destroyQueue.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Unity's DontDestroyOnLoad works only on root objects and warns otherwise; here a
            // child marks its hierarchy's root, so the whole tree is kept.
            if (go != null) go.transform.root.gameObject.keptOnLoad = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfState = true, keptOnLoad;
        internal System.Text.Json.JsonElement prefabSource; // set on prefab assets only
        internal bool isAsset;
        /// <summary>
        /// Unity's tag setter throws for a tag not defined in the project; here any string is
        /// taken.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, false) { Engine.Refresh(this); }

        internal GameObject(string name, bool rect, bool asset)
        {
            this.name = name;
            isAsset = asset;
            Attach(rect ? new RectTransform() : new Transform());
            if (!asset) Engine.roots.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfState;
        public bool activeInHierarchy => !destroyed && !isAsset && activeSelfState && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == activeSelfState) return;
            activeSelfState = value;
            Engine.Refresh(this);
        }

        public bool CompareTag(string t) => tag == t;

        internal void Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Engine.Refresh(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t && !c.destroyed) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        public T[] GetComponents<T>() => Collect<T>(false, true, true).ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            List<T> all = Collect<T>(includeInactive, false, false);
            return all.Count > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Collect<T>(includeInactive, false, true).ToArray();

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        List<T> Collect<T>(bool includeInactive, bool selfOnly, bool all)
        {
            List<T> result = new List<T>();
            foreach (GameObject go in Engine.Subtree(this))
            {
                if (!includeInactive && !selfOnly && !go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    if (c is T t && !c.destroyed) { result.Add(t); if (!all) return result; }
                }
                if (selfOnly) break;
            }
            return result;
        }
    }

    public class Component : Object
    {
        internal GameObject owner;
        internal bool awoken, live;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public override string name { get => owner.name; set => owner.name = value; }
        public string tag { get => owner.tag; set => owner.tag = value; }
        public bool CompareTag(string t) => owner.CompareTag(t);
        public T GetComponent<T>() => owner.GetComponent<T>();
        public Component GetComponent(Type type) => owner.GetComponent(type);
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();

        internal virtual void EngineAwake() { }
        internal virtual void EngineEnable() { }
        internal virtual void EngineDisable(bool deactivated) { }
        internal virtual void EngineUpdate() { }
        internal virtual void EngineDestroy() { }
    }

    public class Behaviour : Component
    {
        bool enabledState = true;
        public bool enabled
        {
            get => enabledState;
            set { if (enabledState == value) return; enabledState = value; Engine.Refresh(this); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.PendingInvoke { owner = this, method = methodName, at = Time.timeAsDouble + time });
        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
        public static void print(object message) => Debug.Log(message);

        internal override void EngineAwake() => Engine.Send(this, "Awake", null);
        internal override void EngineEnable() => Engine.Send(this, "OnEnable", null);
        internal override void EngineDisable(bool deactivated)
        {
            Engine.Send(this, "OnDisable", null);
            if (deactivated) Engine.StopCoroutines(this);
        }
        internal override void EngineDestroy() => Engine.Send(this, "OnDestroy", null);
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 local, localEuler, scale = Vector3.one;

        public Vector3 localPosition { get => local; set => local = value; }
        public Vector3 position
        {
            // Unity also applies the parent's rotation and scale; here a child at local (1, 0, 0)
            // under a parent at (2, 0, 0) turned 90 degrees is at (3, 0, 0).
            get => parentTransform == null ? local : parentTransform.position + local;
            set => local = parentTransform == null ? value : value - parentTransform.position;
        }
        public Vector3 localEulerAngles { get => localEuler; set => localEuler = value; }
        public Vector3 eulerAngles
        {
            // Unity composes rotations; here Euler angles are added component by component.
            get => parentTransform == null ? localEuler : parentTransform.eulerAngles + localEuler;
            set => localEuler = parentTransform == null ? value : value - parentTransform.eulerAngles;
        }
        public Vector3 localScale { get => scale; set => scale = value; }
        /// <summary>
        /// Unity's up uses the full rotation; here only the world z angle counts, so x and y
        /// rotations have no effect.
        /// </summary>
        public Vector3 up => Quaternion.AngleAxis(eulerAngles.z, Vector3.forward) * Vector3.up;
        public Transform root => parentTransform == null ? this : parentTransform.root;

        public Transform parent { get => parentTransform; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 world = position;
            if (parentTransform != null) parentTransform.children.Remove(this);
            else Engine.roots.Remove(gameObject);
            parentTransform = p;
            if (p != null) p.children.Add(this);
            else if (!gameObject.isAsset) Engine.roots.Add(gameObject);
            if (worldPositionStays) position = world;
            Engine.Refresh(gameObject);
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.Find(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }
    }

    /// <summary>
    /// Unity's RectTransform adds anchor, pivot and size members; this one has none and acts as a
    /// plain Transform.
    /// </summary>
    public class RectTransform : Transform { }
}
