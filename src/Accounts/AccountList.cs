/*
 * Keeps accounts in a dictionary keyed by account name. The dictionary is static, so every
 * AccountList instance reads and writes the same entries. Names are unique because they are the
 * keys, while ids are found by scanning every entry. GetSortedList copies the values and sorts
 * them by name or by id. Maxid gives the largest id, or -1 when the list is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SmartOtp;

namespace SmartOtp.Accounts
{
    public class AccountList
    {
        /// <summary>
        /// Static, so the list built in XMLUtils.ReadAccounts and the one held by AppStorage share
        /// these entries.
        /// </summary>
        private static Dictionary<String, Account> map = new Dictionary<String, Account>();

        // ソート済みのアカウントリストを取得
        public List<Account> GetSortedList(int flg)
        {
            List<Account> sortedList = map.Values.ToList();
            // Any flag other than SORT_NAME, including SORT_ID, gives id order.
            if (flg == Const.SORT_NAME)
            {
                sortedList.Sort(CompareAccountName);
            }
            else
            {
                sortedList.Sort(CompareAccountID);
            }
            return sortedList;
        }

        // アカウント名で比較
        private static int CompareAccountName(Account x, Account y)
        {
            // String.Compare is culture-sensitive, and a null name sorts before any other name.
            return String.Compare(x.AccountName, y.AccountName);
        }

        // IDで比較
        private static int CompareAccountID(Account x, Account y)
        {
            // Comparing instead of subtracting keeps the result in -1..1, with no overflow when
            // narrowing a long difference to int.
            int result = 0;
            if (x.Id < y.Id)
            {
                result = -1;
            }
            else if (x.Id > y.Id)
            {
                result = 1;
            }
            return result;
        }

        // アカウントを追加
        public void Put(Account account)
        {
            // Dictionary.Add throws ArgumentException on a name already present and
            // ArgumentNullException on a null name.
            map.Add(account.AccountName, account);
        }

        // アカウントの存在チェック
        public Boolean Exists(String name)
        {
            return map.ContainsKey(name);
        }

        public Boolean Exists(long id)
        {
            // A linear scan, because ids are not keys; a duplicate id is not blocked by Put.
            foreach ( KeyValuePair<String, Account> kvps in map)
            {
                if (kvps.Value.Id == id)
                {
                    return true;
                }
            }
            return false;
        }

        // アカウントを取得
        public Account Get(String name)
        {
            // TryGetValue sets the out value to null when the name is missing, so null is
            // returned.
            Account account;
            map.TryGetValue(name, out account);
            return account;
        }

        // アカウントを削除
        public void Del(String name)
        {
            // Removing a name that is not present does nothing.
            map.Remove( name );
        }

        // 最大のIDを取得
        public long Maxid()
        {
            // Starting at -1 makes an empty list yield -1, so the next id assigned is 0.
            long maxid = -1;
            foreach(KeyValuePair<String, Account> kvps in map)
            {
                if (kvps.Value.Id > maxid)
                {
                    maxid = kvps.Value.Id;
                }
            }
            return maxid;
        }
    }
}
