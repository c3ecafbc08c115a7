/*
 * Holds one account's stored fields: name, encrypted user id, login URL, a Seed object and the
 * interval. The Seed property converts between a string and that object, while GetSeed returns the
 * object itself. ValidateInsert decides whether the account may be stored, and GetUserID returns
 * the user id after decrypting it.
 */
using System;

using SmartOtp.SensitiveCode;

namespace SmartOtp.Accounts
{
    // アカウント情報
    public class Account
    {
        private long _id;
        private String _accountName = "";
        private String _userid = "";
        private String _startUrl = "";
        private Seed _seed;
        private int _interval;

        public long Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public String AccountName
        {
            get { return _accountName; }
            set { _accountName = value; }
        }

        // 暗号化されたユーザID
        public String Userid
        {
            get { return _userid; }
            set { _userid = value; }
        }

        public String LoginUrl
        {
            get { return _startUrl; }
            set { _startUrl = value; }
        }

        public String Seed
        {
            // _seed is null until a value is assigned, so reading Seed before then throws a
            // NullReferenceException.
            get { return _seed.GetSeed(); }
            // Each assignment builds a new Seed from the string, so the getter returns that
            // object's GetSeed result rather than the assigned string.
            set { _seed = new Seed(value); }
        }

        public int Interval
        {
            get { return _interval; }
            set { _interval = value; }
        }

        // 登録可能なアカウントかチェック
        public bool ValidateInsert()
        {
            // IsNullOrEmpty runs first so that Trim is never called on null; a name made only of
            // spaces, such as "   ", trims to length 0 and is refused.
            if (String.IsNullOrEmpty(_accountName) || _accountName.Trim().Length == 0)
            {
                return false;
            }
            if (_seed == null)
            {
                return false;
            }
            return true;
        }

        // 復号したユーザIDを取得
        public String GetUserID()
        {
            // Only a non-empty value is decrypted; null or "" is returned unchanged.
            if (!String.IsNullOrEmpty(_userid))
            {
                CyrptoUtils ciphUtils = new CyrptoUtils();
                return ciphUtils.Decrypt_str(_userid);
            }
            return _userid;
        }

        public Seed GetSeed()
        {
            return _seed;
        }
    }
}
