/*
 * A Json.NET converter that reads several token kinds into a string property: null and strings
 * pass through, numbers and booleans become their text, and whole objects are loaded, converted
 * through the serializer and turned into text. Writing emits the value's ToString as a JSON
 * string.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WELVOTO.Mobile.Core.Serialization.Converters
{
    public class ObjectToStringConverter : JsonConverter
    {
        #region Fields
        private static readonly Type SystemStringType = typeof(String);
        private static readonly Type SystemObjectType = typeof(Object);
        #endregion Fields

        public override bool CanConvert(Type objectType)
        {
            return objectType == SystemStringType;
        }
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (objectType != SystemStringType)
                throw new JsonSerializationException($"object type is not System.String. Type: {objectType}");

            if (reader.TokenType == JsonToken.Null) return null;
            if (reader.TokenType == JsonToken.String) return reader.Value;
            // For example, the token true reads as "True" and 42 reads as "42".
            if (reader.TokenType == JsonToken.Integer || reader.TokenType == JsonToken.Boolean || reader.TokenType == JsonToken.Float) return reader.Value.ToString();
            if (reader.TokenType == JsonToken.StartObject)
            {
                // JObject.Load reads the whole object, so the reader ends up past it.
                var jObject = JObject.Load(reader);
                var jToken = (JToken)jObject;
                return jToken.ToObject(SystemObjectType, serializer).ToString();
            }

            // Arrays and any other token kinds are rejected with this exception.
            throw new JsonSerializationException($"Token type: {reader.TokenType} not supported when reading as System.String.");
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString());
        }
    }
}
