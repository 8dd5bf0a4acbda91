/*
 * POST on the clipboards method sending content, its type, a hash and optional raw data; the reply
 * returns the stored item's id and type.
 */
using Newtonsoft.Json;
using DalveTro.Common.Types;

namespace DalveTro.Common.Azure
{
    [DalveTroCloudAppRequest(MethodName = DalveTroApiMethods.Clipboards, MethodType = HttpMethodType.Post)]
    public class WriteClipboardContentRequest
    {
        public string Content { get; set; }

        public DalveTroContentType Type { get; set; }

        public string ContentHash { get; set; }

        /// <summary>
        /// Left out of the body entirely when null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public RawData RawContent { get; set; }
    }

    public class WriteClipboardContentResponse
    {
        public string ItemId { get; set; }

        public DalveTroContentType Type { get; set; }
    }
}
