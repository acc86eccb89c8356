/*
 * Extracts every entry of a zip archive into a target folder with DotNetZip, reading entry names
 * in the system's default ANSI code page.
 */
using Ionic.Zip;
using System;
using System.Text;

namespace CommonUtil
{
    public class ZipUtil
    {
        /// <summary>
        /// 解压文件
        /// </summary>
        /// <param name="strZipPath"></param>
        /// <param name="strUnZipPath"></param>
        /// <param name="overWrite"></param>
        /// <returns></returns>
        public static bool Decompression(string strZipPath, string strUnZipPath, bool overWrite)
        {
            try
            {
                ReadOptions options = new ReadOptions();
                options.Encoding = Encoding.Default;
                using (ZipFile zip = ZipFile.Read(strZipPath, options))
                {
                    foreach (ZipEntry item in zip)
                    {
                        // overWrite true replaces existing files silently; false keeps existing
                        // files and moves on. Any exception, such as a missing or corrupt archive,
                        // returns false, and entries already extracted stay on disk.
                        if (overWrite)
                        {
                            item.Extract(strUnZipPath, ExtractExistingFileAction.OverwriteSilently);
                        }
                        else
                        {
                            item.Extract(strUnZipPath, ExtractExistingFileAction.DoNotOverwrite);
                        }
                    }

                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            } 
        }
    }
}
