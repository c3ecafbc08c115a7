/*
 * Carries raw form input and turns it into an Account. Create encrypts a non-empty user id, passes
 * the seed through AccountSave.GetPlainBase32Seed and Seed.CreateSeedFromBase32, and copies the
 * name, URL and interval unchanged.
 */
using System;

using SmartOtp.SensitiveCode;

namespace SmartOtp.Accounts
{
    // アカウント入力データ
    public class AccountInputData
    {
        public String Name { get; set; }
        public String Uid { get; set; }
        public String Url { get; set; }
        public String Seed { get; set; }
        public int Interval { get; set; }

        public AccountInputData()
        {
            Name = null;
            Uid = null;
            Url = null;
            Seed = null;
            Interval = 0;
        }

        // 入力データからアカウントを生成する
        public Account Create()
        {
            CyrptoUtils ciphUtils = new CyrptoUtils();
            Account account = new Account();
            account.AccountName = Name;
            // When Uid is null or empty, Userid keeps the Account default of "".
            if (!String.IsNullOrEmpty(Uid))
            {
                // ユーザIDは暗号化して保持する
                account.Userid = ciphUtils.Encrypt(Uid);
            }
            account.LoginUrl = Url;
            String plainSeed = AccountSave.GetPlainBase32Seed(Seed);
            String seed = SmartOtp.Accounts.Seed.CreateSeedFromBase32(plainSeed);
            // Assigning through the Seed property wraps the string in a new Seed object inside the
            // account.
            account.Seed = seed;
            account.Interval = Interval;
            return account;
        }
    }
}
