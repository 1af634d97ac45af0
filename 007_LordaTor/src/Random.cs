/*
 * Supplies pseudo-random numbers and random strings of digits, lowercase letters or a mix of both,
 * all from one process-wide System.Random. System.Random is not thread-safe, so each wrapper locks
 * that shared instance around its call. The string builders draw every character through Next()
 * and map it with a modulo. Inside this namespace the class name hides System.Random, which is why
 * the field names the framework type in full.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace LordaTor
{
    /// <summary>
    /// 伪随机数
    /// </summary>
    public class Random
    {
        #region 私有成员
        /// <summary>
        /// The single generator behind every call; it is also the lock object.
        /// </summary>
        private static readonly System.Random _default = new System.Random();
        #endregion

        #region System.Random 公共方法 代码
        /// <summary>
        /// 借用 <see cref="System.Random.Next()"/>
        /// </summary>
        /// <returns></returns>
        public static int Next()
        {
            lock (_default) return _default.Next();
        }

        /// <summary>
        /// 借用 <see cref="System.Random.Next(int)"/>
        /// </summary>
        /// <param name="maxValue"></param>
        /// <returns></returns>
        public static int Next(int maxValue)
        {
            lock (_default) return _default.Next(maxValue);
        }

        /// <summary>
        /// 借用 <see cref="System.Random.Next(int, int)"/>
        /// </summary>
        /// <param name="minValue"></param>
        /// <param name="maxValue"></param>
        /// <returns></returns>
        public static int Next(int minValue, int maxValue)
        {
            lock (_default) return _default.Next(minValue, maxValue);
        }

        /// <summary>
        /// 借用 <see cref="System.Random.NextDouble"/>
        /// </summary>
        /// <returns></returns>
        public static double NextDouble()
        {
            lock (_default) return _default.NextDouble();
        }

        /// <summary>
        /// 借用 <see cref="System.Random.NextBytes(byte[])"/>
        /// </summary>
        /// <param name="buffer"></param>
        public static void NextBytes(byte[] buffer)
        {
            lock (_default) _default.NextBytes(buffer);
        }
        #endregion

        #region 公共静态方法

        /// <summary>
        /// 获取数字随机字符串。
        /// </summary>
        /// <param name="length">字符串长度。</param>
        /// <returns></returns>
        public static string NextNumber(int length)
        {
            // Below ten characters the result is built by concatenation, and from ten on by a
            // StringBuilder; both give the same kind of characters. With a length of zero or less,
            // the short branch returns null rather than an empty string.
            if (length < 10)
            {
                string result = null;
                for (int i = 0; i < length; i++)
                {
                    // Next() is never negative, so Next() % 10 is 0 to 9: a draw of 1234567 gives
                    // '7'.
                    result += ((char)('0' + Next() % 10));
                }
                return result;
            }
            else
            {
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < length; i++)
                    builder.Append((char)('0' + Next() % 10));
                return builder.ToString();
            }
        }

        /// <summary>
        /// 获取字母随机字符串。
        /// </summary>
        /// <param name="length">字符串长度。</param>
        /// <returns></returns>
        public static string NextLetters(int length)
        {
            if (length < 10)
            {
                string result = null;
                for (int i = 0; i < length; i++)
                {
                    // Next() % 26 maps onto 'a' to 'z' only, so a draw of 27 gives 'b'. As in
                    // NextNumber, a length of zero or less returns null.
                    result += ((char)('a' + Next() % 26));
                }
                return result;
            }
            else
            {
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < length; i++)
                    builder.Append((char)('a' + Next() % 26));
                return builder.ToString();
            }
        }

        /// <summary>
        /// 获取代码随机字符串。
        /// </summary>
        /// <param name="length">字符串长度。</param>
        /// <returns></returns>
        public static string NextCode(int length)
        {
            // One draw per character picks both the kind, digit or lowercase letter, and the
            // character itself; a length of zero or less returns null.
            if (length < 10)
            {
                string result = null;
                for (int i = 0; i < length; i++)
                {
                    int n = Next();
                    // The lowest bit picks the kind and the remaining bits the character: n = 28 is
                    // even and gives '0' + 14 % 10 = '4'; n = 15 is odd and gives 'a' + 7 = 'h'.
                    if (n % 2 == 0)
                    {
                        result += ((char)('0' + (n / 2) % 10));
                    }
                    else
                    {
                        result += ((char)('a' + (n / 2) % 26));
                    }
                }
                return result;
            }
            else
            {
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < length; i++)
                {
                    int n = Next();
                    // Same even/odd mapping as in the short branch above.
                    if (n % 2 == 0)
                    {
                        builder.Append((char)('0' + (n / 2) % 10));
                    }
                    else
                    {
                        builder.Append((char)('a' + (n / 2) % 26));
                    }
                }
                return builder.ToString();
            }
        }

        #endregion
    }
}
