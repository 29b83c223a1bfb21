/*
 * Builds delimited strings in which each item is wrapped in a prefix and a suffix before the items
 * are joined.
 */
using System.Linq;

namespace GarbeRel
{
    /// <summary>
    /// 字符串帮助（同名类在本命名空间内遮蔽 System.String，此处一律写 string）
    /// </summary>
    public class String
    {
        /// <summary>
        /// 每项加前后缀后以分隔符连接，如 'a','b'
        /// </summary>
        public static string JoinEx(string[] values, string separator, string prefix, string suffix)
        {
            if (values == null)
            {
                return string.Empty;
            }
            // A null item becomes just the prefix plus the suffix, so with quotes it gives ''. An
            // empty array gives the empty string.
            return string.Join(separator, values.Select(v => prefix + v + suffix));
        }
    }
}
