/*
 * Each test gets a fresh RegistryTests instance, so the constructor creates an uninstall entry
 * carrying the upgrade tool's display name before every test, and Dispose deletes that entry and
 * the Regex_Location key afterwards. Between those steps the tests check how Global and
 * ProcessUtil read and write these registry locations, and how Getx64x86 chooses the bitness.
 */
using CommonUtil;
using Microsoft.Win32;
using System;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Writes under HKEY_LOCAL_MACHINE (Mono's registry when run as root) and removes what it wrote.
    /// Mono keeps key names in lower case.
    /// </summary>
    public class RegistryTests : IDisposable
    {
        const string WowCurrentVersion = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion";
        /// <summary>
        /// The uninstall path depends on the bitness Getx64x86 reports, so the entry lands under
        /// the 64-bit path only when "x64" is reported.
        /// </summary>
        readonly string uninstallKey = (Global.Getx64x86() == "x64" ? ConstData.UT_64_REG_PATH : ConstData.UT_32_REG_PATH) + @"\{testupgradetool}";

        public RegistryTests()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(uninstallKey))
            {
                key.SetValue("DisplayName", ConstData.Upgrade_Tool_Display_Name);
            }
        }

        public void Dispose()
        {
            // Passing false keeps this from throwing when a key is absent, for example
            // Regex_Location in a test that never calls InsertReg.
            Registry.LocalMachine.DeleteSubKeyTree(uninstallKey, false);
            Registry.LocalMachine.DeleteSubKeyTree(ConstData.Regex_Location, false);
        }

        [Fact]
        public void InsertRegRecordsTheInstallForProcessUtilAndTheUninstallEntry()
        {
            Global.InsertReg("/opt/ut");

            Assert.Equal("/opt/ut", ProcessUtil.GetOldUTInstallPath());
            Assert.True(ProcessUtil.IsRegeditItemExist(ConstData.Regex_Location, "Install"));
            Assert.False(ProcessUtil.IsRegeditItemExist(ConstData.Regex_Location, "NeverWritten"));
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(uninstallKey))
            {
                Assert.Equal("\"/opt/ut/ut\\uninstall.exe\" {testupgradetool}", key.GetValue("UninstallString"));
                // DWORD values are read back as int, so they are compared with the int literals 1
                // and 0.
                Assert.Equal(1, key.GetValue("NoModify"));
                Assert.Equal(1, key.GetValue("NoRepair"));
                Assert.Equal("/opt/ut/ut\\upgradetool.exe", key.GetValue("DisplayIcon"));
                Assert.Equal(0, key.GetValue("WindowsInstaller"));
            }
        }

        [Fact]
        public void IsUpgradeToolInstalledLooksForTheDisplayName()
        {
            Assert.True(Global.IsUpgradeToolInstalled());

            // Only the display name changes while the key stays, so detection depends on the
            // DisplayName value.
            Registry.LocalMachine.OpenSubKey(uninstallKey, true).SetValue("DisplayName", "Another Tool");
            Assert.False(Global.IsUpgradeToolInstalled());
        }

        [Fact]
        public void Getx64x86IsX64OnlyWithAWow64DevicePath()
        {
            // Without a DevicePath value under the WOW6432Node key the machine is reported as x86.
            Assert.Equal("x86", Global.Getx64x86());

            Registry.LocalMachine.CreateSubKey(WowCurrentVersion).SetValue("DevicePath", "drivers");
            try
            {
                Assert.Equal("x64", Global.Getx64x86());
            }
            finally
            {
                Registry.LocalMachine.OpenSubKey(WowCurrentVersion, true).DeleteValue("DevicePath");
            }
        }
    }
}
