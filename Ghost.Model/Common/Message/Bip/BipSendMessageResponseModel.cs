/*
 * Reads the Bip send response, in which Resultcode is a plain long that stays 0 if absent.
 */
using Newtonsoft.Json;

namespace Ghost.Model.Common.Message.Bip
{
    public class BipSendMessageResponseModel
    {
        [JsonProperty("txnid")]
        [JsonConverter(typeof(ParseStringConverter))]
        public long Txnid { get; set; }
        [JsonProperty("resultcode")]
        public long Resultcode { get; set; }
    }
}
