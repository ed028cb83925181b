// Stand-in for UnityEngine.Resources: assets read from Assets/Resources. A ".asset" file is a
// ScriptableObject as JSON ({"$type": ..., fields}), a ".prefab" file a GameObject tree as JSON
// ({"name", "tag", "layer", "active", "transform": {...}, "components": [{"$type", fields}], "children": [...]}),
// any other file a TextAsset. Art that the code only references (sprites, clips, materials ...) is a
// named blank: a reference field holding a name that no file has.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        static string Root { get { return Path.Combine(Application.dataPath, "Resources"); } }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type type)
        {
            // Only the first file with that name is tried. If it does not fit the requested type,
            // the result is null, whereas Unity would pick a same-named asset of the requested
            // type.
            var file = FindFile(path);
            return file == null ? null : As(LoadFile(file, Relative(file)), type);
        }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static Object[] LoadAll(string path, Type type)
        {
            var dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new Object[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                .Where(f => !f.EndsWith(".meta"))
                .Select(f => As(LoadFile(f, Relative(f)), type)).Where(o => o != null).ToArray();
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Object.AllLoaded(typeof(T)).Cast<T>().ToArray(); }
        /// <summary>
        /// Nothing is unloaded: cached assets stay in s_Cache, and the returned operation is
        /// already finished.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return AsyncOperation.Done(); }

        static string Relative(string file)
        {
            var rel = Path.GetRelativePath(Root, file).Replace('\\', '/');
            return rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
        }

        // The name is matched ignoring case, as Unity's Resources paths are.
        static string FindFile(string path)
        {
            var full = Path.Combine(Root, path);
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            var name = Path.GetFileName(full);
            return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta") && string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
        }

        static Object As(Object asset, Type type)
        {
            if (asset == null || type.IsInstanceOfType(asset)) return asset;
            if (asset is GameObject go && (typeof(Component).IsAssignableFrom(type) || type.IsInterface)) return go.GetComponent(type);
            return null;
        }

        static Object LoadFile(string file, string path)
        {
            if (s_Cache.TryGetValue(path, out var cached) && cached) return cached;
            string name = Path.GetFileNameWithoutExtension(file);
            string ext = Path.GetExtension(file);
            if (ext == ".asset")
            {
                var data = JObject.Parse(File.ReadAllText(file));
                var so = (ScriptableObject)SerializedData.New(SerializedData.FindType((string)data["$type"]));
                so.name = name;
                s_Cache[path] = so;
                SerializedData.Populate(so, data, (t, type) => Reference(t, type, null));
                so.RunCreated();
                return so;
            }
            if (ext == ".prefab")
            {
                var data = JObject.Parse(File.ReadAllText(file));
                var parts = new List<(JObject, GameObject)>();
                var root = BuildShape(data, null, parts);
                root.name = (string)data["name"] ?? name;
                s_Cache[path] = root;
                foreach (var (json, go) in parts) FillComponents(json, go, root);
                return root;
            }
            var text = new TextAsset(File.ReadAllBytes(file)) { name = name };
            s_Cache[path] = text;
            return text;
        }

        // Prefabs live outside every scene: their components get no Awake or Update until instantiated.
        static GameObject BuildShape(JObject data, Transform parent, List<(JObject, GameObject)> parts)
        {
            var comps = (JArray)data["components"] ?? new JArray();
            bool rect = comps.Any(c => (string)c["$type"] == "UnityEngine.RectTransform") || data["rect"]?.Value<bool>() == true;
            var go = new GameObject((string)data["name"] ?? "GameObject", null, rect);
            go.tag = (string)data["tag"] ?? "Untagged";
            go.layer = (int?)data["layer"] ?? 0;
            go.m_ActiveSelf = (bool?)data["active"] ?? true;
            if (parent != null) { go.transform.m_Parent = parent; parent.m_Children.Add(go.transform); }
            foreach (JObject c in comps)
            {
                var type = SerializedData.FindType((string)c["$type"]);
                if (!typeof(Transform).IsAssignableFrom(type)) PlayerLoop.s_Behaviours.Remove(go.AttachComponent(type) as MonoBehaviour);
            }
            parts.Add((data, go));
            foreach (JObject child in (JArray)data["children"] ?? new JArray()) BuildShape(child, go.transform, parts);
            return go;
        }

        static void FillComponents(JObject data, GameObject go, GameObject root)
        {
            if (data["transform"] is JObject t) SetTransform(go.transform, t);
            var list = go.m_Components.Where(c => !(c is Transform)).ToList();
            int i = 0;
            foreach (JObject c in (JArray)data["components"] ?? new JArray())
            {
                if (typeof(Transform).IsAssignableFrom(SerializedData.FindType((string)c["$type"]))) { SetTransform(go.transform, c); continue; }
                SerializedData.Populate(list[i++], c, (tok, type) => Reference(tok, type, root));
            }
        }

        static void SetTransform(Transform t, JObject data)
        {
            foreach (var p in data.Properties().Where(p => !p.Name.StartsWith("$")))
            {
                var prop = t.GetType().GetProperty(p.Name);
                prop.SetValue(t, SerializedData.Read(p.Value, prop.PropertyType, null, null));
            }
        }

        // A reference in asset data: {"$local": "Child/Path"} inside a prefab, an inline sub-asset
        // {"$type": ..., fields}, else a Resources path, else a named blank of an art type.
        static Object Reference(JToken token, Type type, GameObject root)
        {
            if (token is JObject o && o["$local"] != null)
            {
                string p = (string)o["$local"];
                var t = p == "" ? root.transform : root.transform.Find(p);
                if (t == null) throw new FormatException("No child '" + p + "' in prefab " + root.name);
                return As(t.gameObject, type) ?? (type == typeof(Transform) ? t : null);
            }
            // An inline {"$type": ...} object is a sub-asset kept inside its asset (as a node canvas keeps its nodes).
            if (token is JObject sub && sub["$type"] != null)
            {
                var so = (Object)SerializedData.New(SerializedData.FindType((string)sub["$type"]));
                so.name = so.GetType().Name;
                SerializedData.Populate(so, sub, (t, ty) => Reference(t, ty, root));
                (so as ScriptableObject)?.RunCreated();
                return As(so, type);
            }
            string path = (string)token;
            var file = FindFile(path);
            if (file != null) return As(LoadFile(file, Relative(file)), type);
            if (typeof(ScriptableObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
                throw new FormatException("No asset '" + path + "' in Resources for a " + type.Name);
            return Blank(type == typeof(Object) ? typeof(Sprite) : type, path);
        }

        static Object Blank(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            if (s_Cache.TryGetValue(key, out var b) && b) return b;
            var o = (Object)SerializedData.New(type);
            o.name = name;
            return s_Cache[key] = o;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        public float progress { get; internal set; }
        public bool isDone { get { return m_Done; } }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        /// <summary>
        /// A handler added after Finish is never called here. Unity calls it at once when the
        /// operation is already done. The operation from UnloadUnusedAssets is finished before
        /// anyone can subscribe, so its handlers never run.
        /// </summary>
        public event Action<AsyncOperation> completed;

        internal void Finish()
        {
            progress = 1f;
            m_Done = true;
            completed?.Invoke(this);
        }
        internal static AsyncOperation Done() { var op = new AsyncOperation(); op.Finish(); return op; }
    }
}
