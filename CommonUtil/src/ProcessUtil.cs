/*
 * Reads values from HKLM through the default registry view. IsRegeditItemExist reports whether a
 * named value exists under a key path, and GetOldUTInstallPath returns the Install value that
 * Global.InsertReg writes under ConstData.Regex_Location. A missing key or value gives false or
 * null instead of throwing.
 */
using Microsoft.Win32;

namespace CommonUtil
{
    /// <summary>
    /// 操作注册表
    /// </summary>
    public class ProcessUtil
    {


        /// <summary>
        /// 判断指定的注册表项是否存在
        /// </summary>
        /// <param name="keyPath"></param>
        /// <param name="keyName"></param>
        /// <returns></returns>
        public static bool IsRegeditItemExist(string keyPath, string keyName)
        {
            RegistryKey regLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);
            RegistryKey itemKey = regLocalMachine.OpenSubKey(keyPath);
            // A missing key leaves itemKey null and the ?. chain gives null, so the result is
            // false; a value that exists, even an empty string, gives true.
            object value = itemKey?.GetValue(keyName);
            itemKey?.Close();
            regLocalMachine?.Close();
            return value != null;
        }


        /// <summary>
        /// 从注册表查找旧的安装路径。
        /// </summary>
        /// <returns></returns>
        public static string GetOldUTInstallPath()
        {
            RegistryKey regLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);
            RegistryKey installKey = regLocalMachine.OpenSubKey(ConstData.Regex_Location);
            // A value that is not a string is turned into text with ToString; when the value is
            // absent the result is null, not an empty string.
            string keyvalue = installKey?.GetValue("Install")?.ToString();
            installKey?.Close();
            regLocalMachine?.Close();
            return keyvalue;
        }
    }
}
