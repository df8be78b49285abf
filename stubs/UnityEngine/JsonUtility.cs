// Stand-in for UnityEngine.JsonUtility (the Unity engine is not available here), built on Newtonsoft.Json with Unity's field rules.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>Unity-style JSON: public or [SerializeField] fields of serializable types, never properties.</summary>
    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings ReadSettings = CreateSettings(false);
        private static readonly JsonSerializerSettings WriteSettings = CreateSettings(true);

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            var text = new StringWriter(CultureInfo.InvariantCulture);
            using (var writer = new JsonTextWriter(text) { Formatting = prettyPrint ? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None, Indentation = 4 })
            {
                // Lists, arrays and primitives go to the base contract and are written as JSON
                // arrays or bare values, whereas Unity's ToJson handles only objects and gives
                // "{}" for a list or array.
                JsonSerializer.Create(WriteSettings).Serialize(writer, obj);
            }
            return text.ToString();
        }

        public static T FromJson<T>(string json)
        {
            var result = FromJson(json, typeof(T));
            return result == null ? default : (T)result;
        }

        public static object FromJson(string json, Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            if (typeof(UnityEngine.Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type " + type.Name + ".");
            }
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            // A collection type or a top-level JSON array is read here as a collection, whereas
            // Unity throws an ArgumentException because the JSON must represent an object type.
            return Read(json, (serializer, reader) => serializer.Deserialize(reader, type));
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null)
            {
                throw new ArgumentNullException(nameof(objectToOverwrite));
            }
            if (!string.IsNullOrEmpty(json))
            {
                Read(json, (serializer, reader) => { serializer.Populate(reader, objectToOverwrite); return null; });
            }
        }

        private static object Read(string json, Func<JsonSerializer, JsonReader, object> action)
        {
            try
            {
                using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
                {
                    var result = action(JsonSerializer.Create(ReadSettings), reader);
                    while (reader.Read())
                    {
                        if (reader.TokenType != JsonToken.Comment)
                        {
                            throw new JsonReaderException("Additional text after the end of the JSON value.");
                        }
                    }
                    return result;
                }
            }
            catch (Exception e) when (e is JsonException || e is FormatException || e is OverflowException || e is InvalidCastException)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        private static JsonSerializerSettings CreateSettings(bool writing)
        {
            return new JsonSerializerSettings
            {
                ContractResolver = new UnityContractResolver(writing),
                TypeNameHandling = TypeNameHandling.None,
                MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                DateParseHandling = DateParseHandling.None,
                EqualityComparer = ReferenceEqualityComparer.Instance,
                Culture = CultureInfo.InvariantCulture,
            };
        }

        private static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        private static bool IsCollection(Type t)
        {
            return t.IsArray || IsList(t);
        }

        /// <summary>Types Unity serializes as a field: 1-D arrays and List of serializable non-collection types, or such a type.</summary>
        private static bool IsSerializableType(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
            }
            return IsSerializableElement(IsList(t) ? t.GetGenericArguments()[0] : t);
        }

        private static bool IsSerializableElement(Type t)
        {
            if (t.IsEnum || t == typeof(string))
            {
                return true;
            }
            if (t.IsPrimitive)
            {
                return t != typeof(IntPtr) && t != typeof(UIntPtr);
            }
            // Fields that refer to engine objects are left out here, whereas Unity's ToJson writes
            // such a reference as an object holding its instanceID.
            if (IsCollection(t) || t.IsAbstract || t.IsInterface || t.IsPointer || t.ContainsGenericParameters
                || typeof(Delegate).IsAssignableFrom(t) || typeof(UnityEngine.Object).IsAssignableFrom(t))
            {
                return false;
            }
            var ns = t.Namespace ?? "";
            if (ns == "System" || ns.StartsWith("System.", StringComparison.Ordinal))
            {
                return false;
            }
            return (t.Attributes & TypeAttributes.Serializable) != 0 || (ns == "UnityEngine" && t.IsValueType);
        }

        /// <summary>Serialized fields of a type, base classes first, stopping at the engine's own Object classes.</summary>
        private static List<FieldInfo> SerializedFields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (typeof(UnityEngine.Object).IsAssignableFrom(t) && (t.Namespace ?? "").StartsWith("UnityEngine", StringComparison.Ordinal))
                {
                    break;
                }
                chain.Insert(0, t);
            }
            var fields = new List<FieldInfo>();
            var names = new HashSet<string>();
            foreach (var t in chain)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized && (f.IsPublic || HasSerializeField(f))
                        && IsSerializableType(f.FieldType) && names.Add(f.Name))
                    {
                        fields.Add(f);
                    }
                }
            }
            return fields;
        }

        private static bool HasSerializeField(FieldInfo f)
        {
            foreach (var a in f.CustomAttributes)
            {
                if (a.AttributeType.FullName == "UnityEngine.SerializeField" || a.AttributeType.FullName == "UnityEngine.SerializeFieldAttribute")
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Whether writing a default instance for a null field of type target could nest forever.</summary>
        private static bool Reaches(Type from, Type target, HashSet<Type> seen)
        {
            foreach (var f in SerializedFields(from))
            {
                var ft = f.FieldType;
                if (ft.IsPrimitive || ft.IsEnum || ft == typeof(string) || IsCollection(ft))
                {
                    continue;
                }
                if (ft == target || (seen.Add(ft) && Reaches(ft, target, seen)))
                {
                    return true;
                }
            }
            return false;
        }

        private static object CreateInstance(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
        }

        /// <summary>What Unity writes in place of null: "" for strings, empty collections, a default object for serializable classes.</summary>
        private static Func<object> DefaultFor(Type t)
        {
            if (t == typeof(string))
            {
                return () => "";
            }
            if (t.IsArray)
            {
                return () => Array.CreateInstance(t.GetElementType(), 0);
            }
            if (IsList(t) || (!t.IsValueType && !Reaches(t, t, new HashSet<Type>())))
            {
                return () => CreateInstance(t);
            }
            return null;
        }

        private sealed class DefaultingValueProvider : IValueProvider
        {
            private readonly IValueProvider _inner;
            private readonly Func<object> _default;

            public DefaultingValueProvider(IValueProvider inner, Func<object> defaultValue)
            {
                _inner = inner;
                _default = defaultValue;
            }

            public object GetValue(object target)
            {
                return _inner.GetValue(target) ?? _default();
            }

            public void SetValue(object target, object value)
            {
                _inner.SetValue(target, value);
            }
        }

        private sealed class UnityContractResolver : DefaultContractResolver
        {
            private readonly bool _writing;

            public UnityContractResolver(bool writing)
            {
                _writing = writing;
                IgnoreSerializableInterface = true;
                IgnoreSerializableAttribute = true;
                IgnoreIsSpecifiedMembers = true;
                IgnoreShouldSerializeMembers = true;
            }

            protected override JsonContract CreateContract(Type objectType)
            {
                if (objectType.IsPrimitive || objectType.IsEnum || objectType == typeof(string) || objectType == typeof(decimal)
                    || IsCollection(objectType) || Nullable.GetUnderlyingType(objectType) != null)
                {
                    return base.CreateContract(objectType);
                }
                var contract = CreateObjectContract(objectType);
                contract.Converter = null;
                contract.OverrideCreator = null;
                if (contract.DefaultCreator == null && !objectType.IsValueType && !objectType.IsAbstract && !objectType.IsInterface)
                {
                    contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                    contract.DefaultCreatorNonPublic = false;
                }
                return contract;
            }

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var properties = new List<JsonProperty>();
                foreach (var field in SerializedFields(type))
                {
                    var property = CreateProperty(field, memberSerialization);
                    property.PropertyName = field.Name;
                    property.Readable = property.Writable = true;
                    property.Ignored = false;
                    property.Converter = null;
                    property.ObjectCreationHandling = IsCollection(field.FieldType) ? ObjectCreationHandling.Replace : (ObjectCreationHandling?)null;
                    if (_writing)
                    {
                        property.NullValueHandling = NullValueHandling.Ignore;
                        var defaultValue = DefaultFor(field.FieldType);
                        if (defaultValue != null)
                        {
                            property.ValueProvider = new DefaultingValueProvider(property.ValueProvider, defaultValue);
                        }
                    }
                    properties.Add(property);
                }
                return properties;
            }
        }
    }
}
