/*
 * Checks an AccountInputData in a fixed order and returns the code of the first failed check, or
 * ACCOUNT_OK. The name must be non-empty. The user id and the URL are checked only when they are
 * given. After separators are stripped, the seed must pass the Base32 character check and contain
 * no "=". Its length must be valid either as it stands or without its last character, and in the
 * second case that last character is checked against the rest.
 */
using System;
using System.Linq;
using SmartOtp;
using SmartOtp.Utils;

namespace SmartOtp.Accounts
{
    public class AccountInputDataValidator
    {

        // アカウント入力データチェック
        public static int InputDataCheck(AccountInputData accountData)
        {
            String accountname = accountData.Name;
            // アカウント名のチェック
            if(String.IsNullOrEmpty(accountname)) {
                return Const.ACCOUNT_NAME_EMPTY;
            }
            String userid = accountData.Uid;
            // UIDのチェック 未入力の場合無視
            if(!String.IsNullOrEmpty(userid)) {
                
                if(!Utils.Utils.IsHankaku(userid)) {
                    return Const.UID_VALUE_INCORRECT;
                }
            }
            String url = accountData.Url;
            // URLのチェック 未入力の場合無視
            if(!String.IsNullOrEmpty(url))
            {
                if (!url.StartsWith("http://") && !url.StartsWith("https://"))
                {
                    return Const.URL_VALUE_INCORRECT;
                }
            }
            // シード入力値のチェック
            // 空白・ハイフン・アンダースコアは削除する
            String inputSeed = accountData.Seed;

            if (inputSeed == null || inputSeed.Length == 0)
            {
                return Const.SEED_VALUE_EMPTY;
            }
            String pureSeed = inputSeed;
            // Each separator in Const.SEPARATERS is removed, so "ABCD EFGH-IJKL_MNOP" becomes
            // "ABCDEFGHIJKLMNOP" before it is checked.
            foreach (String separater in Const.SEPARATERS)
            {
                pureSeed = pureSeed.Replace(separater, "");
            }

            
            // シード値として正しいか
            if(!Seed.Check32(pureSeed))
            {
                return Const.SEED_VALUE_INCORRECT;
            }
            // Padding is refused here even when Check32 accepted the characters.
            if (pureSeed.Contains("="))
            {
                return Const.SEED_VALUE_INCORRECT;
            }

            // 元のシードの長さが正しくない.
            if (!Seed.CheckSeedLengthBase32(pureSeed.Length) && 
                !Seed.CheckSeedLengthBase32(pureSeed.Length - 1))
            {
                return Const.SEED_VALUE_INCORRECT;
            }

            // 最後の1文字を除いた長さが正しい場合、最終文字が正しいかをチェックする。
            if (Seed.CheckSeedLengthBase32(pureSeed.Length - 1))
            {
                // This branch runs whenever the length minus one passes the length check, even if
                // the full length passes too. If length L passes, an input of L+1 characters is
                // split into its first L characters and its final character for IsCaseValid.
                String pureSeedWithoutLastChar = pureSeed.Substring(0, pureSeed.Length - 1);
               
                char lastChar = pureSeed[pureSeed.Length - 1];

                if (!Utils.Utils.IsCaseValid(pureSeedWithoutLastChar, lastChar))
                {
                    return Const.SEED_VALUE_INCORRECT;
                }
            }

            // Reached only after every check has passed; the empty user id and empty URL cases
            // were skipped above.
            return Const.ACCOUNT_OK;
        }
    }
}
