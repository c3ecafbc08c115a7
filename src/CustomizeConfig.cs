/*
 * Loads the screen texts and the environment settings from two XML files beside the program into
 * static dictionaries and exposes them as properties. ReadConfig must run first: it reads the text
 * file, then the settings file, and returns a code naming the first one that failed. Because the
 * dictionaries are static, every instance, even one created before loading, sees what the last
 * ReadConfig stored. Text properties fall back to the fixed system-error text for a missing key,
 * while settings properties index the dictionary directly and parse the value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SmartOtp.Utils;

namespace SmartOtp
{
    /// <summary>
    /// 画面文言(strings.xml)と環境設定(smart_otp_env.xml)を保持するクラスです。
    /// </summary>
    public class CustomizeConfig
    {
        /// <summary>
        /// Static, so every instance reads what ReadConfig loaded once at start-up.
        /// </summary>
        private static Dictionary<string, string> msg = new Dictionary<string, string>();
        /// <summary>
        /// Settings from the environment file; replaced by each ReadConfig that gets past the text
        /// file, and left as it was when the text file fails.
        /// </summary>
        private static Dictionary<string, string> env = new Dictionary<string, string>();
        private static readonly Logger logger = Logger.GetLogger(typeof(CustomizeConfig));

        // 文言ファイル、環境設定ファイルの順に読み込む
        public int ReadConfig()
        {
            XMLUtils xmlUtils = new XMLUtils();
            // The out argument replaces msg even on failure: with an empty dictionary if the
            // reader threw, or with the short dictionary it returned if entries were too few. In
            // either case the environment file is not read at all.
            if (!Read(xmlUtils.ReadCustomMsg, Const.XML_CUST_MSG_FILE, Const.XML_CUST_MSG_COUNT, out msg))
            {
                return Const.XML_READ_NG_MSG;
            }
            if (!Read(xmlUtils.ReadCustomEnv, Const.XML_CUST_ENV_FILE, Const.XML_CUST_ENV_COUNT, out env))
            {
                return Const.XML_READ_NG_ENV;
            }
            return Const.XML_READ_OK;
        }

        // プログラムのフォルダにあるファイルを読み込む。読めないか件数が足りない場合はfalse
        private static bool Read(Func<string, Dictionary<string, string>> reader, string fileName, int count,
            out Dictionary<string, string> values)
        {
            // An out parameter must be assigned on every path, including the one where reader
            // throws, so the empty dictionary is set before the call.
            values = new Dictionary<string, string>();
            try
            {
                // Resolved against the application's base folder, so the current working directory
                // does not matter.
                values = reader(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName));
                // count is a minimum: a file with extra entries passes, one with a single entry
                // too few fails.
                if (values.Count >= count)
                {
                    return true;
                }
                logger.Fatal("Too few entries in " + fileName + ". Count[" + values.Count + "]");
            }
            catch (Exception e)
            {
                // Any exception from the reader, a missing file or malformed XML alike, is logged
                // and turned into false rather than passed on.
                logger.Fatal("Reading " + fileName + " failed.", e);
            }
            return false;
        }

        // 文言を取得。読み込めていない場合はシステムエラー文言
        private static string Msg(string key)
        {
            string val;
            // Looked up on every call, so a later ReadConfig shows at once; a key absent because
            // loading failed or came up short gives Const.MSG_SYSTEM_ERROR instead of throwing.
            return msg.TryGetValue(key, out val) ? val : Const.MSG_SYSTEM_ERROR;
        }

        public string DlgCommonMsgTitle { get { return Msg("DLG_COMMON_MSG_TITLE"); } }
        public string DlgCommonMsgSyserr { get { return Msg("DLG_COMMON_MSG_SYSERR"); } }
        public string DlgTopMsgErrReadConfig { get { return Msg("DLG_TOP_MSG_ERR_READ_CONFIG"); } }
        public string DlgTopMsgErrReadCustom { get { return Msg("DLG_TOP_MSG_ERR_READ_CUSTOM"); } }
        public string DlgTopMsgErrReadAccount { get { return Msg("DLG_TOP_MSG_ERR_READ_ACCOUNT"); } }
        public string DlgSettingMsgReconfirmDel { get { return Msg("DLG_SETTING_MSG_RECONFIRM_DEL"); } }
        public string DlgAccountMsgNoDisplayName { get { return Msg("DLG_ACCOUNT_MSG_NO_DISPLAY_NAME"); } }
        public string DlgAccountMsgInvaildUid { get { return Msg("DLG_ACCOUNT_MSG_INVALID_UID"); } }
        public string DlgAccountMsgInvalidUrl { get { return Msg("DLG_ACCOUNT_MSG_INVALID_URL"); } }
        public string DlgAccountMsgNoSeed { get { return Msg("DLG_ACCOUNT_MSG_NO_SEED"); } }
        public string DlgAccountMsgInvalidSeed { get { return Msg("DLG_ACCOUNT_MSG_INVALID_SEED"); } }
        public string WindowMenuTitle { get { return Msg("WINDOW_MENU_TITLE"); } }
        public string WindowMenuBtnBrowser { get { return Msg("WINDOW_MENU_BTN_BROWSER"); } }
        public string WindowMenuBtnOtp { get { return Msg("WINDOW_MENU_BTN_OTP"); } }
        public string WindowMenuBtnSetting { get { return Msg("WINDOW_MENU_BTN_SETTING"); } }
        public string WindowOtpTitle { get { return Msg("WINDOW_OTP_TITLE"); } }
        public string WindowOtpBtnCopy { get { return Msg("WINDOW_OTP_BTN_COPY"); } }
        public string WindowOtpBtnMenu { get { return Msg("WINDOW_OTP_BTN_MENU"); } }
        public string WindowOTtpLabClipboard { get { return Msg("WINDOW_OTP_LAB_CLIPBOARD"); } }
        public string WindowSettingTitle { get { return Msg("WINDOW_SETTING_TITLE"); } }
        public string WindowSettingLabAccountList { get { return Msg("WINDOW_SETTING_LAB_ACCOUNT_LIST"); } }
        public string WindowSettingBtnAddAccount { get { return Msg("WINDOW_SETTING_BTN_ADD_ACCOUNT"); } }
        public string WindowSettingBtnEditAccount { get { return Msg("WINDOW_SETTING_BTN_EDIT_ACCOUNT"); } }
        public string WindowSettingBtnDelAccount { get { return Msg("WINDOW_SETTING_BTN_DEL_ACCOUNT"); } }
        public string WindowAccountTitle { get { return Msg("WINDOW_ACCOUNT_TITLE"); } }
        public string WindowAccountBtnRegister { get { return Msg("WINDOW_ACCOUNT_BTN_REGISTER"); } }
        public string WindowAccountBtnUpdate { get { return Msg("WINDOW_ACCOUNT_BTN_UPDATE"); } }
        public string WindowAccountBtnCancel { get { return Msg("WINDOW_ACCOUNT_BTN_CANCEL"); } }
        public string WindowAccountLabDisplayName { get { return Msg("WINDOW_ACCOUNT_LAB_DISPLAY_NAME"); } }
        public string WindowAccountLabUid { get { return Msg("WINDOW_ACCOUNT_LAB_UID"); } }
        public string WindowAccountLabUrl { get { return Msg("WINDOW_ACCOUNT_LAB_URL"); } }
        public string WindowAccountLabSeed { get { return Msg("WINDOW_ACCOUNT_LAB_SEED"); } }
        public string WindowAccountLabInterval { get { return Msg("WINDOW_ACCOUNT_LAB_INTERVAL"); } }
        public string WindowAccountLabInterval30s { get { return Msg("WINDOW_ACCOUNT_LAB_INTERVAL_30S"); } }
        public string WindowAccountLabInterval60s { get { return Msg("WINDOW_ACCOUNT_LAB_INTERVAL_60S"); } }

        /// <summary>
        /// No fallback here: a missing key throws KeyNotFoundException, so these properties need a
        /// ReadConfig that got through the settings file.
        /// </summary>
        public string EnvCustomUrlInit { get { return env["CUSTOM_URL_INIT"]; } }
        /// <summary>
        /// int.Parse throws FormatException for a non-numeric value.
        /// </summary>
        public int EnvCustomIntervalInit { get { return int.Parse(env["CUSTOM_INTERVAL_INIT"]); } }
        /// <summary>
        /// bool.Parse accepts "true" or "false" in any letter case and throws for other text such
        /// as "1".
        /// </summary>
        public bool EnvCustomUidEdit { get { return bool.Parse(env["CUSTOM_UID_EDIT"]); } }
        public bool EnvCustomUrlEdit { get { return bool.Parse(env["CUSTOM_URL_EDIT"]); } }
        public bool EnvCustomIntervalEdit { get { return bool.Parse(env["CUSTOM_INTERVAL_EDIT"]); } }
    }
}
