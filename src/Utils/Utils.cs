/*
 * Static character checks on input text: a half-width-only test and a letter-case agreement test
 * for a final character.
 */
using System;
using System.Linq;

namespace SmartOtp.Utils
{
    // 入力チェック用ユーティリティ
    public static class Utils
    {
        // 半角文字(ASCII表示文字・半角カナ)のみか
        public static bool IsHankaku(String str)
        {
            // Allows printable ASCII including space, plus the half-width katakana block; an empty
            // string passes.
            return str.All(c => (c >= '\u0020' && c <= '\u007e') || (c >= '\uff61' && c <= '\uff9f'));
        }

        // 最終文字の大文字・小文字が本体と合っているか(数字は常に可)
        public static bool IsCaseValid(String body, char last)
        {
            if (Char.IsDigit(last))
            {
                return true;
            }
            if (Char.IsUpper(last))
            {
                return !body.Any(Char.IsLower);
            }
            if (Char.IsLower(last))
            {
                return !body.Any(Char.IsUpper);
            }
            // A last character that is neither a digit nor a cased letter, such as '=' or '-',
            // fails; with body "ABC", 'd' fails while 'D' or '7' passes.
            return false;
        }
    }
}
