// Stand-in for UnityEngine.GameObject: components, hierarchy activation, tags, messages and tree cloning.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal SceneData m_Scene;
        Transform m_Transform;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_Scene = SceneManager.CreationScene;
            bool rect = components != null && components.Contains(typeof(RectTransform));
            m_Transform = (Transform)AttachComponent(rect ? typeof(RectTransform) : typeof(Transform));
            if (m_Scene != null) m_Scene.roots.Add(this);
            if (components != null)
                foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        internal GameObject(string name, SceneData scene, bool rect)
        {
            this.name = name;
            m_Scene = scene;
            m_Transform = (Transform)AttachComponent(rect ? typeof(RectTransform) : typeof(Transform));
            if (m_Scene != null) m_Scene.roots.Add(this);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public Scene scene { get { return new Scene(m_Scene); } }
        internal bool IsInScene { get { return m_Scene != null; } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get { return m_ActiveSelf && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (was != now && IsInScene) PlayerLoop.ActivationChanged(this, now);
        }

        public bool CompareTag(string t) { return tag == t; }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && !(m_Transform is RectTransform))
            {
                var rt = (RectTransform)SerializedData.New(typeof(RectTransform));
                rt.m_GameObject = this;
                rt.CopyFrom(m_Transform);
                rt.m_Parent = m_Transform.m_Parent;
                m_Components[0] = rt;
                foreach (Transform child in m_Transform.m_Children.ToList()) child.m_Parent = rt;
                rt.m_Children.AddRange(m_Transform.m_Children);
                if (m_Transform.m_Parent != null) m_Transform.m_Parent.m_Children[m_Transform.m_Parent.m_Children.IndexOf(m_Transform)] = rt;
                m_Transform.m_Destroyed = true;
                m_Transform = rt;
                return rt;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rtype in new[] { req.m_Type0, req.m_Type1 })
                    if (rtype != null && GetComponent(rtype) == null) AddComponent(rtype);
            var c = AttachComponent(type);
            PlayerLoop.ComponentAdded(c);
            return c;
        }

        internal Component AttachComponent(Type type)
        {
            var c = (Component)SerializedData.New(type);
            c.m_GameObject = this;
            m_Components.Add(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return m_Components.FirstOrDefault(c => !c.m_Destroyed && type.IsInstanceOfType(c)); }
        public T[] GetComponents<T>() { return Comps(typeof(T)).Cast<T>().ToArray(); }
        internal IEnumerable<Component> Comps(Type type) { return m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Tree(includeInactive).SelectMany(g => g.Comps(typeof(T))).Cast<T>().ToArray(); }
        public T GetComponentInParent<T>() { return GetComponentsInParent<T>(false).FirstOrDefault(); }
        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            var list = new List<T>();
            for (var t = m_Transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.Comps(typeof(T)).Cast<T>());
            return list.ToArray();
        }

        // Depth-first: this object, then its children in order.
        internal IEnumerable<GameObject> Tree(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var child in m_Transform.m_Children.ToList())
                foreach (var g in child.gameObject.Tree(includeInactive)) yield return g;
        }

        // ---- messages ----
        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (var c in m_Components.OfType<MonoBehaviour>().ToList())
                received |= PlayerLoop.Message(c, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            // The options argument is ignored and each object is sent DontRequireReceiver, so no
            // error is logged when nothing in the tree receives the message, unlike Unity with
            // RequireReceiver.
            foreach (var g in Tree(false)) g.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }

        // ---- find ----
        static IEnumerable<GameObject> ActiveInScenes()
        {
            return s_Live.OfType<GameObject>().Where(g => !g.m_Destroyed && g.IsInScene && g.activeInHierarchy);
        }
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                var root = ActiveInScenes().FirstOrDefault(g => g.transform.parent == null && g.name == parts[0]);
                var t = root == null ? null : root.transform.Find(parts[1]);
                return t == null ? null : t.gameObject;
            }
            return ActiveInScenes().FirstOrDefault(g => g.name == name);
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        /// <summary>
        /// A tag that is not defined just matches nothing and gives null in this stub, unlike
        /// Unity, which throws for a tag missing from its tag list.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) { return ActiveInScenes().FirstOrDefault(g => g.tag == tag); }

        // ---- scenes and destruction ----
        internal void MoveToScene(SceneData scene)
        {
            foreach (var g in Tree(true)) g.m_Scene = scene;
            if (m_Transform.parent != null) return;
            foreach (var s in SceneManager.s_Scenes) s.roots.Remove(this);
            SceneManager.s_DontDestroy.roots.Remove(this);
            if (scene != null) scene.roots.Add(this);
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            if (activeInHierarchy && IsInScene) PlayerLoop.ActivationChanged(this, false);
            foreach (var child in m_Transform.m_Children.ToList()) child.gameObject.DestroyNow();
            foreach (var c in m_Components.ToList()) if (c != m_Transform) c.DestroyNow();
            if (m_Transform.m_Parent != null) m_Transform.m_Parent.m_Children.Remove(m_Transform);
            if (m_Scene != null) m_Scene.roots.Remove(this);
            base.DestroyNow();
            m_Transform.DestroyNow();
        }

        // Copies a GameObject tree with its components' serialized fields; references inside the tree
        // point at the copies. Awake/OnEnable run once the whole copy is built.
        internal static GameObject CloneTree(GameObject src, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            var map = new Dictionary<Object, Object>();
            SceneData scene = parent != null ? parent.gameObject.m_Scene : SceneManager.CreationScene;
            var root = CloneShape(src, scene, map);
            foreach (var g in root.Tree(true)) g.m_Scene = scene;
            root.name = src.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component sc && !(sc is Transform))
                    SerializedData.CopySerializedFields(sc, pair.Value, map);
            if (parent != null) root.transform.SetParent(parent, worldPositionStays);
            if (position.HasValue) root.transform.position = position.Value;
            if (rotation.HasValue) root.transform.rotation = rotation.Value;
            if (scene != null) PlayerLoop.Awaken(root);
            return root;
        }

        static GameObject CloneShape(GameObject src, SceneData scene, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, scene, src.transform is RectTransform);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            go.hideFlags = src.hideFlags;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.CopyFrom(src.transform);
            foreach (var c in src.m_Components)
                if (!(c is Transform) && !c.m_Destroyed) map[c] = go.AttachComponent(c.GetType());
            foreach (var child in src.transform.m_Children)
            {
                var cc = CloneShape(child.gameObject, null, map);
                cc.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(cc.transform);
            }
            return go;
        }
    }
}
