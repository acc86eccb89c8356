/*
 * Checks Global's config lookup, ending of adb processes and elevation check. Parallel test runs
 * are turned off for the whole assembly because several tests change process-wide state such as
 * the current language, the default web proxy and the registry.
 */
using CommonUtil;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class GlobalTests
    {
        [Fact]
        public void GetAppConfigMatchesKeyInAnyCaseAndGivesEmptyForMissingKey()
        {
            // The lower-case key still finds the ServerURL entry, and a missing key gives an empty
            // string rather than null.
            Assert.Equal("http://127.0.0.1:8000", Global.GetAppConfig("serverurl"));
            Assert.Equal("", Global.GetAppConfig("NoSuchKey"));
        }

        [Fact]
        public void StopUpgradeToolProgressEndsAdb()
        {
            // A copy of /bin/sleep named adb gives a 60-second process with that name, which
            // StopUpgradeToolProgress is expected to end within five seconds.
            string adb = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName, "adb");
            File.Copy("/bin/sleep", adb);
            Process process = Process.Start(adb, "60");

            Assert.True(Global.StopUpgradeToolProgress());
            Assert.True(process.WaitForExit(5000));
            Directory.Delete(Path.GetDirectoryName(adb), true);
        }

        [Fact]
        public void CheckAdministratorReturnsWhenElevated()
        {
            // This passes only if the check returns normally, so the tests must run elevated.
            Global.CheckAdministrator();
        }
    }
}
