/*
 * Sits between callers and XMLUtils. ReadAccounts loads accounts from the XML file. The cached
 * list is the AccountList field, and each insert, update or delete changes that list and then
 * rewrites the whole file. Because AccountList's dictionary is static, the accounts returned by
 * ReadAccounts and the cached list share the same entries.
 */
using System;
using SmartOtp.Accounts;
using SmartOtp.Utils;

namespace SmartOtp
{
    /// <summary>
    /// アカウント情報を格納したXMLファイルの永続化を行う機能
    /// </summary>
    public class AppStorage
    {
        private XMLUtils xmlUtils = new XMLUtils();
        private AccountList accountList = new AccountList();

        /// <summary>
        /// XMLユーティリティの初期化
        /// </summary>
        public AppStorage()
        {
        }

        /// <summary>
        /// XMLからアカウント情報を全件読み込む
        /// その際にシャドウへ全情報を保持しておく
        /// </summary>
        /// <returns></returns>
        public AccountList ReadAccounts()
        {
            return xmlUtils.ReadAccounts();
        }

        /// <summary>
        /// シャドウからの情報の読み出し
        /// </summary>
        /// <returns></returns>
        public AccountList ReadAccountsCache()
        {
            return accountList;
        }

        public void InsertAccount(Account account)
        {
            // IDのついたシャドウアカウントリストを取得する。
            AccountList list = ReadAccountsCache();
            // The new id is one past the largest id present: ids 0 and 3 give 4, and an empty list
            // gives 0.
            long id = list.Maxid() + 1;
            // IDの付け替え
            account.Id = id;
            list.Put(account);

            // シャドウ上へアカウント情報を格納し、XMLへ保存する。
            xmlUtils.WrightAccounts(list);
        }

        public void UpdateAccount(String oldAccountName, Account account)
        {
            // Only the old name is checked; the replacement account is stored as given, keeping
            // whatever Id it carries.
            if (String.IsNullOrEmpty(oldAccountName))
            {
                throw new ArgumentException("name is null");
            }
            // IDのついたシャドウアカウントリストを取得する。
            AccountList list = ReadAccountsCache();

            // 更新はnameが主キーのため、削除挿入を行う。
            list.Del(oldAccountName);
            // If another account already uses the new name, Put throws after the old entry has
            // been removed, and the file is not rewritten.
            list.Put(account);

            // シャドウ上へアカウント情報を格納し、XMLへ保存する。
            xmlUtils.WrightAccounts(list);
        }

        public void DeleteAccount(String accountName)
        {
            // IDのついたシャドウアカウントリストを取得する。
            AccountList list = ReadAccountsCache();

            // シャドウ上のアカウント情報による削除をし、XMLへ保存する。
            list.Del(accountName);
            // The whole remaining list is rewritten, even when the name was not present.
            xmlUtils.WrightAccounts(list);
        }
    }
}
