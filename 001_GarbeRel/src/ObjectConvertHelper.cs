/*
 * Extension methods that turn any object into an int, bool, DateTime or string, and fall back to a
 * default instead of throwing when the value is null or cannot be parsed.
 */
using System;

namespace GarbeRel
{
    /// <summary>
    /// 对象转换：转换失败时返回默认值
    /// </summary>
    public static class ObjectConvertHelper
    {
        public static int ToInt(this object value, int defaultValue = 0)
        {
            if (value == null)
            {
                return defaultValue;
            }
            if (value is double || value is float || value is decimal)
            {
                // Floating values are truncated toward zero, so 2.9 becomes 2 and -2.9 becomes -2.
                // Parsing their text as an int would fail on the decimal point.
                return (int)Convert.ToDouble(value);
            }
            int result;
            return int.TryParse(value.ToString(), out result) ? result : defaultValue;
        }

        public static bool ToBool(this object value, bool defaultValue = false)
        {
            if (value == null)
            {
                return defaultValue;
            }
            var text = value.ToString().Trim();
            bool result;
            if (bool.TryParse(text, out result))
            {
                return result;
            }
            int number;
            // Numeric text is accepted too: "0" gives false, and any other integer, such as "-1",
            // gives true.
            return int.TryParse(text, out number) ? number != 0 : defaultValue;
        }

        /// <summary>
        /// 转换失败时，nullToNow 为 true 返回当前时间，否则返回 DateTime.MinValue
        /// </summary>
        public static DateTime ToDateTime(this object value, bool nullToNow)
        {
            DateTime result;
            if (value != null && DateTime.TryParse(value.ToString(), out result))
            {
                return result;
            }
            return nullToNow ? DateTime.Now : DateTime.MinValue;
        }

        /// <summary>
        /// To call this as an extension, use the two-argument form, because value.ToString() with
        /// no argument binds to the instance method.
        /// </summary>
        public static string ToString(this object value, string defaultValue)
        {
            return value == null ? defaultValue : value.ToString();
        }
    }
}
