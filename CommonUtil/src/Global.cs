/*
 * Gathers Windows helpers for an installer-style program, plus small HTTP and JSON transfer code.
 * Global reads app settings, restarts itself elevated when not an administrator, and writes a
 * batch file that deletes a path and then itself. It also reports the OS version and bitness,
 * kills processes by name, and finds or edits the Uninstall entry whose DisplayName equals
 * ConstData.Upgrade_Tool_Display_Name, picking the Uninstall root through Getx64x86. TransferUtil
 * sends form-style GET and POST requests, turns a GET reply into ResponseDto and DataDto with
 * Newtonsoft.Json, and streams a URL to a file.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security.Principal;
using System.Text;

namespace CommonUtil
{
    public class Global
    {
        /// <summary>
        /// Release环境server 地址
        /// </summary>
        public static string Release_ServerURL = @"http://203.0.113.10:4200";


        public static string GetAppConfig(string strKey)
        {
            // Enumerating AppSettings yields the key strings, so each item is a key compared
            // case-insensitively; a key that is present returns its value through the indexer, and
            // one that is absent returns string.Empty rather than null.
            foreach (var item in ConfigurationManager.AppSettings)
            {
                // ignore  case
                if (string.Equals(item as string, strKey, StringComparison.OrdinalIgnoreCase))
                {
                    return ConfigurationManager.AppSettings[strKey];
                }
            }
            return string.Empty;
        }


        /// <summary>
        /// 确认管理员权限
        /// </summary>
        /// <param name="args">启动参数</param>
        public static void CheckAdministrator(string args = "")
        {
            //确认是否有管理员权限  
            WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            // When not an administrator, a new copy of the same executable is started with the
            // runas verb, which needs UseShellExecute, and the same arguments. This process then
            // exits with code 0 whether or not that launch worked, so a declined elevation prompt
            // just ends the program. When already elevated, the method returns and the caller
            // carries on.
            if (!principal.IsInRole(WindowsBuiltInRole.Administrator))
            {

                ProcessStartInfo startInfo = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName);
                startInfo.Arguments = args;
                startInfo.UseShellExecute = true;
                //以管理员权限启动  
                startInfo.Verb = "runas";
                try
                {
                    Process.Start(startInfo);
                }
                catch (Exception)
                { }
                Environment.Exit(0);
            }
        }


        /// <summary>
        /// 删除自身
        /// </summary>
        /// <param name="autoExit">是否自动退出程序</param>
        public static void DeleteSelf(string path = "", bool autoExit = true)
        {
            // An empty path falls back to the application's base directory.
            path = string.IsNullOrEmpty(path) ? AppDomain.CurrentDomain.BaseDirectory : path;
            string batPath = Path.Combine(@"C:\", @"remove.bat");

            StreamWriter streamWriter = new StreamWriter(batPath, false, Encoding.Default);
            // choice with /T 5 and default y waits about five seconds with no input, which gives
            // this process time to exit before the del lines run. The last line deletes the batch
            // file itself.
            streamWriter.WriteLine("choice /T 5 /C ync /CS /D y /n");
            streamWriter.WriteLine(string.Format("del \"{0}\" /q", path));
            streamWriter.WriteLine(string.Format("del \"{0}\" /q", batPath));
            // Closing flushes the lines to disk before the batch file is started.
            streamWriter.Close();

            ProcessStartInfo info = new ProcessStartInfo(batPath);
            info.WindowStyle = ProcessWindowStyle.Hidden;
            Process.Start(info);

            // With autoExit, the process ends with code 0 straight after starting the hidden
            // batch, within its five-second wait.
            if (autoExit)
                Environment.Exit(0);
        }


        /// <summary>
        /// 获取win7 或 win10 的未安装则返回 0
        /// </summary>
        public static int GetWindowsVersion()
        {
            // Maps Environment.OSVersion.Version to a label: from 6.1 up to but not including 6.2
            // gives 7; from 6.2 up to but not including 10.0 gives 8; 10.0 and above gives 10;
            // anything below 6.1 gives 0. For example, 6.3.9600 falls in the 8 band, and 6.1.7601
            // gives 7 because Version(6,1) compares lower than it.
            Version version7 = new Version(6, 1);
            Version version8 = new Version(6, 2);
            Version version10 = new Version(10, 0);
            if (Environment.OSVersion.Version >= version7 && Environment.OSVersion.Version < version8)
            {
                return 7;
            }
            else if (Environment.OSVersion.Version >= version8 && Environment.OSVersion.Version < version10)
            {
                return 8;
            }
            else if (Environment.OSVersion.Version >= version10)
            {
                return 10;
            }
            return 0;
        }



        /// <summary>
        /// 获取当前是x64 还是x86 操作系统
        /// </summary>
        public static string Getx64x86()
        {
            // Registry.GetValue returns null when the WOW6432Node key is absent and returns the
            // null default when DevicePath is absent, so either case gives "x86" and anything else
            // gives "x64".
            if (Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion", "DevicePath", null) == null)
            {
                return "x86";
            }
            else
            {
                return "x64";
            }
        }

        /// <summary>
        /// 停止当前Upgrade Tool进程，停止adb 进程
        /// </summary>
        /// <returns></returns>
        public static bool StopUpgradeToolProgress()
        {
            // Every process named UpgradeTool is killed, then every adb process. Kill only asks
            // for termination and nothing here waits for exit. Any exception stops the loops and
            // returns false, and processes not yet reached keep running.
            try
            {
                Process[] ProList = Process.GetProcessesByName("UpgradeTool");
                if (ProList != null)
                    foreach (Process p in ProList) //杀掉当前 Upgrade 进程
                    {
                        p.Kill();
                    }

                //停止adb 进程
                ProList = Process.GetProcessesByName("adb");
                if (ProList != null)
                    foreach (Process p in ProList) //杀掉当前 adb 进程
                    {
                        p.Kill();
                    }
                return true;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// 查询到UT 是否被安装了
        /// </summary>
        /// <returns></returns>
        public static bool IsUpgradeToolInstalled()
        {
            try
            {
                // Returns true at the first subkey whose DisplayName matches. Any exception, such
                // as a subkey that cannot be opened, gives false, the same answer as when nothing
                // matches.
                string UT_REG_PATH = Getx64x86().Equals("x64")?ConstData.UT_64_REG_PATH: ConstData.UT_32_REG_PATH;

                RegistryKey UT_REG = Registry.LocalMachine.OpenSubKey(UT_REG_PATH);
                foreach (var item in UT_REG.GetSubKeyNames())
                {
                    RegistryKey itemKey = UT_REG.OpenSubKey(item);
                    var displayName = itemKey.GetValue("DisplayName");
                    itemKey.Close();
                    if (displayName != null && displayName.ToString().Equals(ConstData.Upgrade_Tool_Display_Name))
                    {
                        UT_REG.Close();
                        return true;
                    }
                }
                UT_REG.Close();
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }



        /// <summary>
        /// 修改注册表
        /// </summary>
        /// <param name="installPath"></param>
        public static void InsertReg(string installPath)
        {
            // Works in two steps: first it rewrites the existing Uninstall entry whose DisplayName
            // matches, then it records paths under ConstData.Regex_Location. No Uninstall entry is
            // created when none matches, so the first step depends on the installer's entry
            // already being there, and both steps need write access to HKLM.
            string UT_REG_PATH = Getx64x86().Equals("x64") ? ConstData.UT_64_REG_PATH : ConstData.UT_32_REG_PATH;

            #region 将Upgrade tool 的uninstall 信息写入到操作系统WINDOWS\Uninstall 目录下
            RegistryKey Uninstall_Keys = Registry.LocalMachine.OpenSubKey(UT_REG_PATH);

            foreach (string item in Uninstall_Keys.GetSubKeyNames())
            {
                // Opened writable because values are set on the matching key.
                var temp_Uninstall_keys = Uninstall_Keys.OpenSubKey(item, true);
                var displayName = temp_Uninstall_keys.GetValue("DisplayName");

                if (displayName != null && displayName.ToString().Equals(ConstData.Upgrade_Tool_Display_Name))
                {
                    var uninstall = $"\"{Path.Combine(installPath, @"ut\uninstall.exe")}\" {item}";
                    temp_Uninstall_keys.SetValue("UninstallString", uninstall, RegistryValueKind.ExpandString);
                    // In Uninstall entries, NoModify and NoRepair set to 1 hide the Modify and
                    // Repair options, and WindowsInstaller 0 marks the entry as not handled by
                    // Windows Installer.
                    temp_Uninstall_keys.SetValue("NoModify", 1, RegistryValueKind.DWord);
                    temp_Uninstall_keys.SetValue("NoRepair", 1, RegistryValueKind.DWord);
                    temp_Uninstall_keys.SetValue("DisplayIcon", Path.Combine(installPath, @"ut\upgradetool.exe"));
                    temp_Uninstall_keys.SetValue("WindowsInstaller", 0);
                    temp_Uninstall_keys.Close();
                    // Only the first match is changed; that key is closed before the break, and
                    // keys that don't match are closed at the bottom of the loop.
                    break;
                }
                temp_Uninstall_keys.Close();
            }
            Uninstall_Keys.Close();
            #endregion

            //将Upgrade tool 的信息存储到register中
            RegistryKey regLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);
            // CreateSubKey opens the key if it already exists, so a repeat install overwrites the
            // same values.
            RegistryKey installKey = regLocalMachine.CreateSubKey(ConstData.Regex_Location);

            installKey.SetValue("DisplayName", "Upgrade Tool");
            installKey.SetValue("DisplayIcon", $"\"{Path.Combine(installPath, @"ut\UpgradeTool.exe")}\"");
            // ProcessUtil.GetOldUTInstallPath reads Install back; CurrentVersion is set to the
            // same path.
            installKey.SetValue("Install", installPath);
            installKey.SetValue("CurrentVersion", installPath);
            installKey.Close();
            regLocalMachine.Close();
        }



    }
    /// <summary>
    /// The field names match the JSON properties msg, code and data; Json.NET ignores extra
    /// properties such as id or md5 in TestData.DebugRequest.
    /// </summary>
    public class ResponseDto
    {
        public string msg;
        public string code;
        public DataDto data;


    }
    public class DataDto
    {
        public string toolName;
        public string toolUrl;
        public string toolVersion;
        public long packageSize;
    }



    /// <summary>
    /// DebugRequest uses single-quoted JSON, which Json.NET accepts when reading.
    /// </summary>
    public class TestData
    {

        /// <summary>
        /// Upgrade Tool Debug 响应数据
        /// </summary>
        public const string DebugRequest = @"{'code':'0','msg':'success','data':{'id':18,'toolType':'tlpc','toolName':'tlpc_win10_x86_1.0.2.exe','toolUrl':'http://203.0.113.20:11124/resources/tool/2018-12-10/tlpc_win10_x86_1.0.2.exe','md5':'fdsa234fdwfdsaer4423','winOs':'win10','x86X64':'x86','toolVersion':'1.0.2','status':null,'createTime':1545019719000,'createUser':null,'product':null,'packageSize':234546.0,'describtion':'魂牵梦萦sdf32'}}";

        public const string DebugtoolUrl = "";

        public const string DebugFilePath = @"Dalradex\SUA";

    }


    public class TransferUtil
    {
        /// <summary>
        /// Posts an empty dictionary, so Post writes no body, and the reply string is thrown away.
        /// </summary>
        public void UploadReport()
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            Post("http://203.0.113.20:11124/api/windows/flashReport", param);
        }

        /// <summary>
        /// POST
        /// </summary>
        /// <param name="url"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public static string Post(string url, Dictionary<string, object> param = null)
        {
            string result = "";
            HttpWebRequest req = WebRequest.Create(url) as HttpWebRequest;
            req.UserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64) AppleWebKit/535.1 (KHTML, like Gecko) Chrome/14.0.835.163 Safari/535.1";
            req.ContentType = "application/x-www-form-urlencoded;charset=utf-8";
            req.Accept = "text/html,application/xhtml+xml,*/*";
            req.Method = "POST";
            if (param != null && param.Count > 0)
            {
                // id=1&name=test格式
                StringBuilder builder = new StringBuilder();
                foreach (var item in param)
                {
                    // Pairs are joined without URL encoding; for example, {a:1, b:"x y"} becomes
                    // a=1&b=x y& before the trailing & is removed.
                    builder.Append(string.Format("{0}={1}&", item.Key, item.Value));
                }
                builder = builder.Remove(builder.Length - 1, 1);
                byte[] buffer = Encoding.UTF8.GetBytes(builder.ToString());
                // ContentLength has to be set before GetRequestStream opens the body.
                req.ContentLength = buffer.Length;
                using (Stream stream = req.GetRequestStream())
                {
                    stream.Write(buffer, 0, buffer.Length);
                }
            }

            // 响应内容
            using (HttpWebResponse resp = req.GetResponse() as HttpWebResponse)
            {
                // GetResponse already throws WebException for most error codes, so this throw
                // covers other non-200 statuses that arrive normally, such as 204.
                if (resp.StatusCode == HttpStatusCode.OK)
                {
                    using (StreamReader reader = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
                    {
                        result = reader.ReadToEnd();
                    }
                }
                else
                {
                    throw new Exception(resp.StatusDescription);
                }
            }

            return result;
        }

        /// <summary>
        /// GET
        /// </summary>
        /// <param name="url"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public static string Get(string url, Dictionary<string, object> param = null)
        {
            string result = "";
            if (param != null && param.Count > 0)
            {
                StringBuilder builder = new StringBuilder();
                foreach (var item in param)
                {
                    builder.Append(string.Format("{0}={1}&", item.Key, item.Value));
                }
                // Same pair format as Post, added as a query string; for example, url /api with
                // {id:1, name:a} becomes /api?id=1&name=a, and values are not escaped.
                url = url + "?" + builder.Remove(builder.Length - 1, 1).ToString();
            }

            // 待请求参数
            HttpWebRequest req = WebRequest.Create(url) as HttpWebRequest;
            req.UserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64) AppleWebKit/535.1 (KHTML, like Gecko) Chrome/14.0.835.163 Safari/535.1";
            req.Accept = "text/html,application/xhtml+xml,*/*";
            req.Method = "GET";
            req.ContentType = "application/x-www-form-urlencoded;charset=UTF-8";

            // 响应内容
            using (HttpWebResponse resp = req.GetResponse() as HttpWebResponse)
            {
                if (resp.StatusCode == HttpStatusCode.OK)
                {
                    using (StreamReader reader = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
                    {
                        result = reader.ReadToEnd();
                    }
                }
                else
                {
                    throw new Exception(resp.StatusDescription);
                }
            }

            return result;
        }

        public static ResponseDto GetResponseDto(string url, Dictionary<string, object> param = null)
        {
            // Throws whatever Get throws, and a reply body that is not JSON makes
            // DeserializeObject throw.
            return JsonConvert.DeserializeObject<ResponseDto>(Get(url, param));
        }

        public static bool Download(string url, string path, string fileName)
        {
            string filePath = Path.Combine(path, fileName);
            // The delete runs outside the try, so a locked file throws here instead of returning
            // false; deleting first means the Append mode starts from an empty file.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            try
            {
                using (FileStream fileStream = new FileStream(filePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                {
                    var httpWebRequest = WebRequest.Create(url) as HttpWebRequest;
                    using (Stream responseStream = httpWebRequest.GetResponse().GetResponseStream())
                    {
                        byte[] buffer = new byte[1024];
                        // Copies the body in chunks of 1024 bytes until Read returns 0 at the end
                        // of the stream.
                        int size = responseStream.Read(buffer, 0, buffer.Length);
                        while (size > 0)
                        {
                            fileStream.Write(buffer, 0, size);
                            size = responseStream.Read(buffer, 0, buffer.Length);
                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                // an error status comes with its response, which holds the connection until it is closed
                (e as WebException)?.Response?.Close();
                // Any failure returns false, and a partly written file is left in place.
                return false;
            }
        }

    }
}
