using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using DalveTro.Common.Properties;
using DalveTro.Common.Types;

namespace DalveTro.Common.Util
{
    /// <summary>
    /// The ignored applications, kept as JSON in the IgnoredApplications setting. Their paths may hold * and ? wildcards.
    /// </summary>
    public static class BlacklistedApplicationsHelper
    {
        public static IEnumerable<ApplicationInfo> GetBlacklistedApplications()
        {
            return JsonConvert.DeserializeObject<List<ApplicationInfo>>(Settings.Default.IgnoredApplications ?? string.Empty) ?? new List<ApplicationInfo>();
        }

        public static void SetBlacklistedApplications(List<ApplicationInfo> applications)
        {
            Settings.Default.IgnoredApplications = JsonConvert.SerializeObject(applications);
            Settings.Default.Save();
        }

        /// <summary>
        /// True when a blacklisted entry's path pattern matches the path.
        /// </summary>
        public static bool IsApplicationBlacklisted(string path)
        {
            var application = new ApplicationInfo { Path = path ?? string.Empty };
            var comparer = new ApplicationInfo.ApplicationInfoPathComparer();
            return GetBlacklistedApplications().Any(entry => entry.IsBlacklisted && comparer.Equals(entry, application));
        }
    }
}
