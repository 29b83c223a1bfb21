/*
 * Treats DateTime.MinValue as the marker for a time that was never set.
 */
using System;

namespace GarbeRel
{
    public class Time
    {
        /// <summary>
        /// 未赋值的时间（DateTime.MinValue）
        /// </summary>
        public static bool DateTimeIsNull(DateTime value)
        {
            return value == DateTime.MinValue;
        }
    }
}
