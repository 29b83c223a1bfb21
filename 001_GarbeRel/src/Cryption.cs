/*
 * Computes MD5 digests of text or of a file's bytes and renders them as lowercase hexadecimal, 32
 * characters for the 16-byte hash.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace GarbeRel
{
    /// <summary>
    /// MD5 摘要（小写十六进制）
    /// </summary>
    public class Cryption
    {
        public static string GetMD5(string text)
        {
            using (var md5 = MD5.Create())
            {
                // Null text is hashed as the empty string, and the text is encoded as UTF-8 before
                // hashing.
                return ToHex(md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty)));
            }
        }

        public static BaseReturnModel<string> GetFileMD5(string filePath)
        {
            try
            {
                using (var md5 = MD5.Create())
                using (var stream = File.OpenRead(filePath))
                {
                    return new BaseReturnModel<string>(true, string.Empty, ToHex(md5.ComputeHash(stream)));
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing or locked file, comes back as Succeed false with
                // the exception message and an empty Data instead of being thrown.
                return new BaseReturnModel<string>(false, ex.Message, string.Empty);
            }
        }

        private static string ToHex(byte[] hash)
        {
            var sb = new StringBuilder();
            foreach (var b in hash)
            {
                // The x2 format gives two lowercase digits per byte, padded with a zero, so byte
                // 10 becomes 0a.
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
