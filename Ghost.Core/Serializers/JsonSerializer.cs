using Newtonsoft.Json;
using RestSharp;
using RestSharp.Deserializers;
using RestSharp.Serializers;

namespace Ghost.Core.Serializers
{
    /// <summary>
    /// Newtonsoft.Json based serializer. It is the JSON body serializer of a RestSharp request
    /// (request.JsonSerializer) and the deserializer the REST clients are given.
    /// </summary>
    public class JsonSerializer : ISerializer, IDeserializer
    {
        private readonly JsonSerializerSettings _settings;

        public JsonSerializer() : this(NullValueHandling.Include)
        {
        }

        /// <summary>
        /// NullValueHandling.Ignore leaves null properties out of the serialized text.
        /// </summary>
        public JsonSerializer(NullValueHandling nullValueHandling)
        {
            _settings = new JsonSerializerSettings { NullValueHandling = nullValueHandling };
            ContentType = "application/json";
        }

        /// <summary>
        /// Content type RestSharp sends with a body serialized by this serializer.
        /// </summary>
        public string ContentType { get; set; }

        public string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj, _settings);
        }

        /// <summary>
        /// Reads the response body; an empty body gives default(T).
        /// </summary>
        public T Deserialize<T>(IRestResponse response)
        {
            if (string.IsNullOrEmpty(response.Content))
                return default(T);

            return JsonConvert.DeserializeObject<T>(response.Content, _settings);
        }

        /// <summary>
        /// Serializes any object with the default Newtonsoft settings (e.g. for a form field).
        /// </summary>
        public static string SerializeCustomObject(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
