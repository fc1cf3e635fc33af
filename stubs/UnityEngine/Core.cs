// Stand-in for Unity's object model: Object (null semantics, Instantiate, Destroy), GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject, and the Instantiate copier.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum Space { World, Self }

    public class Object
    {
        static int s_NextId;
        [NonSerialized] internal int m_InstanceID = ++s_NextId;
        [NonSerialized] internal bool m_Destroyed;
        [NonSerialized] internal string m_Name = "";
        public virtual string name { get => m_Name; set => m_Name = value; }
        public int GetInstanceID() => m_InstanceID;
        internal static bool Alive(Object o) => (object)o != null && !o.m_Destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = !Alive(a), bn = !Alive(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && !Alive(this);
        public override int GetHashCode() => m_InstanceID;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Clone(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, true, position, rotation);
        public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, parent, false, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, null, true, position, rotation);
        internal Object CloneShallow() { var o = (Object)MemberwiseClone(); o.m_InstanceID = ++s_NextId; o.m_Name = m_Name + "(Clone)"; return o; }

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (Alive(obj)) PlayerLoopRunner.QueueDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) => PlayerLoopRunner.DestroyNow(obj);
        /// <summary>
        /// allowDestroyingAssets is ignored here. In Unity, destroying an asset without passing
        /// true raises an error.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => PlayerLoopRunner.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // Here a child object marks its root to survive loads. Unity applies this only to root
            // objects and logs a warning for a child.
            if (go != null) go.transform.root.gameObject.m_DontDestroy = true;
        }
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        public static Object[] FindObjectsOfType(Type type)
        {
            var res = new List<Object>();
            foreach (var go in GameObject.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) res.Add(go);
                foreach (var c in go.m_Components) if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) res.Add(c);
            }
            return res.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_All = new List<GameObject>();
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true, m_DontDestroy, m_IsAsset;
        // blank stand-in for a prefab with no file: children and components are made on first ask
        internal bool m_Placeholder;
        internal int m_SceneHandle;
        public string tag = "Untagged";
        public int layer;
        public bool isStatic;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { m_Components.Add(Transform.Create(typeof(Transform), this)); }
        public GameObject(string name, params Type[] components) : this(name) { foreach (var t in components) AddComponent(t); }
        internal GameObject(string name, bool asset)
        {
            m_Name = name; m_IsAsset = asset; m_SceneHandle = SceneManagement.SceneManager.s_Active.handle;
            if (!asset) s_All.Add(this);
        }
        internal static GameObject CreatePlaceholder(string name, bool asset)
        {
            var go = new GameObject(name, asset) { m_Placeholder = true };
            go.m_Components.Add(Transform.Create(typeof(RectTransform), go));
            return go;
        }
        internal static IEnumerable<GameObject> LiveObjects() => s_All.Where(g => !g.m_Destroyed).ToArray();

        public GameObject gameObject => this;
        public Transform transform => (Transform)m_Components[0];
        public SceneManagement.Scene scene => new SceneManagement.Scene(m_SceneHandle);
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy { get { for (var t = transform; t != null; t = t.m_Parent) if (!t.gameObject.m_ActiveSelf) return false; return true; } }
        /// <summary>
        /// Any string compares here. Unity reports an error for a tag that is not defined in the
        /// tag manager.
        /// </summary>
        public bool CompareTag(string t) => tag == t;
        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy; m_ActiveSelf = value;
            PlayerLoopRunner.HierarchyActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) => AddComponent(type, false);
        Component AddComponent(Type type, bool made)
        {
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 }) if (t != null && GetComponent(t) == null) AddComponent(t);
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform)) transform.ReplaceWith(Transform.Create(type, this));
                return transform;
            }
            var c = Component.Create(type, this);
            m_Components.Add(c);
            if (made && c is MonoBehaviour && type.Assembly != typeof(Object).Assembly) MakeReferences(c);
            if (!m_IsAsset && activeInHierarchy && c is MonoBehaviour mb) PlayerLoopRunner.Activate(mb);
            return c;
        }
        // a behaviour made on a placeholder gets its unset serialized references to objects or engine components as made children named after the field, as the missing prefab has them set
        void MakeReferences(Component c)
        {
            for (var t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && f.GetValue(c) == null
                        && (f.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(f.FieldType) && f.FieldType.Assembly == typeof(Object).Assembly && !f.FieldType.IsAbstract))
                    {
                        var child = transform.Find(f.Name).gameObject;
                        f.SetValue(c, f.FieldType == typeof(GameObject) ? child : child.GetComponent(f.FieldType));
                    }
        }

        bool MakeOnAsk(Type t) => m_Placeholder && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters;
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components) if (type.IsInstanceOfType(c)) return c;
            // On a placeholder object, a missing concrete component is created on request. Unity
            // returns null.
            return MakeOnAsk(type) ? AddComponent(type, true) : null;
        }
        public T[] GetComponents<T>() => m_Components.OfType<T>().ToArray();
        public Component[] GetComponents(Type type) => m_Components.Where(type.IsInstanceOfType).ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(m_Components.OfType<T>()); }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return null;
            foreach (var c in m_Components) if (type.IsInstanceOfType(c)) return c;
            foreach (var ch in transform.m_Children.ToArray()) { var r = ch.gameObject.GetComponentInChildren(type, includeInactive); if (r != null) return r; }
            return null;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); Collect(l, includeInactive); return l.ToArray(); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); Collect(result, includeInactive); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => GetComponentsInChildren<Component>(includeInactive).Where(type.IsInstanceOfType).ToArray();
        void Collect<T>(List<T> l, bool inactive)
        {
            if (!inactive && !m_ActiveSelf) return;
            l.AddRange(m_Components.OfType<T>());
            foreach (var ch in transform.m_Children) ch.gameObject.Collect(l, inactive);
        }
        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
        /// <summary>
        /// Inactive objects are searched too. Unity's GetComponentInParent without includeInactive
        /// skips components on inactive objects.
        /// </summary>
        public Component GetComponentInParent(Type type)
        {
            for (var t = transform; t != null; t = t.m_Parent) { var c = t.gameObject.m_Components.FirstOrDefault(type.IsInstanceOfType); if (c != null) return c; }
            return null;
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            // options is ignored, so nothing is reported when no behaviour has the method. Unity
            // logs an error in that case under RequireReceiver.
            foreach (var c in m_Components.OfType<MonoBehaviour>().ToArray()) PlayerLoopRunner.CallByName(c, methodName, value);
        }
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (var r in LiveObjects()) if (r.transform.m_Parent == null && r.name == parts[0] && r.m_ActiveSelf)
                { var t = parts.Length > 1 ? r.transform.Find(parts[1]) : r.transform; if (t != null && t.gameObject.activeInHierarchy) return t.gameObject; }
                return null;
            }
            return LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        public static GameObject FindGameObjectWithTag(string tag) => LiveObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;
        internal static Component Create(Type type, GameObject go)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go; return c;
        }
        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.transform;
        public override string name { get => m_GameObject.name; set => m_GameObject.name = value; }
        public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }
        public bool CompareTag(string t) => m_GameObject.tag == t;
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => m_GameObject.GetComponents(results);
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) => m_GameObject.GetComponentsInChildren(includeInactive, result);
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && !m_GameObject.m_IsAsset && m_GameObject.activeInHierarchy)
                { if (value) PlayerLoopRunner.Activate(mb); else PlayerLoopRunner.Deactivate(mb); }
                if (value && this is Collider collider) Physics.Rejoin(collider);
            }
        }
        public bool isActiveAndEnabled => m_Enabled && m_GameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_Awoken, m_Started, m_OnEnabled;
        public bool useGUILayout { get; set; }
        public Coroutine StartCoroutine(IEnumerator routine) => PlayerLoopRunner.StartCoroutine(this, routine);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine((IEnumerator)PlayerLoopRunner.CallByName(this, methodName, null));
        public void StopCoroutine(Coroutine routine) => PlayerLoopRunner.StopCoroutines(this, c => c == routine);
        public void StopCoroutine(IEnumerator routine) => PlayerLoopRunner.StopCoroutines(this, c => c.m_Routine == routine);
        public void StopAllCoroutines() => PlayerLoopRunner.StopCoroutines(this, c => true);
        public void Invoke(string methodName, float time) => PlayerLoopRunner.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => PlayerLoopRunner.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => PlayerLoopRunner.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => PlayerLoopRunner.CancelInvoke(this, methodName);
        public bool IsInvoking(string methodName) => PlayerLoopRunner.IsInvoking(this, methodName);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.m_Name = ""; PlayerLoopRunner.CallByName(so, "Awake", null); PlayerLoopRunner.CallByName(so, "OnEnable", null);
            return so;
        }
    }

    // Instantiate: deep copy of a GameObject hierarchy and its components, remapping references inside the copy
    internal static class Cloner
    {
        static readonly object Skip = new object();

        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var root = original as GameObject ?? (original as Component)?.gameObject;
            if (root == null) return original.CloneShallow();
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var copy = CloneTree(root, map);
            foreach (var kv in map.ToArray()) if (kv.Key is Component) CopyFields(kv.Key, kv.Value, map, 0, true);
            copy.m_Name = root.name + "(Clone)";
            if (parent != null) copy.transform.Attach(parent, worldStays);
            if (pos.HasValue) { copy.transform.position = pos.Value; copy.transform.rotation = rot.Value; }
            if (copy.activeInHierarchy) PlayerLoopRunner.ActivateTree(copy);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var dst = new GameObject(src.name, false) { m_ActiveSelf = src.m_ActiveSelf, tag = src.tag, layer = src.layer, m_Placeholder = src.m_Placeholder };
            map[src] = dst;
            foreach (var c in src.m_Components)
            {
                var n = c is Transform ? Transform.Create(c.GetType(), dst) : Component.Create(c.GetType(), dst);
                dst.m_Components.Add(n); map[c] = n;
            }
            foreach (var ch in src.transform.m_Children)
            {
                var cd = CloneTree(ch.gameObject, map);
                cd.transform.m_Parent = dst.transform; dst.transform.m_Children.Add(cd.transform);
            }
            return dst;
        }

        static bool IsEngine(Type t) => t.Assembly == typeof(Object).Assembly;

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth, bool isComponent)
        {
            for (var t = src.GetType(); t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly) continue;
                    bool engine = IsEngine(t);
                    if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    var v = CloneValue(f.GetValue(src), f.FieldType, map, depth, engine);
                    if (v != Skip) f.SetValue(dst, v);
                }
        }

        static object CloneValue(object v, Type ft, Dictionary<object, object> map, int depth, bool engine)
        {
            if (v == null) return ft.IsValueType ? Skip : null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var vt = v.GetType();
            if (vt.IsPrimitive || vt.IsEnum || v is string || v is decimal) return v;
            if (vt.IsValueType) return IsEngine(vt) || engine || vt.IsDefined(typeof(SerializableAttribute), false) ? v : Skip;
            // A UnityEvent becomes a new empty event, so its listeners are lost, including the
            // persistent ones that Unity's Instantiate copies.
            if (v is Events.UnityEventBase) return Activator.CreateInstance(vt);
            if (depth > 7 || v is Delegate) return engine ? v : Skip;
            if (v is Array a)
            {
                var et = vt.GetElementType(); var na = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) { var e = CloneValue(a.GetValue(i), et, map, depth + 1, engine); if (e != Skip) na.SetValue(e, i); }
                return na;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = vt.GetGenericArguments()[0]; var nl = (IList)Activator.CreateInstance(vt);
                foreach (var x in (IList)v) { var e = CloneValue(x, et, map, depth + 1, engine); nl.Add(e == Skip ? null : e); }
                return nl;
            }
            if (vt.IsDefined(typeof(SerializableAttribute), false) && !vt.IsGenericType && vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                var n = Activator.CreateInstance(vt, true); CopyFields(v, n, map, depth + 1, false); return n;
            }
            return engine ? v : Skip;
        }
    }

    // attributes the game's fields and classes carry; the stand-in only reads SerializeField and RequireComponent
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; public int order; }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type t) { m_Type0 = t; }
        public RequireComponent(Type t, Type t2) { m_Type0 = t; m_Type1 = t2; }
        public RequireComponent(Type t, Type t2, Type t3) { m_Type0 = t; m_Type1 = t2; m_Type2 = t3; }
    }
}
