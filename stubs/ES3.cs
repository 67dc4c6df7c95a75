// Stand-in for Easy Save 3 (ES3): keys saved as JSON per file under Application.persistentDataPath, with JsonUtility's field rules.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;

public static class ES3
{
    const string DefaultFile = "SaveFile.es3";

    static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
    {
        ContractResolver = new ES3ContractResolver(),
        ObjectCreationHandling = UnityJson.Settings.ObjectCreationHandling,
        MissingMemberHandling = UnityJson.Settings.MissingMemberHandling,
        ConstructorHandling = UnityJson.Settings.ConstructorHandling,
        ReferenceLoopHandling = UnityJson.Settings.ReferenceLoopHandling,
    });

    public static void Save<T>(string key, T value)
    {
        Save(key, value, DefaultFile);
    }

    public static void Save<T>(string key, T value, string filePath)
    {
        JObject file = ReadFile(filePath) ?? new JObject();
        // Each key's JSON is stored bare under the key. Easy Save instead wraps each key as an
        // object holding a "__type" entry and a "value" entry.
        file[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value, serializer);
        File.WriteAllText(FullPath(filePath), file.ToString(Formatting.Indented));
    }

    public static T Load<T>(string key, T defaultValue)
    {
        JObject file = ReadFile(DefaultFile);
        JToken token;
        if (file == null || !file.TryGetValue(key, out token))
            return defaultValue;
        return token.ToObject<T>(serializer);
    }

    public static T Load<T>(string key, string filePath)
    {
        JObject file = ReadFile(filePath);
        if (file == null)
            throw new FileNotFoundException("File \"" + filePath + "\" could not be found.", FullPath(filePath));
        JToken token;
        if (!file.TryGetValue(key, out token))
            throw new KeyNotFoundException("Key \"" + key + "\" was not found in file \"" + filePath + "\".");
        return token.ToObject<T>(serializer);
    }

    public static bool KeyExists(string key, string filePath)
    {
        JObject file = ReadFile(filePath);
        return file != null && file.ContainsKey(key);
    }

    static string FullPath(string filePath)
    {
        return Path.Combine(Application.persistentDataPath, filePath);
    }

    static JObject ReadFile(string filePath)
    {
        string path = FullPath(filePath);
        if (!File.Exists(path))
            return null;
        return JObject.Parse(File.ReadAllText(path));
    }

    // JsonUtility's contracts without the ISerializationCallbackReceiver calls: ES3 does not make them,
    // the game calls OnBeforeSerialize/OnAfterDeserialize itself around Save and Load.
    sealed class ES3ContractResolver : IContractResolver
    {
        readonly ConcurrentDictionary<Type, JsonContract> contracts = new ConcurrentDictionary<Type, JsonContract>();

        public JsonContract ResolveContract(Type type)
        {
            JsonContract contract = UnityJson.Settings.ContractResolver.ResolveContract(type);
            JsonObjectContract objectContract = contract as JsonObjectContract;
            if (objectContract == null || !typeof(ISerializationCallbackReceiver).IsAssignableFrom(type))
                return contract;
            return contracts.GetOrAdd(type, t => WithoutCallbacks(objectContract));
        }

        static JsonObjectContract WithoutCallbacks(JsonObjectContract source)
        {
            JsonObjectContract copy = new JsonObjectContract(source.UnderlyingType)
            {
                CreatedType = source.CreatedType,
                DefaultCreator = source.DefaultCreator,
                DefaultCreatorNonPublic = source.DefaultCreatorNonPublic,
                MemberSerialization = source.MemberSerialization,
                Converter = source.Converter,
            };
            foreach (JsonProperty property in source.Properties)
                copy.Properties.Add(property);
            return copy;
        }
    }
}
