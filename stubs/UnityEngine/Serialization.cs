// Stand-in for Unity's serializer: which fields Unity serializes, Instantiate's deep copy, and JsonUtility (handed on to Newtonsoft.Json).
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
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    internal static class Serialization
    {
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        // The fields Unity serializes: public or [SerializeField], not static, const, readonly or [NonSerialized], of a
        // serializable type. The engine's own types keep all their state (what Unity holds natively), bar [NonSerialized].
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] cached)) return cached;
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                fields.InsertRange(0, t.GetFields(AnyInstance).Where(f => !f.IsNotSerialized && (engineType
                    || !f.IsInitOnly && !f.IsLiteral && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializableType(f.FieldType))));
            }
            FieldInfo[] result = fields.ToArray();
            fieldCache[type] = result;
            return result;
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableElement(t.GetGenericArguments()[0]);
            return IsSerializableElement(t);
        }

        private static bool IsSerializableElement(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericType) return false;
            if (t.IsArray || t == typeof(object)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == typeof(Object).Assembly && t.IsValueType;
        }

        // Copies the serialized fields of one object into another, as Instantiate does: references inside the copied
        // hierarchy (the map) point at their copies, other objects are kept, plain data is deep-copied.
        internal static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            (from as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            foreach (FieldInfo f in SerializedFields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map));
            (to as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        private static object CopyValue(object value, Type type, Dictionary<object, object> map)
        {
            // A null field stays null in this copy, whereas Unity's serializer turns a null list,
            // array or serializable class field into an empty or default-filled instance.
            if (value == null) return null;
            if (value is Object o) return o == null ? null : map.TryGetValue(o, out object copy) ? copy : o;
            if (type.IsPrimitive || type.IsEnum || value is string) return value;
            if (value is Array array)
            {
                Type element = type.GetElementType();
                Array result = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++) result.SetValue(CopyValue(array.GetValue(i), element, map), i);
                return result;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                Type element = value.GetType().GetGenericArguments()[0];
                IList result = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) result.Add(CopyValue(item, element, map));
                return result;
            }
            if (value is IDictionary dictionary)
            {
                IDictionary result = (IDictionary)Activator.CreateInstance(value.GetType());
                foreach (DictionaryEntry entry in dictionary) result[entry.Key] = entry.Value;
                return result;
            }
            if (value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(HashSet<>))
            {
                return Activator.CreateInstance(value.GetType(), value);
            }
            if (value is Delegate) return null;
            if (type.IsValueType && type.Assembly == typeof(Object).Assembly) return value;
            // Unity makes a class with no parameterless constructor without running one.
            Type madeType = value.GetType();
            object made = madeType.IsValueType || madeType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(madeType, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(madeType);
            CopyFields(value, made, map);
            return made;
        }

        // ---- JSON with Unity's rules ----

        private static readonly Dictionary<int, WeakReference<Object>> objectsById = new Dictionary<int, WeakReference<Object>>();

        internal static void Remember(Object o)
        {
            objectsById[o.GetInstanceID()] = new WeakReference<Object>(o);
        }

        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        private sealed class UnityContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return SerializedFields(objectType).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                Type type = property.PropertyType;
                Type element = type.IsArray ? type.GetElementType() : type.IsGenericType ? type.GetGenericArguments()[0] : null;
                if (typeof(Object).IsAssignableFrom(type)) property.Converter = new ObjectReferenceConverter();
                else if (element != null && typeof(Object).IsAssignableFrom(element)) property.ItemConverter = new ObjectReferenceConverter();
                return property;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                // Unity's serializer calls no constructor with parameters: without a parameterless one the object
                // is made blank and its fields filled.
                if (!objectType.IsAbstract && !objectType.IsValueType && objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                {
                    contract.DefaultCreator = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(objectType);
                    contract.DefaultCreatorNonPublic = false;
                }
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                {
                    contract.OnSerializingCallbacks.Add((o, c) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                    contract.OnDeserializedCallbacks.Add((o, c) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                }
                return contract;
            }

            protected override JsonContract CreateContract(Type objectType)
            {
                if (objectType.IsEnum) return CreatePrimitiveContract(objectType);
                return base.CreateContract(objectType);
            }
        }

        // Unity writes a reference to an engine object as its instance id.
        private sealed class ObjectReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                Object o = (Object)value;
                if (o) Remember(o);
                writer.WriteStartObject();
                writer.WritePropertyName("instanceID");
                writer.WriteValue(o ? o.GetInstanceID() : 0);
                writer.WriteEndObject();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null) return null;
                JObject token = JObject.Load(reader);
                int id = token.Value<int?>("instanceID") ?? 0;
                return objectsById.TryGetValue(id, out WeakReference<Object> found) && found.TryGetTarget(out Object o) && o ? o : null;
            }
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            // Newtonsoft.Json writes null for a null list or class field, whereas Unity's
            // JsonUtility writes an empty array or an object filled with default values.
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Serialization.Settings);
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            return JsonConvert.DeserializeObject(json, type, Serialization.Settings);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            JsonConvert.PopulateObject(json, objectToOverwrite, Serialization.Settings);
        }
    }
}
