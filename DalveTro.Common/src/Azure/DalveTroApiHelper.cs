using System;

namespace DalveTro.Common.Azure
{
    /// <summary>
    /// The authorization headers that must be attached with a request to the API.
    /// </summary>
    public static class DalveTroApiHeaders
    {
        /// <summary>
        /// The authorization header name. this is always the same value defined
        /// in RFC2617.
        /// </summary>
        public const string AuthorizationHeader = "Authorization";

        /// <summary>
        /// The authorization header format.
        /// </summary>
        public const string AuthorizationHeaderFormat = "Pair {0}";

        /// <summary>
        /// The app version header.
        /// </summary>
        public const string AppVersion = "X-APP-VERSION";
    }

    /// <summary>
    /// The API methods supported. Each is defined as a string that corresponds
    /// to a relative URI on the web API.
    /// </summary>
    internal static class DalveTroApiMethods
    {
        /// <summary>
        /// The latest version that prefixes all api URIs.
        /// </summary>
        private const string Prefix = "v1/";

        /// <summary>
        /// The URI to send info about or retrieve all devices paired with an account.
        /// </summary>
        public const string Devices = Prefix + "devices";

        /// <summary>
        /// The URI to save clipboard data to the server for sharing.
        /// </summary>
        public const string Clipboards = Prefix + "clipboards";

        /// <summary>
        /// The URI to retrieve a public or private storage shared access signature.
        /// </summary>
        public const string Ticket = Prefix + "clipboards/ticket";

        /// <summary>
        /// The URI to create, retrieve or remove saved pinned items.
        /// </summary>
        public const string Pins = Prefix + "pins";

        /// <summary>
        /// The URI to request a new activation code.
        /// </summary>
        public const string Code = Prefix + "code";

        /// <summary>
        /// The URI to retrive the latest version of the current platform and whether 
        /// an update is available.
        /// </summary>
        public const string Version = Prefix + "version";

        /// <summary>
        /// The URI to request an install text message.
        /// </summary>
        public const string Sms = Prefix + "sms";

        /// <summary>
        /// The URI to save log information.
        /// </summary>
        public const string Log = Prefix + "log";

        /// <summary>
        /// The URI to request an upgrade link.
        /// </summary>
        public const string Upgrade = Prefix + "upgrade";

        /// <summary>
        /// The URI to request the list of supported application source names.
        /// </summary>
        public const string Apps = Prefix + "sources/apps";

        /// <summary>
        /// The URI for batch requests.
        /// </summary>
        public const string Batch = "batch";
    }

    /// <summary>
    /// When an upgrade is available, will the user have to executed it or is it optional?
    /// </summary>
    public enum VersionUpgradeOption
    {
        /// <summary>
        /// No upgrade is available.
        /// </summary>
        None,

        /// <summary>
        /// An upgrade is available, but it's up to the user whether to execute it or not.
        /// </summary>
        Optional,

        /// <summary>
        /// An upgrade is available and the user must accept it before proceeding.
        /// </summary>
        Mandatory
    }
}
