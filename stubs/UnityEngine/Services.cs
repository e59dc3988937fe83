// Stand-ins for Unity services: JsonUtility (handed on to Newtonsoft.Json with Unity's field rules),
// SceneManager, Unity Analytics (keeps and prints the events), and WWW (no network: each post goes to the
// in-process TrackingServer below, a small replacement of the game's tracking server).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            Converters = { new UnityObjectConverter() },
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, settings);
        }

        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj, settings);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonConvert.PopulateObject(json, objectToOverwrite, settings);
        }

        /// <summary>Unity's rules: public fields and [SerializeField] private ones, no properties.</summary>
        private class UnityContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                List<MemberInfo> members = new List<MemberInfo>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        bool serialized = (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute));
                        if (serialized && !(f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
                        {
                            members.Add(f);
                        }
                    }
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                return property;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if (contract.DefaultCreator == null && !objectType.IsAbstract)
                {
                    contract.DefaultCreator = () => Activator.CreateInstance(objectType, true);
                }
                return contract;
            }
        }

        /// <summary>A field holding a Unity object is written as the name of a prefab or scene object.</summary>
        private class UnityObjectConverter : JsonConverter
        {
            private static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

            public override bool CanConvert(Type objectType)
            {
                return typeof(Object).IsAssignableFrom(objectType);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                string name = reader.Value as string;
                if (string.IsNullOrEmpty(name))
                {
                    return null;
                }
                if (typeof(Sprite).IsAssignableFrom(objectType) || typeof(AudioClip).IsAssignableFrom(objectType))
                {
                    // art and sound are blank placeholders of that name
                    if (!placeholders.TryGetValue(objectType.Name + name, out Object asset))
                    {
                        asset = (Object)Activator.CreateInstance(objectType);
                        asset.name = name;
                        placeholders[objectType.Name + name] = asset;
                    }
                    return asset;
                }
                GameObject go = Engine.FindByName(name);
                if (go == null)
                {
                    throw new JsonSerializationException("No object named '" + name + "'");
                }
                return objectType == typeof(GameObject) ? go : (object)go.GetComponent(objectType);
            }

            /// <summary>
            /// Writes the object's name, and reading looks that name up again. Unity's JsonUtility
            /// writes such a reference as an instanceID object instead.
            /// </summary>
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteValue(value == null ? null : ((Object)value).name);
            }
        }
    }

    public class WWW
    {
        public string error { get; private set; }
        public string data { get; private set; }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            // The post finishes inside the constructor, and the headers argument is never read.
            // Unity's WWW sends the headers and downloads in the background, so its results are
            // ready only once isDone is true.
            data = TrackingServer.Post(url, Encoding.UTF8.GetString(postData));
            error = data == null ? "404 Not Found" : null;
        }
    }

    /// <summary>Replacement of the game's tracking server: keeps each posted document by index and type.</summary>
    public static class TrackingServer
    {
        public static readonly List<(string index, string type, JObject document)> Documents = new List<(string, string, JObject)>();

        /// <summary>URLs look like https://host/INDEX/TYPE/; answers like a document store, or null for a bad URL (plain http among them).</summary>
        public static string Post(string url, string body)
        {
            Uri address = new Uri(url);
            string[] parts = address.AbsolutePath.Trim('/').Split('/');
            if (parts.Length != 2 || address.Scheme != Uri.UriSchemeHttps)
            {
                return null;
            }
            Documents.Add((parts[0], parts[1], JObject.Parse(body)));
            return "{\"_index\":\"" + parts[0] + "\",\"_type\":\"" + parts[1] + "\",\"_id\":\"" + Documents.Count + "\",\"result\":\"created\"}";
        }

        public static List<JObject> Find(string index, string type)
        {
            return Documents.FindAll(d => d.index == index && d.type == type).ConvertAll(d => d.document);
        }

        internal static void Reset()
        {
            Documents.Clear();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public enum LoadSceneMode
    {
        Single
    }

    public static class SceneManager
    {
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Loads the scene at the end of the frame.</summary>
        public static void LoadScene(string sceneName)
        {
            Engine.RequestSceneLoad(sceneName);
        }

        internal static void RaiseSceneLoaded(string sceneName)
        {
            sceneLoaded?.Invoke(new Scene { name = sceneName }, LoadSceneMode.Single);
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    /// <summary>Unity Analytics: the events are kept and printed, not sent.</summary>
    public static class Analytics
    {
        public static readonly List<(string name, IDictionary<string, object> data)> Events = new List<(string, IDictionary<string, object>)>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Events.Add((customEventName, eventData));
            Console.WriteLine("[analytics " + customEventName + "] " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)));
            // This always reports Ok. Unity's CustomEvent can return other results, for example
            // when analytics is disabled or the event carries too many parameters.
            return AnalyticsResult.Ok;
        }
    }
}
