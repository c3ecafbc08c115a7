/*
 * Checks start-up: the shipped configuration loads, a first ReadAccounts creates an empty account
 * file, and an unreadable or rejected account file makes ReadAccounts return null.
 */
using System;
using System.IO;
using SmartOtp.Accounts;
using Xunit;

namespace SmartOtp.Tests
{
    public class StartTests : AccountFolderTest
    {
        [Fact]
        public void ShippedConfigReadsAndFirstStartCreatesEmptyAccountFile()
        {
            Assert.Equal(Const.XML_READ_OK, new CustomizeConfig().ReadConfig());

            // No file exists yet; reading creates it and yields an empty list.
            AccountList accounts = new AppStorage().ReadAccounts();

            Assert.Empty(accounts.GetSortedList(Const.SORT_ID));
            Assert.True(File.Exists(AccountFile));
        }

        [Theory]
        [InlineData("<Accounts><bad")]
        [InlineData("<Accounts><Account><Id>0</Id><AccountName>Mail</AccountName><Seed>x</Seed><Interval>45</Interval></Account></Accounts>")]
        public void BrokenOrInvalidAccountFileGivesNull(string content)
        {
            // Creates the account folder first so that the file can be written.
            new AppStorage().ReadAccounts();
            File.WriteAllText(AccountFile, content);

            Assert.Null(new AppStorage().ReadAccounts());
        }
    }
}
