/*
 * Checks that ReadConfig loads the shipped text and settings files into state that every instance
 * shares, and that it returns the code of the file that failed. Failures are staged by moving a
 * shipped file aside and restoring it afterwards.
 */
using System;
using System.IO;
using Xunit;

namespace SmartOtp.Tests
{
    public class ConfigTests
    {
        [Fact]
        public void EveryInstanceSeesWhatReadConfigLoaded()
        {
            Assert.Equal(Const.XML_READ_OK, new CustomizeConfig().ReadConfig());

            CustomizeConfig conf = new CustomizeConfig();
            Assert.Equal("クリップボードに" + Environment.NewLine + "OTPをコピー", conf.WindowOtpBtnCopy);
            Assert.Equal("", conf.EnvCustomUrlInit);
            Assert.Equal(30, conf.EnvCustomIntervalInit);
            Assert.True(conf.EnvCustomUidEdit && conf.EnvCustomUrlEdit && conf.EnvCustomIntervalEdit);
        }

        [Fact]
        public void ReadConfigNamesTheFileThatFailed()
        {
            string msgFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Const.XML_CUST_MSG_FILE);
            string envFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Const.XML_CUST_ENV_FILE);

            // With only the settings file gone, the texts load and the settings failure code comes
            // back.
            Assert.Equal(Const.XML_READ_NG_ENV, ReadConfigWith(envFile, null));
            Assert.Equal(Const.XML_READ_NG_MSG, ReadConfigWith(msgFile, null));
            // A text file with a single entry is below the required count.
            Assert.Equal(Const.XML_READ_NG_MSG,
                ReadConfigWith(msgFile, "<resources><string name=\"window_menu_title\">Menu</string></resources>"));
            // A text that was not read falls back to the fixed system-error text.
            Assert.Equal(Const.MSG_SYSTEM_ERROR, new CustomizeConfig().DlgCommonMsgTitle);

            // Reloads the shipped files so tests that run later see the full configuration again.
            Assert.Equal(Const.XML_READ_OK, new CustomizeConfig().ReadConfig());
        }

        // Reads the configuration with one shipped file replaced by the content, or missing for null.
        private static int ReadConfigWith(string file, string content)
        {
            File.Move(file, file + ".bak");
            try
            {
                if (content != null)
                {
                    File.WriteAllText(file, content);
                }
                return new CustomizeConfig().ReadConfig();
            }
            finally
            {
                // File.Delete does not throw when the file is absent, so this also covers the
                // missing-file case.
                File.Delete(file);
                File.Move(file + ".bak", file);
            }
        }
    }
}
