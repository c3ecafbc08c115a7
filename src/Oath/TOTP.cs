/*
 * Computes time-based one-time passwords. generate decrypts the stored seed into key bytes and
 * divides the Unix time plus the drift by the step to get a counter. It writes the counter as 8
 * big-endian bytes and applies an HMAC whose hash is chosen by key length. The result is cut down
 * to a 31-bit number, reduced modulo 10 to the power of the digit count, and left-padded with
 * zeros. The key bytes are zeroed before returning. The private constructor leaves the static
 * methods as the only way in.
 */
using System;
using System.Linq;
using System.Security.Cryptography;

using SmartOtp.SensitiveCode;

namespace SmartOtp.Oath
{
    /// <summary>
    /// 時間ベースのワンタイムパスワード生成
    /// </summary>
    public class TOTP
    {
        /// <summary>
        /// 桁数による10の乗数表
        /// </summary>
        private static Int32[] DIGITS_POWER
          // 0  1   2    3     4      5       6        7         8
          = { 1, 10, 100, 1000, 10000, 100000, 1000000, 10000000, 100000000 };

        /// <summary>
        /// インスタンスの初期化
        /// </summary>
        private TOTP()
        {
        }

        /// <summary>
        /// シード情報、ステップ数、出力桁数から
        /// ワンタイムパスワードを生成する。
        /// </summary>
        /// <param name="seedString">シードを示す文字列</param>
        /// <param name="step">ステップ(時間の刻み)</param>
        /// <param name="returnDigits">ワンタイムパスワード桁数</param>
        /// <param name="timeDrift">時刻の補正値(秒)</param>
        /// <returns>指定条件のワンタイムパスワード</returns>
        public static String generate(String seedString, int step, int returnDigits, long timeDrift)
        {
            CyrptoUtils ciphUtils = new CyrptoUtils();
            // The decrypted key bytes are the HMAC key; their length alone decides the algorithm
            // below.
            byte[] seedRaw = ciphUtils.Decrypt(seedString);


            // counterと呼ぶがつまりは時刻を丸めた回数/ステップ数
            long interval = (GetUnixTimestamp() + timeDrift) / step;

            // 8byteのビッグエンディアンに変換する。
            byte[] msg =
                BitConverter.GetBytes(interval)
                   .Reverse().ToArray();

            // msg is the counter in big-endian order: with a 30-second step and no drift, a
            // timestamp of 59 gives counter 1, and msg ends with the byte 01 after seven zero
            // bytes.
            byte[] hash;
            // Key lengths 10, 20 and 40 use SHA-1, 32 uses SHA-256 and 64 uses SHA-512; any other
            // length throws before anything is hashed.
            switch (seedRaw.Length)
            { // 各シードの長さによってハッシュ化のアルゴリズムを有りように分割。
                case Const.SEED_BYTE_LEN_10:
                case Const.SEED_BYTE_LEN_20:
                case Const.SEED_BYTE_LEN_40:
                    hash = new HMACSHA1(seedRaw).ComputeHash(msg);
                    break;
                case Const.SEED_BYTE_LEN_32:
                    hash = new HMACSHA256(seedRaw).ComputeHash(msg);
                    break;
                case Const.SEED_BYTE_LEN_64:
                    hash = new HMACSHA512(seedRaw).ComputeHash(msg);
                    break;
                default:
                     throw new ArgumentException(
                                "Key length not supported, use a key of size of 10, 20, 32, 40 or 64 bytes"
                             );
            }
            

            // 下一桁取出し動的ビット切出しのオフセット計算。
            int offset = hash.Last() & 0x0f;
            // The offset is 0..15, and even the shortest hash (SHA-1, 20 bytes) has index
            // offset+3. Masking with 0x7f clears the sign bit so the value is non-negative. For
            // example, bytes 50 ef 7f 19 give 1357872921, and modulo 10^6 that is 872921.
            // DIGITS_POWER covers only 0 to 8 digits.
            int code = ((hash[offset] & 0x7f) << 24
                        | (hash[offset + 1] & 0xff) << 16
                        | (hash[offset + 2] & 0xff) << 8
                        | hash[offset + 3] & 0xff)
                        % DIGITS_POWER[returnDigits];
            // byte配列の再利用の件があるので、バッファをすべて書き換える。
            for (int i = 0; i < seedRaw.Length; i++)
                seedRaw[i] = 0;
            // The key buffer was overwritten just above; this drops the local reference as well.
            seedRaw = null;

            // 0を補完したOTPを返す
            string otp = code + "";
            // Pads to the requested width, so code 4021 with 6 digits becomes "004021".
            while (otp.Length < returnDigits)
            {
                otp = "0" + otp;
            }

            return otp;
        }

        /// <summary>
        /// Whole seconds since the Unix epoch in UTC; adding timeDrift in generate shifts this
        /// value before it is divided by the step.
        /// </summary>
        private static long GetUnixTimestamp()
        {
            // Math.Floor truncates to the whole second, so a step changes only at its boundary.
            return Convert.ToInt64(
                    // 協定世界時から見たエポック（1970年 01月01日 0時0分0秒）から
                    // 現在までの経過時間（秒数）を丸めた値。
                    Math.Floor(
                        ( DateTime.UtcNow
                          -
                          new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)
                        ).TotalSeconds
            ));
        }
    }
}
