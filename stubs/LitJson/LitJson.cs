// Stand-in for LitJson: JsonData is a view on a Newtonsoft.Json JToken; JsonMapper parses and writes with Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LitJson
{
    [JsonConverter(typeof(JsonDataConverter))]
    public class JsonData
    {
        internal JToken token;

        internal JsonData(JToken token) { this.token = token; }

        /// <summary>Wraps a token; JSON null reads as a null JsonData, as in LitJson.</summary>
        internal static JsonData Wrap(JToken token)
        {
            return token == null || token.Type == JTokenType.Null ? null : new JsonData(token);
        }

        static JToken Unwrap(JsonData value) { return value == null ? JValue.CreateNull() : value.token; }

        public bool IsObject { get { return token.Type == JTokenType.Object; } }
        public bool IsArray { get { return token.Type == JTokenType.Array; } }
        public bool IsString { get { return token.Type == JTokenType.String; } }
        public bool IsBoolean { get { return token.Type == JTokenType.Boolean; } }
        /// <summary>An integer that fits an int (LitJson keeps larger ones as long).</summary>
        public bool IsInt { get { return token.Type == JTokenType.Integer && Fits((JValue)token); } }

        static bool Fits(JValue v)
        {
            return v.Value is long l ? l >= int.MinValue && l <= int.MaxValue : v.Value is int;
        }

        public int Count
        {
            get
            {
                if (token is JContainer c) return c.Count;
                throw new InvalidOperationException("Instance of JsonData is not a list or a dictionary");
            }
        }

        /// <summary>Object property; a missing property reads as null. Setting adds or replaces it.</summary>
        public JsonData this[string prop_name]
        {
            // A missing property reads as null here, whereas LitJson's dictionary throws
            // KeyNotFoundException for a key it does not hold.
            get { return Wrap(AsObject()[prop_name]); }
            set { AsObject()[prop_name] = Unwrap(value); }
        }

        public JsonData this[int index]
        {
            get { return Wrap(AsArray()[index]); }
            set { AsArray()[index] = Unwrap(value); }
        }

        JObject AsObject()
        {
            return token as JObject ?? throw new InvalidOperationException("Instance of JsonData is not a dictionary");
        }

        JArray AsArray()
        {
            return token as JArray ?? throw new InvalidOperationException("Instance of JsonData is not a list");
        }

        public bool ContainsKey(string key) { return AsObject().ContainsKey(key); }
        public bool Contains(string key) { return ContainsKey(key); }

        /// <summary>The properties of an object (arrays yield their elements keyed by index).</summary>
        public IEnumerator<KeyValuePair<string, JsonData>> GetEnumerator()
        {
            if (token is JObject o)
            {
                foreach (var p in new List<JProperty>(o.Properties()))
                    yield return new KeyValuePair<string, JsonData>(p.Name, Wrap(p.Value));
            }
            else
            {
                var a = AsArray();
                for (int i = 0; i < a.Count; i++)
                    yield return new KeyValuePair<string, JsonData>(i.ToString(CultureInfo.InvariantCulture), Wrap(a[i]));
            }
        }

        public static implicit operator JsonData(int data) { return new JsonData(new JValue(data)); }
        public static implicit operator JsonData(bool data) { return new JsonData(new JValue(data)); }
        public static implicit operator JsonData(string data) { return data == null ? null : new JsonData(new JValue(data)); }

        public static explicit operator int(JsonData data)
        {
            if (!data.IsInt) throw new InvalidCastException("Instance of JsonData doesn't hold an int");
            return (int)data.token;
        }

        public static explicit operator bool(JsonData data)
        {
            if (!data.IsBoolean) throw new InvalidCastException("Instance of JsonData doesn't hold a boolean");
            return (bool)data.token;
        }

        public static explicit operator string(JsonData data)
        {
            if (data == null) return null;
            if (!data.IsString) throw new InvalidCastException("Instance of JsonData doesn't hold a string");
            return (string)data.token;
        }

        /// <summary>Scalars give their plain value (no quotes, bools as True/False like LitJson); objects and arrays their JSON text.</summary>
        public override string ToString()
        {
            if (token is JValue v)
                return v.Value is bool b ? b.ToString() : Convert.ToString(v.Value, CultureInfo.InvariantCulture);
            // LitJson's ToString gives the fixed words "JsonData object" or "JsonData array" for
            // these, while this stub gives their compact JSON text.
            return ToJson();
        }

        public string ToJson() { return token.ToString(Formatting.None); }
    }

    sealed class JsonDataConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) { return objectType == typeof(JsonData); }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return JsonData.Wrap(JToken.ReadFrom(reader));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            ((JsonData)value).token.WriteTo(writer);
        }
    }

    public class JsonMapper
    {
        public static JsonData ToObject(string json)
        {
            // dates and numbers stay as written: no date parsing, as LitJson
            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
                return JsonData.Wrap(JToken.ReadFrom(reader));
        }

        public static string ToJson(object obj)
        {
            return obj is JsonData d ? d.ToJson() : JsonConvert.SerializeObject(obj);
        }
    }
}
