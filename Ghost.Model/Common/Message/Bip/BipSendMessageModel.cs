/*
 * Describes an outgoing Bip message for Newtonsoft.Json: a Txnid, a Receiver and a Composition.
 * The Composition's List holds BipMessage items, and each item may point to a Document by file
 * name and path.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Ghost.Model.Common.Message.Bip
{
    /// <summary>
    /// This is the outgoing message body; Txnid goes through ParseStringConverter, as in the
    /// response model.
    /// </summary>
    public class BipSendMessageModel
    {
        [JsonProperty("txnid")]
        [JsonConverter(typeof(ParseStringConverter))]
        public long Txnid { get; set; }
        [JsonProperty("receiver")]
        public Receiver Receiver { get; set; }
        [JsonProperty("composition")]
        public Composition Composition { get; set; }
    }

    public class Composition
    {
        [JsonProperty("list")]
        public List<BipMessage> List { get; set; }
    }

    public class Document
    {
        [JsonProperty("filename")]
        public string Filename { get; set; }
        [JsonProperty("filepath")]
        public string Filepath { get; set; }
    }

    /// <summary>
    /// One class covers every kind of item, because its optional fields drop out of the JSON when
    /// null. For example, an item with only Type and Message set is written as just "type" and
    /// "message".
    /// </summary>
    public class BipMessage
    {
        [JsonProperty("type")]
        public long Type { get; set; }
        [JsonProperty("message", NullValueHandling = NullValueHandling.Ignore)]
        public string Message { get; set; }
        [JsonProperty("size", NullValueHandling = NullValueHandling.Ignore)]
        public string Size { get; set; }
        [JsonProperty("ratio", NullValueHandling = NullValueHandling.Ignore)]
        public string Ratio { get; set; }
        [JsonProperty("document", NullValueHandling = NullValueHandling.Ignore)]
        public Document Document { get; set; }
    }

    public class Receiver
    {
        /// <summary>
        /// Type is a non-nullable long, so it is always written, as 0 if never set. Address is left
        /// out when it is null.
        /// </summary>
        [JsonProperty("type")]
        public long Type { get; set; }
        [JsonProperty("address", NullValueHandling = NullValueHandling.Ignore)]
        public string Address { get; set; }
    }
}
