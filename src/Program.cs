/*
 * Starts the Windows Forms application after checking, in order, that logging can be set up, the
 * configuration can be read and the stored accounts can be loaded; any failure shows a dialog and
 * exits with code 1. It then opens the menu form, and unhandled UI-thread exceptions go to a
 * handler that reports, logs and terminates.
 */
using System;
using System.Windows.Forms;
using SmartOtp;
using SmartOtp.Forms;
using log4net;

namespace SmartOtp
{
    /// <summary>
    /// アプリケーションのメインスレッドです
    /// </summary>
    static class Program
    {
        private static CustomizeConfig conf;
        private static Logger logger;

        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです
        /// </summary>
        [STAThread]
        static void Main()
        {
            // This is registered first so that exceptions raised on the UI thread after startup
            // reach the handler below.
            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);

            try
            {
                logger = Logger.GetLogger(typeof(Program));
            }
            catch (Exception)
            {
                // No configuration is loaded yet, so the message text comes from Const instead of
                // conf.
                MessageBox.Show(Const.MSG_SYSTEM_ERROR, "", MessageBoxButtons.OK);
                Environment.Exit(1);
            }

            conf = new CustomizeConfig();
            int ret = conf.ReadConfig();
            if (ret != Const.XML_READ_OK)
            {
                // An environment read failure shows a different dialog text from any other non-OK
                // result.
                if (ret == Const.XML_READ_NG_ENV)
                {
                    MessageBox.Show(conf.DlgTopMsgErrReadConfig, conf.DlgCommonMsgTitle, MessageBoxButtons.OK);
                }
                else
                {
                    MessageBox.Show(conf.DlgTopMsgErrReadCustom, conf.DlgCommonMsgTitle, MessageBoxButtons.OK);
                }
                Environment.Exit(1);
            }

            AppStorage appStorage = new AppStorage();
            if (appStorage.ReadAccounts() == null)
            {
                MessageBox.Show(conf.DlgTopMsgErrReadAccount, conf.DlgCommonMsgTitle, MessageBoxButtons.OK);
                Environment.Exit(1);
            }

            // These calls come before the first form is created, as Windows Forms requires for
            // SetCompatibleTextRenderingDefault.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MenuForm());
        }
        static public void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            // The dialog text comes from conf, so this handler depends on the configuration loaded
            // in Main.
            MessageBox.Show(conf.DlgCommonMsgSyserr, conf.DlgCommonMsgTitle, MessageBoxButtons.OK);
            logger.Fatal("An unexpected error occurred.", e.Exception);
            Environment.Exit(1);
        }
    }
}
