// Stand-in for Unity's serialization: which fields are serialized, the field copy behind Instantiate,
// asset data read from JSON, and JsonUtility (handed on to Newtonsoft.Json with Unity's rules).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    internal static class SerializedData
    {
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static Dictionary<string, Type> s_Types;

        internal static object New(Type type)
        {
            if (type.IsAbstract) throw new ArgumentException("Cannot create an instance of abstract " + type);
            var obj = Make(type);
            if (obj is Object) FillNulls(obj, 0);
            return obj;
        }

        // Like Unity, a serializable class without a parameterless constructor is made without one.
        static object Make(Type type)
        {
            return type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
        }

        // Unity's serializer never leaves a serialized string, list, array or plain serializable
        // object null on a component or asset it creates.
        static void FillNulls(object obj, int depth)
        {
            if (depth > 7) return;
            foreach (var f in Fields(obj.GetType()))
            {
                var t = f.FieldType;
                if (f.GetValue(obj) != null || typeof(Object).IsAssignableFrom(t) || t.IsValueType) continue;
                object v = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0)
                    : t.IsAbstract ? null : Make(t);
                if (v != null && !t.IsArray && !(v is IList) && !(v is string)) FillNulls(v, depth + 1);
                f.SetValue(obj, v);
            }
        }

        internal static Type FindType(string name)
        {
            if (s_Types == null)
            {
                s_Types = new Dictionary<string, Type>();
                foreach (var t in typeof(SerializedData).Assembly.GetTypes())
                {
                    s_Types[t.FullName] = t;
                    if (!s_Types.ContainsKey(t.Name)) s_Types[t.Name] = t;
                }
            }
            return s_Types.TryGetValue(name, out var type) ? type : throw new ArgumentException("Unknown type " + name);
        }

        // Unity's rule: public or [SerializeField] instance fields, not [NonSerialized], readonly or const;
        // Unity's own value types keep all their fields.
        internal static FieldInfo[] Fields(Type type)
        {
            if (s_Fields.TryGetValue(type, out var f)) return f;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                foreach (var fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (fi.IsInitOnly || fi.IsNotSerialized || fi.Name.Contains("k__BackingField") && !fi.IsDefined(typeof(SerializeField), false)) continue;
                    bool own = type.IsValueType && type.Namespace == "UnityEngine";
                    if (own || fi.IsPublic || fi.IsDefined(typeof(SerializeField), false) || fi.IsDefined(typeof(JsonPropertyAttribute), false))
                        if (IsSerializableType(fi.FieldType)) list.Add(fi);
                }
            return s_Fields[type] = list.ToArray();
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Nested containers such as List<int[]> or int[][] pass this check, though Unity does
            // not serialize them.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsInterface || typeof(Delegate).IsAssignableFrom(t) || t.IsGenericTypeDefinition) return false;
            if (t.IsValueType && t.Namespace == "UnityEngine") return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !(t.IsGenericType && t.Namespace == "System.Collections.Generic");
        }

        // ---- Instantiate's copy ----
        internal static void CopySerializedFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in Fields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map));
        }

        static object CopyValue(object v, Type declared, Dictionary<Object, Object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map != null && map.TryGetValue(o, out var m) ? m : (o ? o : null);
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (v is Array a)
            {
                var copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), t.GetElementType(), map), i);
                return copy;
            }
            if (v is IList list && t.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(t);
                var et = t.GetGenericArguments()[0];
                foreach (var item in list) copy.Add(CopyValue(item, et, map));
                return copy;
            }
            if (t.IsValueType && Fields(t).All(f => f.FieldType.IsValueType)) return v;
            var dst = New(t);
            CopySerializedFields(v, dst, map);
            return dst;
        }

        // ---- asset data: JSON into serialized fields ----
        // A reference field takes a string: a Resources path for assets and prefabs, or a name for art
        // (sprites, clips, materials ... are named blanks); or {"$local": "Child/Path"} inside a prefab.
        internal static void Populate(object target, JObject data, Func<JToken, Type, Object> resolve)
        {
            var fields = Fields(target.GetType());
            foreach (var p in data.Properties())
            {
                if (p.Name.StartsWith("$")) continue;
                var f = fields.FirstOrDefault(x => x.Name == p.Name || FormerName(x) == p.Name);
                // A key that names no serialized field throws here. Unity's loader skips stored
                // data for fields that no longer exist.
                if (f == null) throw new FormatException("No serialized field '" + p.Name + "' on " + target.GetType());
                f.SetValue(target, Read(p.Value, f.FieldType, f.GetValue(target), resolve));
            }
        }

        static string FormerName(FieldInfo f)
        {
            var a = f.GetCustomAttribute<UnityEngine.Serialization.FormerlySerializedAsAttribute>();
            return a?.oldName;
        }

        internal static object Read(JToken token, Type type, object existing, Func<JToken, Type, Object> resolve)
        {
            if (token.Type == JTokenType.Null) return null;
            if (typeof(Object).IsAssignableFrom(type)) return resolve(token, type);
            if (type.IsEnum && token.Type == JTokenType.String) return Enum.Parse(type, (string)token);
            if (type.IsPrimitive || type.IsEnum || type == typeof(string)) return token.ToObject(type);
            if (type.IsArray)
            {
                var items = (JArray)token;
                var arr = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++) arr.SetValue(Read(items[i], type.GetElementType(), null, resolve), i);
                return arr;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (JArray)token) list.Add(Read(item, type.GetGenericArguments()[0], null, resolve));
                return list;
            }
            if (token is JObject obj)
            {
                var target = existing ?? New(type);
                Populate(target, obj, resolve);
                return target;
            }
            return token.ToObject(type);
        }

        // ---- JsonUtility ----
        internal static readonly JsonSerializerSettings s_Json = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        };

        class UnityContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                // Fields holding UnityEngine.Object references are left out of the JSON entirely.
                // Unity's JsonUtility writes them as an instance ID.
                return Fields(objectType).Where(f => !typeof(Object).IsAssignableFrom(f.FieldType)).Cast<MemberInfo>().ToList();
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, SerializedData.s_Json);
        }
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            var obj = SerializedData.New(type);
            JsonConvert.PopulateObject(json, obj, SerializedData.s_Json);
            return obj;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            JsonConvert.PopulateObject(json, objectToOverwrite, SerializedData.s_Json);
        }
    }
}
