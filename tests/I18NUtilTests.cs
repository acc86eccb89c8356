/*
 * Checks that I18NUtil's shared instance returns English or Chinese texts by key, depending on the
 * chosen language or, for Default, the thread's UI culture. Since the instance is shared, the
 * language and culture are put back after the test.
 */
using I18NResources;
using System.Globalization;
using System.Threading;
using Xunit;

namespace Tests
{
    public class I18NUtilTests
    {
        [Fact]
        public void ReadsTheEnglishTextAndNullForAnUnknownKey()
        {
            Assert.Equal("Welcome to the Setup Wizard", I18NUtil.Instance["WelcomeTitle"]);
            // GetString returns null for a key with no text instead of throwing.
            Assert.Null(I18NUtil.Instance.GetString("NoSuchKey"));
        }

        [Fact]
        public void SwitchLanguageChoosesTheTextsAndDefaultFollowsTheThread()
        {
            // The culture is saved so that the finally block can restore it together with the
            // Default language, even if an assertion fails.
            CultureInfo uiCulture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                I18NUtil.Instance.SwitchLanguage(Languages.ZH_CN);
                Assert.Equal("欢迎使用安装向导", I18NUtil.Instance["WelcomeTitle"]);
                I18NUtil.Instance.SwitchLanguage(Languages.EN_US);
                Assert.Equal("Welcome to the Setup Wizard", I18NUtil.Instance.GetString("WelcomeTitle"));

                // With Default the text follows the thread's UI culture at lookup time, so
                // changing the culture after switching still changes the result.
                I18NUtil.Instance.SwitchLanguage(Languages.Default);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-CN");
                Assert.Equal("欢迎使用安装向导", I18NUtil.Instance["WelcomeTitle"]);
            }
            finally
            {
                I18NUtil.Instance.SwitchLanguage(Languages.Default);
                Thread.CurrentThread.CurrentUICulture = uiCulture;
            }
        }
    }
}
