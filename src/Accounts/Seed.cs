/*
 * Holds one OTP key in its encrypted Base64 form and converts between that form and Base32 text.
 * CreateSeedFromBase32 decodes typed Base32 into bytes and encrypts them through CyrptoUtils.
 * GetBase32Seed decrypts and re-encodes them for display, and CalcOtp hands the encrypted string
 * to TOTP for the current code. Check32 and CheckSeedLengthBase32 are static checks on raw input
 * before any conversion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using SmartOtp.Oath;
using SmartOtp.SensitiveCode;

namespace SmartOtp.Accounts
{
    /// <summary>
    /// 暗号化されたシード(OTPの鍵値)
    /// </summary>
    public class Seed
    {
        // RFC 4648 のBase32文字
        private const String BASE32_CHARS = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";
        /// <summary>
        /// Encrypted Base64 text as produced by CyrptoUtils.Encrypt, not the plain key bytes.
        /// </summary>
        private String _seed;

        public Seed(String seed)
        {
            _seed = seed;
        }

        public String GetSeed()
        {
            return _seed;
        }

        // 現在時刻のOTPを計算
        public String CalcOtp(int interval)
        {
            return TOTP.generate(_seed, interval, Const.RETURN_DIGITS, 0);
        }

        // 復号したシードをBase32文字列(大文字、パディングなし)で取得
        public String GetBase32Seed()
        {
            byte[] seedRaw = new CyrptoUtils().Decrypt(_seed);
            StringBuilder base32 = new StringBuilder();
            int buffer = 0;
            int bits = 0;
            foreach (byte b in seedRaw)
            {
                // Each byte adds 8 bits to buffer, and each full 5 bits emits one character, so 10
                // bytes (80 bits) give exactly 16 characters; older bits shift out harmlessly
                // because only the low bits are ever read.
                buffer = (buffer << 8) | b;
                bits += 8;
                while (bits >= 5)
                {
                    bits -= 5;
                    base32.Append(BASE32_CHARS[(buffer >> bits) & 0x1f]);
                }
            }
            // Leftover bits are padded with zeros into one last character and no '=' is added: 32
            // bytes (256 bits) give 51 full characters plus 1 bit, hence 52 characters, and 64
            // bytes give 103.
            if (bits > 0)
            {
                base32.Append(BASE32_CHARS[(buffer << (5 - bits)) & 0x1f]);
            }
            // Wipes the decrypted key from this array once the text is built.
            Array.Clear(seedRaw, 0, seedRaw.Length);
            return base32.ToString();
        }

        // Base32文字列をデコードし、暗号化したシードを生成(端数のビットは捨てる)
        public static String CreateSeedFromBase32(String base32Seed)
        {
            List<byte> seedRaw = new List<byte>();
            int buffer = 0;
            int bits = 0;
            // Upper-casing first lets lowercase Base32 decode to the same bytes.
            foreach (char c in base32Seed.ToUpperInvariant())
            {
                buffer = (buffer << 5) | BASE32_CHARS.IndexOf(c);
                bits += 5;
                // Every 8 collected bits make one byte; fewer than 8 left at the end are dropped,
                // so 52 characters (260 bits) give 32 bytes.
                if (bits >= 8)
                {
                    bits -= 8;
                    seedRaw.Add((byte)(buffer >> bits));
                }
            }
            return new CyrptoUtils().Encrypt(seedRaw.ToArray());
        }

        // Base32の文字(大文字・小文字)とパディング'='のみで構成されているか
        public static bool Check32(String seed)
        {
            // Checks the alphabet only: an empty string passes and '=' may appear anywhere; length
            // is checked separately.
            return seed.ToUpperInvariant().All(c => BASE32_CHARS.IndexOf(c) >= 0 || c == '=');
        }

        // Base32シードとして正しい長さか
        public static bool CheckSeedLengthBase32(int length)
        {
            return length == Const.SEED_BASE32_LEN_16
                || length == Const.SEED_BASE32_LEN_32
                || length == Const.SEED_BASE32_LEN_52
                || length == Const.SEED_BASE32_LEN_64
                || length == Const.SEED_BASE32_LEN_103;
        }
    }
}
