// Stand-in for Nancy.Json: JsonSettings, JavaScriptPrimitiveConverter and the JavaScriptSerializer
// behind AsJson (camel-cased names, registered primitive converters), over Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Nancy.Json
{
    /// <summary>
    /// Holds only MaxJsonLength and PrimitiveConverters; Nancy's JsonSettings also has Converters,
    /// RetainCasing and ISO8601DateFormat, so names here are always camel-cased and cannot be kept
    /// as declared.
    /// </summary>
    public static class JsonSettings
    {
        public static int MaxJsonLength { get; set; } = 102400;

        public static IList<JavaScriptPrimitiveConverter> PrimitiveConverters { get; } = new List<JavaScriptPrimitiveConverter>();
    }

    /// <summary>Writes a value of a supported type as a primitive (number, string, bool).</summary>
    public abstract class JavaScriptPrimitiveConverter
    {
        public abstract IEnumerable<Type> SupportedTypes { get; }

        public abstract object Deserialize(object primitiveValue, Type type, JavaScriptSerializer serializer);

        public abstract object Serialize(object obj, JavaScriptSerializer serializer);
    }

    public class JavaScriptSerializer
    {
        public string Serialize(object obj)
        {
            var settings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                Converters = JsonSettings.PrimitiveConverters.Select(c => (JsonConverter)new PrimitiveConverterAdapter(c, this)).ToList()
            };
            var json = JsonConvert.SerializeObject(obj, settings);
            if (json.Length > JsonSettings.MaxJsonLength)
            {
                throw new InvalidOperationException("The JSON text is longer than JsonSettings.MaxJsonLength.");
            }
            return json;
        }

        private sealed class PrimitiveConverterAdapter : JsonConverter
        {
            private readonly JavaScriptPrimitiveConverter converter;
            private readonly JavaScriptSerializer serializer;

            public PrimitiveConverterAdapter(JavaScriptPrimitiveConverter converter, JavaScriptSerializer serializer)
            {
                this.converter = converter;
                this.serializer = serializer;
            }

            public override bool CanConvert(Type objectType)
            {
                return converter.SupportedTypes.Contains(Nullable.GetUnderlyingType(objectType) ?? objectType);
            }

            public override void WriteJson(JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer jsonSerializer)
            {
                jsonSerializer.Serialize(writer, converter.Serialize(value, serializer));
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer jsonSerializer)
            {
                return converter.Deserialize(JToken.Load(reader).ToObject<object>(), objectType, serializer);
            }
        }
    }
}
