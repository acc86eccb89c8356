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
            RegistryKey regLocalMachine = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Default);
            RegistryKey registryKey1 = regLocalMachine.OpenSubKey(keyPath);
            object value = registryKey1?.GetValue(keyName);
            registryKey1?.Close();
            regLocalMachine?.Close();
            return value != null ? true : false;
        }


        /// <summary>
        /// 从注册表查找旧的安装路径。
        /// </summary>
        /// <returns></returns>
        public static string GetOldUTInstallPath()
        {
            RegistryKey regLocalMachine =Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Default);
            RegistryKey registryKey1 = regLocalMachine.OpenSubKey(ConstData.Regex_Location);
            string keyvalue = registryKey1?.GetValue("Install")?.ToString();
            registryKey1?.Close();
            regLocalMachine?.Close();
            return keyvalue;
        }
    }
}
