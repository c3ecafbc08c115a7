/*
 * Checks account storage end to end: adding, renaming on a duplicate name, editing, deleting and
 * reloading accounts, with user ID and key kept out of the file in plain form. Other tests compare
 * CalcOtp with an HMAC code computed here, check that Base32 keys round-trip through encryption,
 * and fix the order in which the input validator reports failures. Each test starts from the empty
 * state that AccountFolderTest sets up.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using SmartOtp.Accounts;
using Xunit;

namespace SmartOtp.Tests
{
    public class AccountTests : AccountFolderTest
    {
        /// <summary>
        /// The key as a user might type it, with spaces and hyphens; it later reads back as
        /// KEY_BASE32, so the separators never reach the seed.
        /// </summary>
        private const string KEY = "JBSW Y3DP-EHPK 3PXP";
        private const string KEY_BASE32 = "JBSWY3DPEHPK3PXP";

        public AccountTests()
        {
            // As at the program's start, which creates the account folder.
            new AppStorage().ReadAccounts();
        }

        private static AccountInputData Input(string name, string uid, string url, string seed)
        {
            // The interval is fixed at 30 seconds for every account these tests create.
            return new AccountInputData { Name = name, Uid = uid, Url = url, Seed = seed, Interval = 30 };
        }

        [Fact]
        public void AddSavesEncryptedAndRenamesDuplicateName()
        {
            AccountInputData input = Input("Mail", "user1", "https://example.com/", KEY);
            Assert.Equal(Const.ACCOUNT_OK, AccountInputDataValidator.InputDataCheck(input));

            new AccountSave(input).AddAccount();
            // Same display name again: the second account is stored as "Mail(2)".
            new AccountSave(Input("Mail", "user2", "", KEY)).AddAccount();

            AccountList list = new AccountList();
            Assert.Equal(new[] { "Mail", "Mail(2)" }, list.GetSortedList(Const.SORT_ID).Select(a => a.AccountName));
            Assert.Equal("user1", list.Get("Mail").GetUserID());
            string file = File.ReadAllText(AccountFile);
            Assert.Contains("<AccountName>Mail(2)</AccountName>", file);
            // The user ID and key may appear in the file only in encrypted form.
            Assert.DoesNotContain("user1", file);
            Assert.DoesNotContain(KEY_BASE32, file);
        }

        [Fact]
        public void EditKeepsTheUnchangedKeyAndReplacesANewOne()
        {
            new AccountSave(Input("Mail", "user1", "", KEY)).AddAccount();
            AccountList list = new AccountList();
            Account account = list.Get("Mail");

            // With the key box still masked, the form passes on the stored key as Base32.
            new AccountSave(Input("Work", "user9", "", account.GetSeed().GetBase32Seed())).UpdateAccount(account);
            Account renamed = list.Get("Work");
            Assert.False(list.Exists("Mail"));
            // Renaming keeps the same Id, so the edit changes the record in place instead of
            // adding another one.
            Assert.Equal(account.Id, renamed.Id);
            Assert.Equal("user9", renamed.GetUserID());
            Assert.Equal(KEY_BASE32, renamed.GetSeed().GetBase32Seed());

            // A different key, again typed with hyphens, replaces the stored one.
            new AccountSave(Input("Work", "user9", "", "GEZD-GNBV-GY3T-QOJQ")).UpdateAccount(renamed);
            Assert.Equal("GEZDGNBVGY3TQOJQ", list.Get("Work").GetSeed().GetBase32Seed());
        }

        [Fact]
        public void DeleteRemovesFromListAndFile()
        {
            new AccountSave(Input("Mail", "", "", KEY)).AddAccount();
            new AccountSave(Input("Bank", "", "", KEY)).AddAccount();

            new AppStorage().DeleteAccount("Mail");

            Assert.False(new AccountList().Exists("Mail"));
            string file = File.ReadAllText(AccountFile);
            Assert.DoesNotContain("<AccountName>Mail</AccountName>", file);
            Assert.Contains("<AccountName>Bank</AccountName>", file);
        }

        [Fact]
        public void ReloadGivesBackUserIdAndKey()
        {
            new AccountSave(Input("Mail", "user1", "", KEY)).AddAccount();
            // As after a restart: nothing in memory, everything from account.xml.
            new AccountList().Del("Mail");

            Account account = new AppStorage().ReadAccounts().Get("Mail");

            Assert.Equal("user1", account.GetUserID());
            Assert.Equal(KEY_BASE32, account.GetSeed().GetBase32Seed());
        }

        // Key lengths 16, 52 and 103 decode to 10, 32 and 64 bytes: the RFC 6238 test key
        // "1234567890..." cut to that length.
        [Theory]
        [InlineData(16, "HMACSHA1", 30)]
        [InlineData(52, "HMACSHA256", 60)]
        [InlineData(103, "HMACSHA512", 30)]
        public void CalcOtpFollowsRfc6238(int base32Length, string algorithm, int step)
        {
            // Repeating the 16-character block and cutting it gives 16, 52 or 103 characters,
            // lengths CheckSeedLengthBase32 accepts.
            string base32 = string.Concat(Enumerable.Repeat("GEZDGNBVGY3TQOJQ", 7)).Substring(0, base32Length);
            Seed seed = new Seed(Seed.CreateSeedFromBase32(base32));
            // Expected key bytes are the length times 5 bits over 8, rounded down: 16 gives 10, 52
            // * 5 / 8 = 32 and 103 * 5 / 8 = 64.
            byte[] key = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat("1234567890", 7)).Substring(0, base32Length * 5 / 8));

            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            // If fewer than 2 seconds remain in the step, for example step 30 with now % 30 = 29
            // leaving 1, the test waits so that now and CalcOtp fall in the same step.
            if (step - now % step < 2)
            {
                // Too near the end of the step: wait for the next one.
                Thread.Sleep(2500);
                now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            }
            string otp = seed.CalcOtp(step);

            HMAC hmac = HMAC.Create(algorithm);
            hmac.Key = key;
            // The counter is the step number now / step as 8 bytes, most significant first;
            // reversing BitConverter's little-endian output gives that order on a little-endian
            // machine.
            byte[] hash = hmac.ComputeHash(BitConverter.GetBytes(now / step).Reverse().ToArray());
            // Dynamic truncation: the low 4 bits of the last hash byte pick where 4 bytes are
            // read.
            int offset = hash[hash.Length - 1] & 0x0f;
            // The top bit is masked off to get a 31-bit value, and modulo 1000000 keeps 6 digits.
            int code = (((hash[offset] & 0x7f) << 24) | (hash[offset + 1] << 16) | (hash[offset + 2] << 8) | hash[offset + 3]) % 1000000;
            // D6 keeps leading zeros, so CalcOtp must return exactly six digits, zeros included.
            Assert.Equal(code.ToString("D6"), otp);
        }

        [Fact]
        public void Base32RoundTripsInEitherCase()
        {
            // Lowercase input decodes like uppercase, and the text comes back uppercase.
            Assert.Equal(KEY_BASE32, new Seed(Seed.CreateSeedFromBase32(KEY_BASE32.ToLower())).GetBase32Seed());
            // 52 characters carry 4 bits past the 32 bytes; they are dropped.
            string long52 = string.Concat(Enumerable.Repeat("GEZDGNBVGY3TQOJQ", 3)) + "GEZA";
            Assert.Equal(long52, new Seed(Seed.CreateSeedFromBase32(long52)).GetBase32Seed());
        }

        /// <summary>
        /// Each row fails at one step of the order: an empty name first, then a full-width UID, an
        /// ftp URL, an empty key, and keys with 15 characters, a '1', '=' padding or a 17th letter
        /// of the other case; 17 characters pass when the last matches the case or is a digit.
        /// </summary>
        [Theory]
        [InlineData("", "", "", KEY, Const.ACCOUNT_NAME_EMPTY)]
        [InlineData("Mail", "ユーザ", "", KEY, Const.UID_VALUE_INCORRECT)]
        [InlineData("Mail", "ﾕｰｻﾞ1", "ftp://example.com/", KEY, Const.URL_VALUE_INCORRECT)]
        [InlineData("Mail", "", "http://example.com/", "", Const.SEED_VALUE_EMPTY)]
        [InlineData("Mail", "", "", "JBSWY3DPEHPK3PX", Const.SEED_VALUE_INCORRECT)]
        [InlineData("Mail", "", "", "JBSWY3DPEHPK3PX1", Const.SEED_VALUE_INCORRECT)]
        [InlineData("Mail", "", "", "JBSWY3DPEHPK3P==", Const.SEED_VALUE_INCORRECT)]
        [InlineData("Mail", "", "", "JBSWY3DPEHPK3PXPA", Const.ACCOUNT_OK)]
        [InlineData("Mail", "", "", "jbswy3dpehpk3pxpa", Const.ACCOUNT_OK)]
        [InlineData("Mail", "", "", "jbswy3dpehpk3pxp7", Const.ACCOUNT_OK)]
        [InlineData("Mail", "", "", "JBSWY3DPEHPK3PXPa", Const.SEED_VALUE_INCORRECT)]
        [InlineData("Mail", "", "", "jbswy3dpehpk3pxpA", Const.SEED_VALUE_INCORRECT)]
        public void ValidatorReturnsTheFirstFailure(string name, string uid, string url, string seed, int expected)
        {
            Assert.Equal(expected, AccountInputDataValidator.InputDataCheck(Input(name, uid, url, seed)));
        }
    }
}
