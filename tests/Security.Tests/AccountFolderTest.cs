using System;
using System.IO;
using SmartOtp.Accounts;
using Xunit;

// AccountList and CustomizeConfig keep static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SmartOtp.Tests
{
    /// <summary>
    /// Points the user's application-data folder (XDG_CONFIG_HOME under Mono) at a temporary one,
    /// and starts each test with no accounts in memory and no account file.
    /// </summary>
    public abstract class AccountFolderTest
    {
        static AccountFolderTest()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME",
                Path.Combine(Path.GetTempPath(), "Security.Tests." + Guid.NewGuid().ToString("N")));
        }

        protected AccountFolderTest()
        {
            AccountList list = new AccountList();
            foreach (Account account in list.GetSortedList(Const.SORT_ID))
            {
                list.Del(account.AccountName);
            }
            if (File.Exists(AccountFile))
            {
                File.Delete(AccountFile);
            }
        }

        protected static string AccountFile
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Const.XML_ACCOUNT_PATH + Const.XML_ACCOUNT_FILE; }
        }
    }
}
