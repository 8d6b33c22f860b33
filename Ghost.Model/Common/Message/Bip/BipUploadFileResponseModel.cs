/*
 * Reads the Bip file-upload reply into Txnid, Url and Status, plus three loosely typed fields.
 */
using Newtonsoft.Json;

namespace Ghost.Model.Common.Message.Bip
{
    public class BipUploadFileResponseModel
    {
        [JsonProperty("txnid")]
        public string Txnid { get; set; }
        /// <summary>
        /// Typed as object, so null, a number or a nested object all deserialize without a type
        /// error. Callers must check the runtime type.
        /// </summary>
        [JsonProperty("msisdn")]
        public object Msisdn { get; set; }
        [JsonProperty("password")]
        public object Password { get; set; }
        [JsonProperty("fileName")]
        public object FileName { get; set; }
        [JsonProperty("url")]
        public string Url { get; set; }
        [JsonProperty("status")]
        public int Status { get; set; }
    }
}
