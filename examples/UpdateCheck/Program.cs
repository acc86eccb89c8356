/*
 * Looks up the tlpc tool build matching this machine's Windows version and bitness on the server
 * named by the ServerURL setting, downloads it into the folder given as the first argument and
 * unpacks it there if it is a .zip, overwriting existing files. The optional second argument picks
 * the message language before any text is printed. Exit code 2 means bad usage, 1 a failed lookup,
 * download or unpack, and 0 success.
 */
using CommonUtil;
using I18NResources;
using System;
using System.Collections.Generic;
using System.IO;

namespace UpdateCheck
{
    /// <summary>
    /// Asks the update server named in App.config for this machine's "tlpc" tool, downloads it into FOLDER
    /// and unpacks it there when it is a .zip.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: UpdateCheck.exe FOLDER [ZH_CN|EN_US]");
                return 2;
            }
            if (args.Length > 1)
            {
                // Parsing ignores case, so "zh_cn" works as well as "ZH_CN". A name that is not a
                // Languages member makes Enum.Parse throw, and nothing here catches it.
                I18NUtil.Instance.SwitchLanguage((Languages)Enum.Parse(typeof(Languages), args[1], true));
            }

            // The server picks the package from these three values; for example, Windows 10 on a
            // 64-bit system sends winOs "win10" and x86X64 "x64".
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "toolType", "tlpc" },
                { "winOs", "win" + Global.GetWindowsVersion() },
                { "x86X64", Global.Getx64x86() },
            };
            ResponseDto response = TransferUtil.GetResponseDto(Global.GetAppConfig("ServerURL") + "/api/windows/tool", param);
            // The server answers with a null data when no package fits (the tests show code "1" in
            // that case), and msg carries its explanation.
            if (response.data == null)
            {
                Console.WriteLine(response.msg);
                return 1;
            }

            Console.WriteLine(I18NUtil.Instance["InstallingCaption"]);
            // CreateDirectory also succeeds when the folder already exists, and its FullName
            // resolves a relative FOLDER against the current directory.
            string folder = Directory.CreateDirectory(args[0]).FullName;
            // This must be the same name Download saves under, because the extension check and the
            // unpacking both use this path.
            string package = Path.Combine(folder, response.data.toolName);
            if (!TransferUtil.Download(response.data.toolUrl, folder, response.data.toolName))
            {
                Console.WriteLine("download failed: " + response.data.toolUrl);
                return 1;
            }
            Console.WriteLine($"{response.data.toolName} {response.data.toolVersion} ({response.data.packageSize} bytes) -> {package}");
            // Packages that are not .zip are left as downloaded; the ordinal ignore-case
            // comparison also accepts ".ZIP".
            if (Path.GetExtension(package).Equals(".zip", StringComparison.OrdinalIgnoreCase))
            {
                if (!ZipUtil.Decompression(package, folder, true))
                {
                    Console.WriteLine("unpacking failed: " + package);
                    return 1;
                }
                Console.WriteLine("unpacked into " + folder);
            }
            Console.WriteLine(I18NUtil.Instance["FinishCaption"]);
            return 0;
        }
    }
}
