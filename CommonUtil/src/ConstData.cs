/*
 * Holds the settings the rest of CommonUtil shares, as public static strings: a registry subkey
 * for the program's own install data, the display name matched against Uninstall entries, a
 * default install folder name, archive, folder and executable names for packages and drivers, and
 * Uninstall registry paths. Global reads Regex_Location, Upgrade_Tool_Display_Name and both
 * UT_*_REG_PATH values, and ProcessUtil reads Regex_Location. They are static fields rather than
 * const, so code could reassign them while running.
 */
namespace CommonUtil
{
    public class ConstData
    {

        public ConstData()
        {
        }



        /// <summary>
        /// 集中管理注册表路径
        /// </summary>
        public static string Regex_Location = @"SOFTWARE\\Dalradex\\SUA_Ixtelin";

        #region 需要卸载的应用程序在添加或删除程序显示的名称。
        /// <summary>
        /// Global compares this with the DisplayName of each Uninstall subkey using exact,
        /// case-sensitive string equality, so it must match the registered name character for
        /// character.
        /// </summary>
        public static string Upgrade_Tool_Display_Name = @"Dalradex Soft Assistant Tool - Ixtelin";
        #endregion

        #region 安装路径
        public static string Default_Install_Path = @"Dalradex Software Upgrade Assistant - Ixtelin";
        #endregion




        //TLpc
        public static string TLPC_Name = @"TL_PC.exe";

        public static string TLPC_Dir = @"TL_PC";


        public static string Installation_Name = @"Installation.zip";
        public static string Installation_Dir = @"Installation";
        public static string InstallationExcute_Name = @"Setup.exe";


        //驱动文件名称
        //UT Setup.exe 方式安装
        public static string UpgradeTool_MSI = @"UpgradeToolSetup.msi";

        //UTM
        public static string UpgradeMonitorTool_MSI = @"UTM_setup.msi";

        //驱动压缩助文件名称
        public static string Driver_Name = @"TL_Drive.zip";
        //驱动目录
        public static string Driver_Dir = @"TL_Drive";

        //XP5驱动执行文件名，XP8驱动执行文件名
        public static string XP5DriverExcute_Name = @"GARLARIA_XP5S_Drivers.msi";
        public static string XP8DriverExcute_Name = @"Setup.exe";
        public static string XP3DriverExecute_Name = "Garlaria_XP3_Driver_Setup.msi";

        /// <summary>
        /// These are relative key paths with no hive prefix, so whoever opens them chooses the hive
        /// and the registry view.
        /// </summary>
        public static string XP8DriverPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{9569AAF6-CF5A-4FC6-A153-D4A704BFDE4B}_is1";
        public static string XP812DriverPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{34BC39AF-F850-496E-9051-1E8488D2653D}_is1";
        public static string XP5DriverPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{EF6B2AED-AF67-4D3A-9416-B5C690FDA6AB}";
        public static string XP3DriverPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{2243373E-1171-4378-A5F0-58EDAE298B1C}";

        /// <summary>
        /// Global chooses between these two paths using Getx64x86, so on a 64-bit OS it looks in
        /// the Wow6432Node branch, where 32-bit programs register.
        /// </summary>
        public static string UT_64_REG_PATH = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
        public static string UT_32_REG_PATH = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

    }
}
