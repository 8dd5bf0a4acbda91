/*
 * Checks that an application path is ignored when it matches the wildcard path of a checked entry
 * in the IgnoredApplications setting, and stops being ignored once that entry is unchecked. The
 * test resets the setting to its default value and edits the list through
 * GetBlacklistedApplications and SetBlacklistedApplications. It then restores the prior value
 * afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using DalveTro.Common.Properties;
using DalveTro.Common.Types;
using DalveTro.Common.Util;
using Xunit;

namespace DalveTro.Tests
{
    /// <summary>
    /// Ignored applications: the stored list's wildcard paths decide whose clips are dropped.
    /// </summary>
    public class IgnoredApplicationsTests
    {
        [Fact]
        public void ClipsOfListedApplicationsAreIgnoredUntilTheEntryIsUnchecked()
        {
            // Saved so the finally block can put back whatever value was there before the test.
            var stored = Settings.Default.IgnoredApplications;
            // The shipped list (Mono's settings store does not keep this value across runs).
            Settings.Default.IgnoredApplications = (string)Settings.Default.Properties["IgnoredApplications"].DefaultValue;
            try
            {
                // The first two paths match entries of the default list, while notepad does not.
                Assert.True(BlacklistedApplicationsHelper.IsApplicationBlacklisted(@"C:\Program Files\KeePass\KeePass.exe"));
                Assert.True(BlacklistedApplicationsHelper.IsApplicationBlacklisted(@"C:\Apps\lastapp_x64.exe"));
                Assert.False(BlacklistedApplicationsHelper.IsApplicationBlacklisted(@"C:\Windows\notepad.exe"));

                var applications = BlacklistedApplicationsHelper.GetBlacklistedApplications().ToList();
                // Unchecking keeps the entry in the list but stops it from matching.
                applications.Single(a => a.DisplayName == "KeePass").IsBlacklisted = false;
                // In this pattern * covers the folder part and ? covers one character.
                // C:\Windows\NOTEPAD.EXE matches even though it is in upper case.
                applications.Add(new ApplicationInfo { IsBlacklisted = true, DisplayName = "Notes", Path = "*notep?d.exe" });
                // The whole edited list is written back in one call.
                BlacklistedApplicationsHelper.SetBlacklistedApplications(applications);

                Assert.False(BlacklistedApplicationsHelper.IsApplicationBlacklisted(@"C:\Program Files\KeePass\KeePass.exe"));
                Assert.True(BlacklistedApplicationsHelper.IsApplicationBlacklisted(@"C:\Windows\NOTEPAD.EXE"));
            }
            finally
            {
                Settings.Default.IgnoredApplications = stored;
            }
        }
    }
}
