using System;
using System.Globalization;
using System.Text;

namespace tordeno.Common.Converter
{
    public class UnicodeConvert
    {
        /// <summary>
        /// Unicode转字符串
        /// </summary>
        public static string UnicodeToString(string srcText)
        {
            try
            {
                srcText = UnicodeToFormat(srcText);

                string outText = "";
                string remainingText = srcText;
                // Integer division means any trailing characters short of six are ignored.
                int textCount = srcText.Length / 6;
                for (int i = 0; i <= textCount - 1; i++)
                {
                    string strBuff = "";
                    strBuff = remainingText.Substring(0, 6).Substring(2);
                    remainingText = remainingText.Substring(6);
                    byte[] bytes = new byte[2];
                    bytes[1] = byte.Parse(int.Parse(strBuff.Substring(0, 2), System.Globalization.NumberStyles.HexNumber).ToString());
                    bytes[0] = byte.Parse(int.Parse(strBuff.Substring(2, 2), System.Globalization.NumberStyles.HexNumber).ToString());
                    outText += Encoding.Unicode.GetString(bytes);
                }
                return outText;
            }
            catch
            {
                // A chunk that is not valid hex empties the whole result rather than returning a
                // partial string.
                return string.Empty;
            }
        }

        /// <summary>
        /// 转换字符串为Unicode格式
        /// </summary>
        private static string UnicodeToFormat(string code)
        {
            try
            {
                return code.Replace(";", "").Replace("&#x", "\\u");
            }
            catch
            {
                // This is reached on null input, and its one-character result forms no
                // six-character chunk, so the caller returns empty.
                return "\uE6EF";
            }
        }
    }
}
