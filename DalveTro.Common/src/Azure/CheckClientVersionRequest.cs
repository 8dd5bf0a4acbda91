/*
 * POST request reporting device type and client version, answered with a download link and an
 * upgrade option.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace DalveTro.Common.Azure
{
    [DalveTroCloudAppRequest(MethodName = DalveTroApiMethods.Version, MethodType = HttpMethodType.Post)]
    public class CheckClientVersionRequest
    {
        public string DeviceType { get; set; }

        /// <summary>
        /// VersionConverter writes the Version as a string rather than an object.
        /// </summary>
        [JsonConverter(typeof(VersionConverter))]
        public Version Version { get; set; } 
    }

    public class CheckClientVersionResponse
    {
        public Uri DownloadLink { get; set; }

        public VersionUpgradeOption UpgradeOption { get; set; }
    }
}
