/*
 * Lets Json.NET accept a long sent either as a number or as a numeric string, and always writes it
 * back as a string.
 */
using Newtonsoft.Json;
using System.Globalization;

namespace Ghost.Model.Common.Message.Bip
{
    /// <summary>
    /// Reads a long from a quoted or plain JSON number and writes it back quoted.
    /// </summary>
    public class ParseStringConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(long);
        }

        /// <summary>
        /// An Integer token is converted directly; a String token is parsed with invariant culture,
        /// so "42" and " -7 " give 42 and -7; a null token, a string such as "4.2" and any other
        /// token throw.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Integer)
                return Convert.ToInt64(reader.Value, CultureInfo.InvariantCulture);

            long value;
            if (reader.TokenType == JsonToken.String && long.TryParse((string)reader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                return value;

            throw new JsonSerializationException("Değer long tipine çevrilemedi: " + reader.Value);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((long)value).ToString(CultureInfo.InvariantCulture));
        }
    }
}
