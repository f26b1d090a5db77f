/*
 * Produces an uppercase hexadecimal MD5 digest of a string or byte array, with the eight-byte HEAD
 * prefix joined in front of the data before hashing. The string overload encodes to UTF-8 and
 * forwards to the byte overload. Apend builds the prefixed buffer, the shared md5 instance hashes
 * it under a lock, and BytesToString turns the 16-byte digest into 32 characters. Because HEAD is
 * part of the input, digests are not comparable with a plain MD5 of the same data, such as the one
 * MD5Deal returns.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace SyreTia.Utility
{
    /// <summary>
    /// 门店设备的识别码计算
    /// </summary>
    public static class ComputeStoreHash
    {
        /// <summary>
        /// 加密串的头标志。给通信双方的需要都含有这个标志，用来作简单的验证
        /// </summary>
        private static byte[] HEAD = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        /// <summary>
        /// Uppercase digits, so output uses A–F rather than a–f; a nibble value from 0 to 15
        /// indexes straight into this table.
        /// </summary>
        private static char[] HEX_CHARS = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

        /// <summary>
        /// 声明加密类
        /// </summary>
        private static MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();

        /// <summary>
        /// 把byte[]转换成加密串
        /// </summary>
        private static string BytesToString(byte[] bytes)
        {
            // Two characters per byte, so a 16-byte digest becomes 32 characters; for example,
            // byte 0xB5 gives 'B' from the high nibble and '5' from the low one.
            char[] chars = new char[bytes.Length * 2];
            for (int i = 0; i < bytes.Length; ++i)
            {
                //ch[0] 把byte[0]的前4位取出来
                //例子：byte[0]的内容是10110101 则取到的是1011
                //0xF0与运算符两个都为1时值才为1，可以理解为是取前面4个
                chars[2 * i] = HEX_CHARS[(bytes[i] & 0xF0) >> 4];

                //ch[1] 把byte[0]的后4位取出来
                //例子：byte[0]的内容是10110101 则取到的是0101
                //0x0F与运算符两个都为1时值才为1，可以理解为是取后面4个
                chars[2 * i + 1] = HEX_CHARS[(bytes[i] & 0x0F)];
            }
            return new string(chars);
        }

        /// <summary>
        /// 合并两个数组
        /// </summary>
        private static byte[] Apend(byte[] l, byte[] r)
        {
            byte[] n = new byte[l.Length + r.Length];
            l.CopyTo(n, 0);
            r.CopyTo(n, l.Length);
            return n;
        }

        /// <summary>
        /// 计算字符串的MD5值(转换字符串为byte[]之后的加密方法)
        /// 编码方式UTF-8
        /// </summary>
        public static string Compute(string str)
        {
            return Compute(Encoding.UTF8.GetBytes(str));
        }

        /// <summary>
        /// 计算二进制数据的MD5值
        /// </summary>
        public static string Compute(byte[] bytes)
        {
            //使用加密类计算加密串
            lock (md5)
            {
                // The lock serialises use of the single shared md5 instance, because one
                // HashAlgorithm object cannot hash on several threads at once.
                return BytesToString(md5.ComputeHash(Apend(HEAD, bytes)));
            }
        }
    }
}
