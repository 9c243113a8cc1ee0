// Stand-in for Unity's JsonUtility: Unity's field rules (public or [SerializeField] fields of [Serializable] types, no properties, no dictionaries, enums as ints), handed on to Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public static class JsonUtility
    {
        class UnityFieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                for (var t = objectType; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                        if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                        if (!Serializable(f.FieldType)) continue;
                        members.Insert(members.Count, f);
                    }
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                // as Unity: a null list, array, string or [Serializable] class field is written as an empty one
                p.ValueProvider = new EmptyForNull(p.ValueProvider, p.PropertyType);
                return p;
            }

            class EmptyForNull : IValueProvider
            {
                readonly IValueProvider inner;
                readonly System.Type type;
                public EmptyForNull(IValueProvider inner, System.Type type) { this.inner = inner; this.type = type; }
                public void SetValue(object target, object value) { inner.SetValue(target, value); }
                public object GetValue(object target)
                {
                    object value = inner.GetValue(target);
                    if (value != null || type.IsValueType) return value;
                    if (type == typeof(string)) return "";
                    if (type.IsArray) return System.Array.CreateInstance(type.GetElementType(), 0);
                    return type.GetConstructor(System.Type.EmptyTypes) != null ? System.Activator.CreateInstance(type) : null;
                }
            }

            static bool Serializable(Type t)
            {
                if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
                if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
                if (typeof(Delegate).IsAssignableFrom(t) || typeof(IDictionary).IsAssignableFrom(t)) return false;
                return t.IsDefined(typeof(SerializableAttribute), false) || t.Namespace == "UnityEngine";
            }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            NullValueHandling = NullValueHandling.Include,
            // as Unity: a value of another type than the field's is skipped, only broken JSON throws
            Error = (sender, e) => { if (!(e.ErrorContext.Error is JsonReaderException)) e.ErrorContext.Handled = true; },
        };

        public static string ToJson(object obj)
        {
            return obj == null ? "" : JsonConvert.SerializeObject(obj, settings);
        }

        /// <summary>
        /// Unity needs the JSON to be an object, but this stub hands it straight to Newtonsoft, so
        /// a top-level array or plain value is also read.
        /// </summary>
        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, settings);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonConvert.PopulateObject(json, objectToOverwrite, settings);
        }
    }
}
