/*
 * Serves translated setup-wizard text from the TLPCI18N resources through one shared I18NUtil
 * instance. The static constructor creates that instance once through the nested Nest holder.
 * Callers read text through the indexer or GetString.
 */
using System;
using System.Text;

namespace I18NResources
{
    public enum Languages{
        Default,/*默认应用程序语言*/
        ZH_CN,/*简体中文*/
        EN_US/*英语，美国*/
    }
    public class I18NUtil
    {

        /// <summary>
        /// Starts as Languages.Default and changes only through SwitchLanguage.
        /// </summary>
        Languages language;

        /// <summary>
        /// 	为了保证在高并发下单例模式的唯一性。采用了嵌套类的方式。
        /// </summary>
        private class Nest
        {
            private I18NUtil instance;
            public Nest() { instance = new I18NUtil(); }
            public I18NUtil Instance { get => instance; }
        }
        static Nest nest;
        static I18NUtil()
        {
            // The runtime runs this once, before Instance is first read, so every caller shares
            // one object.
            nest = new Nest();
        }

        /// <summary>
        /// 	获取单例类的唯一实例
        /// </summary>
        public static I18NUtil Instance { get => nest.Instance; }

        /// <summary>
        /// 切换程序语言
        /// </summary>
        /// <param name="language">程序语言</param>
        public void SwitchLanguage(Languages language)
        {
            this.language = language;
        }

        /// <summary>
        /// 根据键值和获取模式来获取对应某种语言下的文本内容
        /// </summary>
        /// <param name="index">键值</param>
        /// <param name="mode">获取模式</param>
        /// <returns>对应资源文件下的字符串；</returns>
        public string this[string index, string mode = ""]
        {
            get { return GetString(index, mode); }
        }
        /// <summary>
        /// 根据键值对应获取某种语言模式下对应的值
        /// </summary>
        /// <param name="key">键值</param>
        /// <param name="mode">获取模式</param>
        /// <returns>对应资源文件下的字符串；</returns>
        public string GetString(string key, string mode = "")       //参数没用到，默认resx获取方式
        {

            // A new manager is created on each call, using the resources tied to the TLPCI18N
            // type.
            System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager(typeof(I18NResources.TLPCI18N));

            try
            {
                // Languages.Default uses the thread's current UI culture, ZH_CN and EN_US their own
                // culture; an unknown key returns null.
                return resourceManager.GetString(key, language == Languages.Default ? null : new System.Globalization.CultureInfo(language.ToString().Replace('_', '-')));
            }
            catch (Exception e)
            {

                // A failed lookup, such as a missing resource set, returns the exception text in
                // place of the interface string.
                return e.Message;
            }
        }
    }
}
