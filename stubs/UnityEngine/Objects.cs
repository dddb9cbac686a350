// Stand-in for UnityEngine's object model (Unity engine API): Object, GameObject, Component, Behaviour, MonoBehaviour, Transform, messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
    [Flags] public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 4, NotEditable = 8, HideAndDontSave = 13 }
    public enum Space { World = 0, Self = 1 }

    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }

    public class Object
    {
        static readonly List<WeakReference<Object>> s_all = new List<WeakReference<Object>>();
        static readonly List<KeyValuePair<Object, float>> s_pendingDestroy = new List<KeyValuePair<Object, float>>();
        internal bool m_destroyed;
        internal bool m_dontDestroyOnLoad;
        string m_name;

        public Object() { lock (s_all) s_all.Add(new WeakReference<Object>(this)); }

        public virtual string name { get { return m_name; } set { m_name = value; } }
        public HideFlags hideFlags { get; set; }
        /// <summary>
        /// This stub's ID is the runtime's identity hash, which two live objects can share, unlike
        /// Unity, whose instance IDs are unique.
        /// </summary>
        public int GetInstanceID() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        // Unity's null: a destroyed object equals null.
        public static bool operator ==(Object a, Object b)
        {
            if ((object)a == null) return (object)b == null || b.m_destroyed;
            if ((object)b == null) return a.m_destroyed;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object o) { return o is Object ? ReferenceEquals(this, o) : o == null && m_destroyed; }
        public override int GetHashCode() { return GetInstanceID(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // Destroyed at the end of the frame (or after t seconds), as in Unity.
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            s_pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }
        public static void DestroyImmediate(Object obj) { if (obj != null) obj.DestroyNow(); }
        internal static void ProcessPendingDestroys()
        {
            foreach (KeyValuePair<Object, float> p in s_pendingDestroy.ToArray())
                if (p.Value <= Time.time) { s_pendingDestroy.Remove(p); if (p.Key != null) p.Key.DestroyNow(); }
        }
        internal virtual void DestroyNow() { m_destroyed = true; }

        public static void DontDestroyOnLoad(Object target)
        {
            if (target == null) return;
            Component c = target as Component;
            GameObject go = c != null ? c.gameObject : target as GameObject;
            if (go != null) go.transform.root.gameObject.m_dontDestroyOnLoad = true;
            target.m_dontDestroyOnLoad = true;
        }

        internal static List<Object> AllLive()
        {
            List<Object> l_result = new List<Object>();
            lock (s_all)
            {
                s_all.RemoveAll(w => { Object o; return !w.TryGetTarget(out o) || o.m_destroyed; });
                foreach (WeakReference<Object> w in s_all) { Object o; if (w.TryGetTarget(out o)) l_result.Add(o); }
            }
            return l_result;
        }
        // Host.Reset: every object is gone, with no message.
        internal static void ForgetAll()
        {
            foreach (Object o in AllLive()) o.m_destroyed = true;
            s_pendingDestroy.Clear();
            GameObject.s_all.Clear();
            MonoBehaviour.s_all.Clear();
            Coroutine.s_all.Clear();
        }

        // Scene objects only when their game object is active, as in Unity.
        public static Object[] FindObjectsOfType(Type type)
        {
            return AllLive().Where(o =>
            {
                GameObject go = o is Component ? ((Component)o).gameObject : o as GameObject;
                return type.IsInstanceOfType(o) && (go != null ? go.activeInHierarchy : !(o is Component));
            }).ToArray();
        }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }

        // A copy of an asset, or of a whole game object with its children and scripts (their references inside the copy follow it).
        public static Object Instantiate(Object original)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            Component c = original as Component;
            GameObject go = c != null ? c.gameObject : original as GameObject;
            if (go == null)
            {
                Object l_copy = original.CloneObject();
                l_copy.name = original.name + "(Clone)";
                return l_copy;
            }
            Dictionary<Object, Object> l_map = new Dictionary<Object, Object>();
            GameObject l_root = go.CloneTree(null, l_map);
            l_root.name = go.name + "(Clone)";
            foreach (Object o in l_map.Values)
            {
                if (!(o is MonoBehaviour)) continue;
                for (Type t = o.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        Object v = f.GetValue(o) as Object; Object mapped;
                        if ((object)v != null && l_map.TryGetValue(v, out mapped)) f.SetValue(o, mapped);
                    }
            }
            if (l_root.activeSelf) GameObject.Propagate(l_root, true);
            return c != null ? l_map[c] : l_root;
        }
        internal Object CloneObject()
        {
            Object l_copy = (Object)MemberwiseClone();
            l_copy.m_dontDestroyOnLoad = false;
            lock (s_all) s_all.Add(new WeakReference<Object>(l_copy));
            return l_copy;
        }

        // Messages are methods found by name, private ones and those of base classes included, as Unity does.
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo FindMethod(Type p_type, string p_name)
        {
            (Type, string) key = (p_type, p_name);
            MethodInfo m;
            lock (s_methods)
            {
                if (s_methods.TryGetValue(key, out m)) return m;
                for (Type t = p_type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                         .Where(x => x.Name == p_name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                s_methods[key] = m;
            }
            return m;
        }
        // Calls the message; an exception is logged and the loop goes on, as in Unity.
        internal static bool Invoke(object p_target, string p_name, object p_value, bool p_hasValue, out object p_result)
        {
            p_result = null;
            MethodInfo m = FindMethod(p_target.GetType(), p_name);
            if (m == null) return false;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new object[] { p_hasValue || !ps[0].ParameterType.IsValueType ? p_value : Activator.CreateInstance(ps[0].ParameterType) };
            try { p_result = m.Invoke(p_target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogError(p_name + ": " + e.Message); }
            return true;
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_all = new List<GameObject>();
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        Transform m_transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            s_all.Add(this);
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get { return m_transform; } }
        /// <summary>
        /// This stub keeps any value, unlike Unity, which accepts only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy { get { return m_activeSelf && !m_destroyed && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy); } }
        public GameObject gameObject { get { return this; } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            bool l_was = activeInHierarchy;
            m_activeSelf = value;
            if (l_was != activeInHierarchy) Propagate(this, !l_was);
        }
        // Awake / OnEnable / OnDisable of every behaviour whose object changes of activeInHierarchy.
        internal static void Propagate(GameObject p_go, bool p_active)
        {
            foreach (Component c in p_go.m_components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b == null) continue;
                if (p_active) b.Activate(); else b.Deactivate(true);
            }
            foreach (Transform child in p_go.m_transform.m_children.ToArray())
                if (child.gameObject.m_activeSelf && !child.m_destroyed) Propagate(child.gameObject, p_active);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return m_transform;
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.m_gameObject = this;
            m_components.Add(c);
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null) { MonoBehaviour.s_all.Add(b); if (activeInHierarchy) b.Activate(); }
            return c;
        }

        public T GetComponent<T>() { return m_components.OfType<T>().FirstOrDefault(); }
        public Component GetComponent(Type type) { return m_components.FirstOrDefault(type.IsInstanceOfType); }
        public T[] GetComponents<T>() { return m_components.OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> l_result = new List<T>();
            Collect(this, includeInactive, l_result);
            return l_result.ToArray();
        }
        static void Collect<T>(GameObject p_go, bool p_includeInactive, List<T> p_result)
        {
            if (!p_includeInactive && !p_go.activeInHierarchy) return;
            p_result.AddRange(p_go.m_components.OfType<T>());
            foreach (Transform child in p_go.m_transform.m_children) Collect(child.gameObject, p_includeInactive, p_result);
        }
        public void SendMessage(string methodName) { SendMessage(methodName, null, false, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, true, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, false, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { SendMessage(methodName, value, true, options); }
        // To every script of an active object, enabled or not, as in Unity.
        void SendMessage(string p_name, object p_value, bool p_hasValue, SendMessageOptions p_options)
        {
            if (!activeInHierarchy) return;
            bool l_received = false;
            object l_ignored;
            foreach (Component c in m_components.ToArray())
                if (c is MonoBehaviour && c != null && Invoke(c, p_name, p_value, p_hasValue, out l_ignored)) l_received = true;
            if (!l_received && p_options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + p_name + " has no receiver!");
        }
        // Active objects only, by name or by a path of names ("a/b", "/root/b").
        public static GameObject Find(string name)
        {
            string[] l_parts = name.Trim('/').Split('/');
            foreach (GameObject go in s_all.ToArray())
            {
                if (go == null || !go.activeInHierarchy || go.name != l_parts[l_parts.Length - 1]) continue;
                Transform t = go.transform;
                int i = l_parts.Length - 2;
                for (; i >= 0 && t.parent != null && t.parent.name == l_parts[i]; i--) t = t.parent;
                if (i < 0 && (!name.StartsWith("/") || t.parent == null)) return go;
            }
            return null;
        }

        internal override void DestroyNow()
        {
            if (m_destroyed) return;
            foreach (Transform child in m_transform.m_children.ToArray()) child.gameObject.DestroyNow();
            bool l_active = activeInHierarchy;
            foreach (Component c in m_components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null && l_active) b.Deactivate(true);
                if (b != null && b.m_awoken) { object r; Invoke(b, "OnDestroy", null, false, out r); }
            }
            foreach (Component c in m_components) { c.m_destroyed = true; if (c is MonoBehaviour) MonoBehaviour.s_all.Remove((MonoBehaviour)c); }
            if (m_transform.parent != null) m_transform.parent.m_children.Remove(m_transform);
            m_destroyed = true;
            s_all.Remove(this);
        }

        internal GameObject CloneTree(Transform p_parent, Dictionary<Object, Object> p_map)
        {
            GameObject l_clone = new GameObject(name);
            p_map[this] = l_clone;
            p_map[m_transform] = l_clone.m_transform;
            l_clone.m_activeSelf = m_activeSelf;
            l_clone.layer = layer;
            l_clone.m_transform.m_parent = p_parent;
            if (p_parent != null) p_parent.m_children.Add(l_clone.m_transform);
            l_clone.m_transform.localPosition = m_transform.localPosition;
            l_clone.m_transform.localRotation = m_transform.localRotation;
            l_clone.m_transform.localScale = m_transform.localScale;
            foreach (Component c in m_components)
            {
                if (c is Transform) continue;
                Component l_copy = (Component)c.CloneObject();
                l_copy.m_gameObject = l_clone;
                l_clone.m_components.Add(l_copy);
                p_map[c] = l_copy;
                MonoBehaviour b = l_copy as MonoBehaviour;
                if (b != null) { b.m_awoken = b.m_started = false; MonoBehaviour.s_all.Add(b); }
            }
            foreach (Transform child in m_transform.m_children) child.gameObject.CloneTree(l_clone.m_transform, p_map);
            return l_clone;
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;
        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject == null ? null : m_gameObject.transform; } }
        public override string name { get { return m_gameObject == null ? base.name : m_gameObject.name; } set { if (m_gameObject != null) m_gameObject.name = value; else base.name = value; } }
        public Camera camera { get { return m_gameObject.camera; } }
        public Renderer renderer { get { return m_gameObject.renderer; } }
        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
        public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { m_gameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_gameObject.SendMessage(methodName, value, options); }

        internal override void DestroyNow()
        {
            if (m_destroyed || this is Transform) return;
            MonoBehaviour b = this as MonoBehaviour;
            if (b != null && m_gameObject != null)
            {
                if (m_gameObject.activeInHierarchy) b.Deactivate(true);
                object r;
                if (b.m_awoken) Invoke(b, "OnDestroy", null, false, out r);
                MonoBehaviour.s_all.Remove(b);
            }
            if (m_gameObject != null) m_gameObject.m_components.Remove(this);
            m_destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;
        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                MonoBehaviour b = this as MonoBehaviour;
                if (b == null || m_gameObject == null || !m_gameObject.activeInHierarchy || !b.m_awoken) return;
                object r;
                Invoke(b, value ? "OnEnable" : "OnDisable", null, false, out r);
            }
        }
        public bool isActiveAndEnabled { get { return m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal static readonly List<MonoBehaviour> s_all = new List<MonoBehaviour>();
        internal bool m_awoken, m_started;

        internal void Activate()
        {
            if (Host.s_building || !gameObject.activeInHierarchy) return;
            object r;
            if (!m_awoken)
            {
                m_awoken = true;
                Invoke(this, "Awake", null, false, out r);
                if (this == null || !gameObject.activeInHierarchy) return;
            }
            if (enabled) Invoke(this, "OnEnable", null, false, out r);
        }
        internal void Deactivate(bool p_stopCoroutines)
        {
            object r;
            if (m_awoken && enabled) Invoke(this, "OnDisable", null, false, out r);
            if (p_stopCoroutines) StopAllCoroutines();
        }
        // Called by the frame loop: Start once, before the first Update; an IEnumerator Start runs as a coroutine.
        internal void CallStart()
        {
            m_started = true;
            object l_result;
            if (Invoke(this, "Start", null, false, out l_result) && l_result is IEnumerator)
                StartCoroutine((IEnumerator)l_result);
        }
        internal bool CallMessage(string p_name)
        {
            object r;
            return FindMethod(GetType(), p_name) != null && Invoke(this, p_name, null, false, out r);
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null, false); }
        public Coroutine StartCoroutine(string methodName, object value) { return StartCoroutine(methodName, value, true); }
        Coroutine StartCoroutine(string p_name, object p_value, bool p_hasValue)
        {
            object l_result;
            if (!Invoke(this, p_name, p_value, p_hasValue, out l_result) || !(l_result is IEnumerator))
            {
                Debug.LogError("Coroutine '" + p_name + "' couldn't be started!");
                return null;
            }
            return StartCoroutine((IEnumerator)l_result, p_name);
        }
        Coroutine StartCoroutine(IEnumerator p_routine, string p_name)
        {
            if (p_routine == null) return null;
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, p_routine, p_name);
            Coroutine.s_all.Add(c);
            c.Step();
            return c;
        }
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in Coroutine.s_all.ToArray())
                if (c.m_owner == this && c.m_name == methodName) c.Stop();
        }
        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Coroutine.s_all.ToArray()) if (c.m_owner == this) c.Stop();
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        public Vector3 localPosition { get; set; } = Vector3.zero;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value, true); }
        }
        public void SetParent(Transform p_parent) { SetParent(p_parent, true); }
        public void SetParent(Transform p_parent, bool worldPositionStays)
        {
            if (p_parent == m_parent) return;
            for (Transform t = p_parent; t != null; t = t.m_parent) if (t == this) return;
            Vector3 l_pos = position; Quaternion l_rot = rotation; Vector3 l_scale = lossyScale;
            bool l_was = gameObject.activeInHierarchy;
            if (m_parent != null) m_parent.m_children.Remove(this);
            m_parent = p_parent;
            if (p_parent != null) p_parent.m_children.Add(this);
            if (worldPositionStays)
            {
                position = l_pos; rotation = l_rot;
                Vector3 ps = p_parent == null ? Vector3.one : p_parent.lossyScale;
                localScale = new Vector3(l_scale.x / ps.x, l_scale.y / ps.y, l_scale.z / ps.z);
            }
            if (l_was != gameObject.activeInHierarchy) GameObject.Propagate(gameObject, !l_was);
        }
        public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
        public int childCount { get { return m_children.Count; } }
        public Transform GetChild(int index) { return m_children[index]; }
        public IEnumerator GetEnumerator() { return m_children.ToList().GetEnumerator(); }
        public Transform Find(string p_name)
        {
            Transform t = this;
            foreach (string part in p_name.Split('/'))
            {
                t = t.m_children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 m = Matrix4x4.TRS(localPosition, localRotation, localScale);
                return m_parent == null ? m : m_parent.localToWorldMatrix * m;
            }
        }
        public Matrix4x4 worldToLocalMatrix { get { return Matrix4x4.Inverse(localToWorldMatrix); } }
        public Vector3 position
        {
            get { return m_parent == null ? localPosition : m_parent.localToWorldMatrix.MultiplyPoint3x4(localPosition); }
            set { localPosition = m_parent == null ? value : m_parent.worldToLocalMatrix.MultiplyPoint3x4(value); }
        }
        public Quaternion rotation
        {
            get { return m_parent == null ? localRotation : m_parent.rotation * localRotation; }
            set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }
        public Vector3 lossyScale { get { return m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale); } }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Vector3 TransformPoint(Vector3 p) { return localToWorldMatrix.MultiplyPoint3x4(p); }
        public Vector3 InverseTransformPoint(Vector3 p) { return worldToLocalMatrix.MultiplyPoint3x4(p); }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
        public void Translate(Vector3 translation, Space relativeTo)
        {
            position = position + (relativeTo == Space.Self ? TransformDirection(translation) : translation);
        }
        public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self); }
        public void Rotate(Vector3 eulerAngles) { Rotate(eulerAngles, Space.Self); }
        public void Rotate(Vector3 eulerAngles, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulerAngles);
            if (relativeTo == Space.Self) localRotation = localRotation * q;
            else rotation = q * rotation;
        }
    }
}
