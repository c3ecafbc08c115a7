/*
 * Saves account entries to AppStorage from the AccountInputData held since construction, either
 * inserting a new account or replacing an existing one. Before saving, both paths pass the entered
 * name through CheckExistAccount, which adds a numbered suffix until the name is unused in the
 * cached account list. The update path skips that check when the name is unchanged. It also builds
 * the stored Account by hand, encrypting the user id with CyrptoUtils and normalising the seed
 * through GetPlainBase32Seed.
 */
using System;
using System.Xml.Schema;
using System.Xml.Serialization;
using SmartOtp;
using SmartOtp.SensitiveCode;
using log4net;

namespace SmartOtp.Accounts
{
    /// <summary>
    /// アカウント情報の保存
    /// </summary>
    public class AccountSave
    {
        private AccountInputData accountInputData;
        private CyrptoUtils cUtl = new CyrptoUtils();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AccountSave(AccountInputData iAccountInputData)
        {
            this.accountInputData = iAccountInputData;
        }

        /// <summary>
        /// アカウントの保存（新規追加）
        /// </summary>
        public void AddAccount()
        {
            AppStorage appStorage = new AppStorage();
            // 既存と重複したらアカウント名を変更
            string newAccountName = this.CheckExistAccount(accountInputData.Name, appStorage);
            // The input data is changed in place so that Create builds the account with the
            // deduplicated name.
            this.accountInputData.Name = newAccountName;
            // アカウントを登録
            Account account = this.accountInputData.Create();
            appStorage.InsertAccount(account);
        }

        /// <summary>
        /// アカウントの保存（更新）
        /// </summary>
        public void UpdateAccount(Account account)
        {
            string currentAccountName = account.AccountName;
            string inputAccountName = this.accountInputData.Name;
            string newAccountName = null;
            AppStorage appStorage = new AppStorage();
            // Keeping the same name skips the duplicate check, which could otherwise match the
            // account itself and rename it to, for example, Name(2).
            if (currentAccountName.Equals(inputAccountName))
            {
                newAccountName = inputAccountName;
            }
            else
            {
                // 既存と重複したらアカウント名を変更
                newAccountName = this.CheckExistAccount(inputAccountName, appStorage);
            }
            Account newAccount = new Account();
            newAccount.Id = account.Id;
            newAccount.AccountName = newAccountName;
            // A null or empty Uid is not encrypted, and Userid keeps the new Account's default
            // value.
            if (!String.IsNullOrEmpty(accountInputData.Uid))
            {
                newAccount.Userid = cUtl.Encrypt(accountInputData.Uid);
            }
            newAccount.LoginUrl = accountInputData.Url;
            string plainBase32Seed = GetPlainBase32Seed(accountInputData.Seed);
            newAccount.Seed = Seed.CreateSeedFromBase32(plainBase32Seed);
            newAccount.Interval = accountInputData.Interval;
            // 更新
            appStorage.UpdateAccount(currentAccountName, newAccount);
        }

        /// <summary>
        /// 既存のアカウント名と重複したら、アカウント名を変更するチェック
        /// </summary>
        public string CheckExistAccount(string name, AppStorage appStorage)
        {
            // Suffixes start at 2 and always attach to the original name, so if Mail and Mail(2)
            // are taken, the result is Mail(3).
            int renameno = 2;
            string newName = name;
            // The cache is read once, so every candidate is checked against that single snapshot
            // of the account list.
            AccountList accountList = appStorage.ReadAccountsCache();
            while (true)
            {
                bool containsAccount = accountList.Exists(newName);
                if (!containsAccount)
                {
                    break;
                }
                newName = name + "(" + renameno++ + ")";
            }
            return newName;
        }

        /// <summary>
        /// シード値から区切り文字を除去し、Base32シードの長さが不正な場合は末尾の1文字を削除する
        /// </summary>
        public static string GetPlainBase32Seed(string seedValue)
        {
            string plainBase32Seed = seedValue;
            // Separators are removed one after another, in the order they appear in
            // Const.SEPARATERS.
            foreach (string separator in Const.SEPARATERS)
            {
                plainBase32Seed = plainBase32Seed.Replace(separator, "");
            }
            // Only one trailing character is removed, and the length is not checked again
            // afterwards.
            if (!Seed.CheckSeedLengthBase32(plainBase32Seed.Length))
            {
                plainBase32Seed = plainBase32Seed.Substring(0, plainBase32Seed.Length - 1);
            }
            return plainBase32Seed;
        }
    }
}
