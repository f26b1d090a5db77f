/*
 * Compresses and decompresses whole byte arrays in memory with GZip, with no file or network I/O.
 * The two static methods are inverses, so passing the output of CompressBytes to Decompress gives
 * back the original bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Compression;
using System.IO;

namespace JalriNix.BrameDex
{
    public class GZipHelper
    {
        /// <summary>
        /// 将传入的二进制字符串资料以GZip算法压缩
        /// </summary>
        /// <param name="bytes">要压缩的Byte[]数组</param>
        /// <returns>压缩后的Byte[]数组</returns>
        public static byte[] CompressBytes(byte[] bytes)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (GZipStream zip = new GZipStream(ms, CompressionMode.Compress))
                {
                    zip.Write(bytes, 0, bytes.Length);
                }
                // ToArray is called only after the GZipStream has been disposed, because disposal
                // flushes the final block and GZip footer into ms. Reading ms inside the inner
                // using would return a truncated stream.
                return ms.ToArray();
            }
        }
        /// <summary>
        /// 将传入的二进制字符串资料以GZip算法解压缩
        /// </summary>
        /// <param name="bytes">要解压缩的byte[]数组</param>
        /// <returns>解压缩后的byte[]数组</returns>
        public static byte[] Decompress(byte[] bytes)
        {
            using (MemoryStream ms = new MemoryStream(bytes))
            {
                using (GZipStream zip = new GZipStream(ms, CompressionMode.Decompress))
                {
                    using (MemoryStream msNew = new MemoryStream())
                    {
                        // CopyTo reads until the GZip stream ends, so the output size does not
                        // need to be known in advance.
                        zip.CopyTo(msNew);
                        return msNew.ToArray();
                    }
                }
            }
        }
      
    }
}
