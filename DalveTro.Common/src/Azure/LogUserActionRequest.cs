/*
 * POST body describing one user action, with category, action, item id, value and free-form JSON
 * metadata.
 */
using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using DalveTro.Common.Types;

namespace DalveTro.Common.Azure
{
    [DalveTroCloudAppRequest(MethodName = DalveTroApiMethods.Log, MethodType = HttpMethodType.Post)]
    public class LogUserActionRequest
    {
        /// <summary>
        /// Stamps the entry assembly's version and the local current time with offset at
        /// construction; callers may overwrite either.
        /// </summary>
        public LogUserActionRequest()
        {
            Version = Assembly.GetEntryAssembly().GetName().Version;
            Timestamp = DateTimeOffset.Now;
        }

        /// <summary>
        /// Written as a version string by VersionConverter.
        /// </summary>
        [JsonConverter(typeof(VersionConverter))]
        public Version Version { get; set; }

        public DateTimeOffset Timestamp { get; set; }

        public DalveTroContentType Type { get; set; }

        public string Category { get; set; }

        public string Action { get; set; }

        public string ItemId { get; set; }

        public string Value { get; set; }

        public JObject Metadata { get; set; }
    }
}
