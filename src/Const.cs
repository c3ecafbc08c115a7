/*
 * Gathers shared constants. They cover seed sizes in bytes and Base32 characters, seed separators,
 * allowed intervals, the OTP digit count, sort flags, screen modes, XML read results, validation
 * result codes, and the names of the account, environment and message XML files and their roots.
 */
using System;

namespace SmartOtp {
    // 定数
    internal static class Const {
        /// <summary>
        /// TOTP picks the HMAC by these byte lengths: 10, 20 and 40 use SHA-1, 32 uses SHA-256 and
        /// 64 uses SHA-512.
        /// </summary>
        public const int SEED_BYTE_LEN_10 = 10;
        public const int SEED_BYTE_LEN_20 = 20;
        public const int SEED_BYTE_LEN_32 = 32;
        public const int SEED_BYTE_LEN_40 = 40;
        public const int SEED_BYTE_LEN_64 = 64;
        public const int SEED_BASE32_LEN_16 = 16;
        public const int SEED_BASE32_LEN_32 = 32;
        public const int SEED_BASE32_LEN_52 = 52;
        public const int SEED_BASE32_LEN_64 = 64;
        public const int SEED_BASE32_LEN_103 = 103;

        /// <summary>
        /// The validator deletes each of these strings from the typed seed before checking it.
        /// </summary>
        public readonly static String[] SEPARATERS = new String[]{ " ", "-", "_" };
        /// <summary>
        /// CheckAccountValidate accepts a stored account only with one of these two intervals.
        /// </summary>
        public const int INTERVAL_30 = 30;
        public const int INTERVAL_60 = 60;

        public const int RETURN_DIGITS = 6;

        /// <summary>
        /// GetSortedList tests only for SORT_NAME, so any other value gives id order.
        /// </summary>
        public const int SORT_NAME = 0;
        public const int SORT_ID = 1;

        public const int ACCOUT_MODE_INSERT = 0;
        public const int ACCOUT_MODE_UPDATE = 1;

        public const int XML_READ_OK = 0;
        public const int XML_READ_NG_ENV = 1;
        public const int XML_READ_NG_MSG = 2;

        /// <summary>
        /// The validator returns exactly one of these codes: the first failed check, or 0 when
        /// everything passes.
        /// </summary>
        public const int ACCOUNT_OK = 0;
        public const int ACCOUNT_NAME_EMPTY = 1;
        public const int SEED_VALUE_EMPTY = 2;
        public const int SEED_VALUE_INCORRECT = 3;
        public const int UID_VALUE_INCORRECT = 4;
        public const int URL_VALUE_INCORRECT = 5;

        /// <summary>
        /// Starts and ends with a backslash so it can sit between the ApplicationData folder path
        /// and the file name.
        /// </summary>
        public const string XML_ACCOUNT_PATH = @"\EvlaRex Smart OTP Windows\account\";
        public const string XML_ACCOUNT_FILE = "account.xml";
        public const string XML_CUST_MSG_FILE = "strings.xml";
        public const string XML_CUST_ENV_FILE = "smart_otp_env.xml";
        public const string XML_ACCOUNT_ROOT = "Accounts";
        public const string XML_CUST_ENV_ROOT = "SmartOTPEnvParam";
        public const string XML_CUST_MSG_ROOT = "resources";
        public const string XML_CUST_MSG_ATTR = "name";
        public const int XML_CUST_ENV_COUNT = 4;
        public const int XML_CUST_MSG_COUNT = 35;

        /// <summary>
        /// Written into a new account file; an empty Accounts root deserializes to an empty array,
        /// so the first read yields an empty list.
        /// </summary>
        public const string XML_ACCOUNT_DEF = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Accounts></Accounts>";
        public const string CLIPBORAD_HEADER = "{SmartOTP}";

        public const string MSG_SYSTEM_ERROR = "System Error.";
    }
}
