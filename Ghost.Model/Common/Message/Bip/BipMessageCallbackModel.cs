/*
 * Maps Bip callback JSON onto typed objects and back with Newtonsoft.Json. BipMessageCallbackModel
 * holds the top-level fields, with optional nested Poll, Postback and Report objects. FromJson
 * reads text into it and the ToJson extension writes it out. Both go through the one shared
 * Converter.Settings instance, so reading and writing follow the same rules.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;

namespace Ghost.Model.Common.Message.Bip
{
    public class BipMessageCallbackModel
    {
        [JsonProperty("sender")]
        public string Sender { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("msgid")]
        public long Msgid { get; set; }
        /// <summary>
        /// With DateParseHandling.None in Converter.Settings, date-like text reaches this string
        /// exactly as sent instead of being parsed into a date and re-formatted.
        /// </summary>
        [JsonProperty("sendtime")]
        public string Sendtime { get; set; }
        [JsonProperty("txnid")]
        public string Txnid { get; set; }
        [JsonProperty("nickname")]
        public string Nickname { get; set; }
        [JsonProperty("content")]
        public string Content { get; set; }
        [JsonProperty("poll")]
        public Poll Poll { get; set; }
        [JsonProperty("ctype")]
        public string Ctype { get; set; }
        [JsonProperty("postback")]
        public Postback Postback { get; set; }
        [JsonProperty("event")]
        public string Event { get; set; }
        [JsonProperty("report")]
        public Report Report { get; set; }

        /// <summary>
        /// JSON properties that are absent keep their defaults: null for strings and nested
        /// objects, and 0 for Msgid.
        /// </summary>
        public static BipMessageCallbackModel FromJson(string json) => JsonConvert.DeserializeObject<BipMessageCallbackModel>(json, Converter.Settings);
    }

    public class Poll
    {
        /// <summary>
        /// Read and written through ParseStringConverter, unlike Msgid and Reporttype, which use
        /// the default long handling.
        /// </summary>
        [JsonProperty("pollid")]
        [JsonConverter(typeof(ParseStringConverter))]
        public long Pollid { get; set; }
        [JsonProperty("optionids")]
        public List<long> Optionids { get; set; }
    }

    public class Postback
    {
        [JsonProperty("postbackid")]
        [JsonConverter(typeof(ParseStringConverter))]
        public long Postbackid { get; set; }
        [JsonProperty("payload")]
        public string Payload { get; set; }
    }

    public class Report
    {
        [JsonProperty("reportid")]
        public string Reportid { get; set; }
        [JsonProperty("reporttype")]
        public long Reporttype { get; set; }
    }

    public static class Serialize
    {
        public static string ToJson(this BipMessageCallbackModel self) => JsonConvert.SerializeObject(self, Converter.Settings);
    }

    /// <summary>
    /// Converter is internal, so code outside this assembly reaches these settings only through
    /// FromJson and ToJson.
    /// </summary>
    internal static class Converter
    {
        /// <summary>
        /// MetadataPropertyHandling.Ignore makes keys such as $type or $id count as ordinary data.
        /// The IsoDateTimeConverter acts only on DateTime members and reads times without an offset
        /// as UTC.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            Converters =
            {
                    new IsoDateTimeConverter { DateTimeStyles = System.Globalization.DateTimeStyles.AssumeUniversal }
                }
        };
    }
}
