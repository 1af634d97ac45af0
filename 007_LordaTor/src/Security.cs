/*
 * Encrypts and decrypts with Rijndael, using a key and a vector built from strings, either on raw
 * bytes or on text holding decimal byte values. Each method derives its 32-byte key and 16-byte
 * vector the same way, so decryption matches encryption only when both get the same key and vector
 * strings. The string AESEncrypt turns UTF-8 text into ciphertext written as decimal numbers. The
 * string AESDecrypt reverses this only when those numbers are separated by spaces. Calls share no
 * state.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace LordaTor
{
    public class Security
    {
        public static byte[] AESEncrypt(byte[] value, string key, string vector)
        {
            byte[] _key = new byte[32];
            // The key is padded with spaces to 32 characters, and its first 32 UTF-8 bytes form a
            // 256-bit key. For example, "abc" gives 'a', 'b', 'c' and 29 spaces. Longer keys are
            // cut at 32 bytes, and multi-byte characters fill the 32 bytes sooner.
            Array.Copy(Encoding.UTF8.GetBytes(key.PadRight(_key.Length)), _key, _key.Length);

            byte[] _vector = new byte[16];
            // The vector is built the same way to 16 bytes, which is Rijndael's default 128-bit
            // block size.
            Array.Copy(Encoding.UTF8.GetBytes(vector.PadRight(_vector.Length)), _vector, _vector.Length);

            //使用内存流保存密文
            byte[] encrypted = null;
            using (MemoryStream ms = new MemoryStream())
            {
                //创建算法类实例
                Rijndael algorithm = Rijndael.Create();
                // With the library defaults (CBC mode, PKCS7 padding), the output is a whole
                // number of 16-byte blocks, so 5 input bytes give 16 and 16 give 32.
                using (CryptoStream cs = new CryptoStream(ms, algorithm.CreateEncryptor(_key, _vector), CryptoStreamMode.Write))
                {
                    cs.Write(value, 0, value.Length);
                    // FlushFinalBlock writes the padded last block into ms; calling ToArray before
                    // it would leave that block out.
                    cs.FlushFinalBlock();
                    encrypted = ms.ToArray();
                }
            }
            return encrypted;
        }

        public static byte[] AESDecrypt(byte[] value, string key, string vector)
        {
            byte[] _key = new byte[32];
            Array.Copy(Encoding.UTF8.GetBytes(key.PadRight(_key.Length)), _key, _key.Length);

            byte[] _vector = new byte[16];
            Array.Copy(Encoding.UTF8.GetBytes(vector.PadRight(_vector.Length)), _vector, _vector.Length);

            //使用内存流保存明文
            byte[] decrypted = null;
            using (MemoryStream ms = new MemoryStream(value))
            {
                //创建算法类实例
                Rijndael algorithm = Rijndael.Create();
                using (CryptoStream cs = new CryptoStream(ms, algorithm.CreateDecryptor(_key, _vector), CryptoStreamMode.Read))
                {
                    using (MemoryStream ms1 = new MemoryStream())
                    {
                        byte[] b = new byte[1024];
                        int t = 0;
                        // Reads the plaintext in 1024-byte chunks until Read returns 0, and
                        // padding is stripped as the last block is read.
                        while ((t = cs.Read(b, 0, b.Length)) > 0)
                        {
                            ms1.Write(b, 0, t);
                        }
                        decrypted = ms1.ToArray();
                    }
                }      
            }
            return decrypted;
        }

        public static string AESEncrypt(string value, string key, string vector, bool enableDecrypt)
        {
            byte[] _key = new byte[32];
            Array.Copy(Encoding.UTF8.GetBytes(key.PadRight(_key.Length)), _key, _key.Length);

            byte[] _vector = new byte[16];
            Array.Copy(Encoding.UTF8.GetBytes(vector.PadRight(_vector.Length)), _vector, _vector.Length);

            //使用内存流保存密文
            byte[] encrypted = null;
            using (MemoryStream ms = new MemoryStream())
            {
                //创建算法类实例
                Rijndael algorithm = Rijndael.Create();
                using (CryptoStream cs = new CryptoStream(ms, algorithm.CreateEncryptor(_key, _vector), CryptoStreamMode.Write))
                {
                    byte[] buffer = Encoding.UTF8.GetBytes(value);
                    cs.Write(buffer, 0, buffer.Length);
                    cs.FlushFinalBlock();
                    encrypted = ms.ToArray();
                }
            }

            if (encrypted.Length < 10)
            {
                string strReturn = null;
                if (enableDecrypt)
                {
                    for (int i = 0; i < encrypted.Length; i++)
                    {
                        if (i == 0)
                        {
                            strReturn = encrypted[i].ToString();
                        }
                        else
                        {
                            strReturn = strReturn + " " + encrypted[i].ToString();
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < encrypted.Length; i++)
                    {
                        strReturn = strReturn + encrypted[i].ToString();
                    }
                }
                return strReturn;
            }
            StringBuilder sb = new StringBuilder();
            // With enableDecrypt, each byte is written in decimal with single spaces between
            // bytes, so {7, 200, 15} becomes "7 200 15", the form the string AESDecrypt parses
            // back.
            if (enableDecrypt)
            {
                for (int i = 0; i < encrypted.Length; i++)
                {
                    if (i == 0)
                    {
                        sb.Append(encrypted[i]);
                    }
                    else
                    {
                        sb.Append(" ");
                        sb.Append(encrypted[i]);
                    }
                }
            }
            else
            {
                // Without separators the same bytes give "720015", which cannot be split back into
                // bytes.
                for (int i = 0; i < encrypted.Length; i++)
                {
                    sb.Append(encrypted[i]);
                }
            }
            return sb.ToString();
        }

        public static string AESDecrypt(string value, string key, string vector)
        {
            byte[] _key = new byte[32];
            Array.Copy(Encoding.UTF8.GetBytes(key.PadRight(_key.Length)), _key, _key.Length);

            byte[] _vector = new byte[16];
            Array.Copy(Encoding.UTF8.GetBytes(vector.PadRight(_vector.Length)), _vector, _vector.Length);

            // Empty entries are dropped, so repeated spaces are tolerated; each entry must parse
            // as a byte from 0 to 255, or byte.Parse throws.
            string[] splite = value.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);

            byte[] _value = new byte[splite.Length];
            for (int i = 0; i < _value.Length; i++)
            {
                _value[i] = byte.Parse(splite[i]);
            }

            //使用内存流保存明文
            byte[] decrypted = null;
            using (MemoryStream ms = new MemoryStream(_value))
            {
                //创建算法类实例
                Rijndael algorithm = Rijndael.Create();
                using (CryptoStream cs = new CryptoStream(ms, algorithm.CreateDecryptor(_key, _vector), CryptoStreamMode.Read))
                {
                    using (MemoryStream ms1 = new MemoryStream())
                    {
                        byte[] b = new byte[1024];
                        int t = 0;
                        while ((t = cs.Read(b, 0, b.Length)) > 0)
                        {
                            ms1.Write(b, 0, t);
                        }
                        decrypted = ms1.ToArray();
                    }
                }
            }
            // The plaintext bytes are decoded as UTF-8, the encoding the string AESEncrypt used.
            return Encoding.UTF8.GetString(decrypted);
        }
    }
}
