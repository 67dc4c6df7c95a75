// Stand-in for UnityEngine's JsonUtility (Unity's serializer field rules on Newtonsoft.Json) and PlayerPrefs (a JSON file under Application.persistentDataPath).
#pragma warning disable SYSLIB0050 // IsSerializable / IsNotSerialized: Unity's own serializer rules
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return UnityJson.ToJson(obj, prettyPrint);
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            return UnityJson.FromJson(json, type);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonConvert.PopulateObject(json, objectToOverwrite, UnityJson.Settings);
        }
    }

    // the serializer behind JsonUtility, also used by the ES3 stand-in
    internal static class UnityJson
    {
        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            ReferenceLoopHandling = ReferenceLoopHandling.Error,
        };

        internal static readonly JsonSerializer Serializer = JsonSerializer.Create(Settings);

        internal static string ToJson(object obj, bool prettyPrint)
        {
            return JsonConvert.SerializeObject(obj, obj.GetType(), prettyPrint ? Formatting.Indented : Formatting.None, Settings);
        }

        internal static object FromJson(string json, Type type)
        {
            return JsonConvert.DeserializeObject(json, type, Settings);
        }

        internal static JToken ToToken(object obj) { return obj == null ? JValue.CreateNull() : JToken.FromObject(obj, Serializer); }

        internal static object FromToken(JToken token, Type type) { return token.ToObject(type, Serializer); }
    }

    // public fields and [SerializeField] fields of the types Unity serializes; no properties
    internal sealed class UnityContractResolver : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            List<MemberInfo> list = new List<MemberInfo>();
            HashSet<string> names = new HashSet<string>();
            for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                    if (!Instantiation.IsUnitySerializable(f.FieldType)) continue;
                    if (names.Add(f.Name)) list.Add(f);
                }
            }
            return list;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty p = base.CreateProperty(member, memberSerialization);
            p.Readable = true;
            p.Writable = true;
            return p;
        }

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            JsonObjectContract c = base.CreateObjectContract(objectType);
            if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
            {
                c.OnSerializingCallbacks.Add((o, ctx) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                c.OnDeserializedCallbacks.Add((o, ctx) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
            }
            if (c.DefaultCreator == null && !objectType.IsAbstract && !objectType.IsInterface)
            {
                c.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                c.DefaultCreatorNonPublic = false;
            }
            return c;
        }
    }

    public static class PlayerPrefs
    {
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static JObject Read()
        {
            string path = FilePath;
            if (!File.Exists(path)) return new JObject();
            try
            {
                return JObject.Parse(File.ReadAllText(path));
            }
            catch (JsonException)
            {
                return new JObject();
            }
        }

        static void Write(JObject prefs) { File.WriteAllText(FilePath, prefs.ToString(Formatting.Indented)); }

        /// <summary>
        /// Unlike Unity, which holds prefs in memory and writes them on Save or on quit, this stub
        /// has no cache. Each Set reads the whole file and writes it back, and each Get reads the
        /// file again. A file that fails to parse is treated as empty, so the next Set replaces it
        /// with only that key.
        /// </summary>
        static void Set(string key, JToken value)
        {
            JObject prefs = Read();
            prefs[key] = value;
            Write(prefs);
        }

        public static void SetString(string key, string value) { Set(key, new JValue(value)); }
        public static void SetInt(string key, int value) { Set(key, new JValue(value)); }
        public static void SetFloat(string key, float value) { Set(key, new JValue(value)); }

        public static string GetString(string key) { return GetString(key, ""); }

        public static string GetString(string key, string defaultValue)
        {
            JToken v = Read()[key];
            return v != null && v.Type == JTokenType.String ? (string)v : defaultValue;
        }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            JToken v = Read()[key];
            return v != null && v.Type == JTokenType.Integer ? (int)v : defaultValue;
        }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }

        public static float GetFloat(string key, float defaultValue)
        {
            JToken v = Read()[key];
            return v != null && (v.Type == JTokenType.Float || v.Type == JTokenType.Integer) ? (float)v : defaultValue;
        }

        public static bool HasKey(string key) { return Read()[key] != null; }

        public static void DeleteKey(string key)
        {
            JObject prefs = Read();
            if (prefs.Remove(key)) Write(prefs);
        }

        public static void DeleteAll()
        {
            if (File.Exists(FilePath)) File.Delete(FilePath);
        }

        // every Set is written at once; Save has nothing left to write
        public static void Save() { }
    }
}
