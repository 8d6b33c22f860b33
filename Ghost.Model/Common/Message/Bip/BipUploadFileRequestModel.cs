/*
 * Pairs a file path with a FileData object whose JsonProperty names set the request's field names.
 */
using Newtonsoft.Json;

namespace Ghost.Model.Common.Message.Bip
{
    public class BipUploadFileRequestModel
    {
        /// <summary>
        /// FilePath has no JsonProperty, so it keeps its C# name if the outer object is serialized.
        /// </summary>
        public string FilePath { get; set; }
        public FileData Data { get; set; }
        public class FileData
        {
            [JsonProperty("txnid")]
            public string Txnid { get; set; }
            [JsonProperty("receiver")]
            public string Receiver { get; set; }
            [JsonProperty("avatarOwner")]
            public string AvatarOwner { get; set; }
            /// <summary>
            /// IsGroup and IsAvatar are strings, so callers must set the text value themselves,
            /// since nothing converts from bool.
            /// </summary>
            [JsonProperty("isGroup")]
            public string IsGroup { get; set; }
            [JsonProperty("isAvatar")]
            public string IsAvatar { get; set; }
            [JsonProperty("toUser")]
            public string ToUser { get; set; }
            [JsonProperty("fileType")]
            public string FileType { get; set; }
        }
    }
}
