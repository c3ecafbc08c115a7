/*
 * Encrypts and decrypts strings and bytes with the Windows data protection API in current-user
 * scope and no extra entropy, carrying the ciphertext as Base64 text so that only the same user
 * account can decrypt it.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace SmartOtp.SensitiveCode
{
    /// <summary>
    /// ユーザIDとシードをユーザ単位のデータ保護で暗号化・復号します。
    /// 暗号文はBase64文字列で保持します。
    /// </summary>
    public class CyrptoUtils
    {
        // 文字列を暗号化
        public String Encrypt(String plain)
        {
            return Encrypt(Encoding.UTF8.GetBytes(plain));
        }

        // バイト列を暗号化
        public String Encrypt(byte[] plain)
        {
            return Convert.ToBase64String(ProtectedData.Protect(plain, null, DataProtectionScope.CurrentUser));
        }

        // 復号してバイト列を取得
        public byte[] Decrypt(String cipher)
        {
            // Throws FormatException for text that is not Base64 and CryptographicException when
            // the data cannot be unprotected.
            return ProtectedData.Unprotect(Convert.FromBase64String(cipher), null, DataProtectionScope.CurrentUser);
        }

        // 復号して文字列を取得
        public String Decrypt_str(String cipher)
        {
            return Encoding.UTF8.GetString(Decrypt(cipher));
        }
    }
}
