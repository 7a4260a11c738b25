// Stand-in for the SocketIOClient.Newtonsoft.Json package: an IJsonSerializer for SocketIOClient 3.0.6
// that reads and writes event payloads with Newtonsoft.Json, so [JsonProperty] attributes apply.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SocketIOClient.JsonSerializer;
using NJsonSerializer = Newtonsoft.Json.JsonSerializer;

namespace SocketIOClient.Newtonsoft.Json
{
    public class NewtonsoftJsonSerializer : IJsonSerializer
    {
        /// <summary>Optional settings factory; default Newtonsoft settings when null.</summary>
        public Func<JsonSerializerSettings> OptionsProvider { get; set; }

        public JsonSerializeResult Serialize(object[] data)
        {
            var converter = new PlaceholderByteArrayConverter();
            var json = JsonConvert.SerializeObject(data, CreateSettings(converter));
            return new JsonSerializeResult { Json = json, Bytes = converter.Bytes };
        }

        public T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, CreateSettings(null));
        }

        public T Deserialize<T>(string json, IList<byte[]> incomingBytes)
        {
            var converter = new PlaceholderByteArrayConverter();
            if (incomingBytes != null)
                converter.Bytes.AddRange(incomingBytes);
            return JsonConvert.DeserializeObject<T>(json, CreateSettings(converter));
        }

        private JsonSerializerSettings CreateSettings(JsonConverter converter)
        {
            var settings = OptionsProvider?.Invoke() ?? new JsonSerializerSettings();
            if (converter != null)
                settings.Converters.Add(converter);
            return settings;
        }

        /// <summary>
        /// Socket.IO binary attachments: byte[] values travel as {"_placeholder":true,"num":n}
        /// with the bytes sent separately.
        /// </summary>
        private sealed class PlaceholderByteArrayConverter : JsonConverter
        {
            public List<byte[]> Bytes { get; } = new List<byte[]>();

            public override bool CanConvert(Type objectType) => objectType == typeof(byte[]);

            public override void WriteJson(JsonWriter writer, object value, NJsonSerializer serializer)
            {
                if (value == null) { writer.WriteNull(); return; }
                Bytes.Add((byte[])value);
                writer.WriteStartObject();
                writer.WritePropertyName("_placeholder");
                writer.WriteValue(true);
                writer.WritePropertyName("num");
                writer.WriteValue(Bytes.Count - 1);
                writer.WriteEndObject();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, NJsonSerializer serializer)
            {
                var token = JToken.Load(reader);
                if (token.Type == JTokenType.Null)
                    return null;
                if (token is JObject obj && obj.Value<bool?>("_placeholder") == true)
                {
                    var num = obj.Value<int>("num");
                    return num >= 0 && num < Bytes.Count ? Bytes[num] : null;
                }
                return token.ToObject<byte[]>(); // plain base64 string
            }
        }
    }
}
