/*
 * Converts database field values to numbers, dates or money text. Null or unparsable input gives 0
 * or null rather than an exception.
 */
using System;
using System.Globalization;

namespace ShareFunc
{
    /// <summary>欄位值轉換，空值或無法轉換時為 0 或 null</summary>
    public static class DBConver
    {
        /// <summary>
        /// The decimal cast truncates toward zero, so 3.9 becomes 3. A value beyond the short or
        /// int range throws OverflowException.
        /// </summary>
        public static short ToShort(object value) => (short)ToDecimal(value);
        public static int ToInt(object value) => (int)ToDecimal(value);

        public static decimal ToDecimal(object value)
        {
            decimal d;
            // Uses the invariant culture and allows thousands separators, so "1,234.5" gives
            // 1234.5 and null gives 0.
            return decimal.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out d) ? d : 0;
        }

        public static DateTime? ToDate(object value)
        {
            DateTime d;
            // Unlike ToDecimal, this parses with the current culture.
            return DateTime.TryParse(Convert.ToString(value), out d) ? d : (DateTime?)null;
        }

        /// <summary>
        /// For example, 1234.567 becomes "1,234.57", -50 becomes "-50" and null becomes "0".
        /// </summary>
        public static string ToMoney(object value) => ToDecimal(value).ToString("#,0.##", CultureInfo.InvariantCulture);
    }
}
