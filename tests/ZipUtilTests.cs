/*
 * Builds a small zip with DotNetZip in a temporary folder that is deleted after each test, then
 * checks ZipUtil.Decompression. It extracts every entry including subfolders, replaces existing
 * files only when the third argument is true, and returns false instead of throwing on a missing
 * or broken archive.
 */
using CommonUtil;
using Ionic.Zip;
using System;
using System.IO;
using Xunit;

namespace Tests
{
    public class ZipUtilTests : IDisposable
    {
        readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void DecompressionExtractsAllEntriesAndOverwritesOnlyWhenAsked()
        {
            string zipPath = Path.Combine(folder, "package.zip");
            using (ZipFile zip = new ZipFile())
            {
                zip.AddEntry("Setup.exe", "setup");
                // The folder part of this entry name checks that subfolders are created on
                // extraction.
                zip.AddEntry("TL_Drive/driver.inf", "driver");
                zip.Save(zipPath);
            }
            string target = Path.Combine(folder, "out");
            Directory.CreateDirectory(target);
            // An older Setup.exe is already in the target, so the overwrite flag can be seen in
            // what is read back.
            File.WriteAllText(Path.Combine(target, "Setup.exe"), "old");

            // With overwrite false the call still succeeds and extracts the new driver file, but
            // the existing Setup.exe keeps "old".
            Assert.True(ZipUtil.Decompression(zipPath, target, false));
            Assert.Equal("old", File.ReadAllText(Path.Combine(target, "Setup.exe")));
            Assert.Equal("driver", File.ReadAllText(Path.Combine(target, "TL_Drive", "driver.inf")));

            Assert.True(ZipUtil.Decompression(zipPath, target, true));
            Assert.Equal("setup", File.ReadAllText(Path.Combine(target, "Setup.exe")));
        }

        [Fact]
        public void DecompressionOfAMissingOrBrokenZipIsFalse()
        {
            string broken = Path.Combine(folder, "broken.zip");
            File.WriteAllText(broken, "not a zip");

            // Both a path with no file and a file whose contents are not a zip give false rather
            // than an exception.
            Assert.False(ZipUtil.Decompression(Path.Combine(folder, "missing.zip"), folder, true));
            Assert.False(ZipUtil.Decompression(broken, folder, true));
        }
    }
}
