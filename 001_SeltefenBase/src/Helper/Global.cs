/*
 * Holds process-wide helpers: a whole-hour offset for shifting DateTimes between UTC and local
 * time, a guess at which primitive type a string holds, and a repeatable GUID made from a string's
 * MD5 hash.
 */
namespace Seltefen.Base.Helper
{
    using System.Security.Cryptography;
    using System.Text;

    public static class Global
    {
        public enum DataType
        {
            System_Boolean = 0,
            System_Int32 = 1,
            System_String = 5,
            System_Decimal = 6
        }

        /// <summary>
        /// Shared by every caller; ToLocalDT adds it and ToUTCDT subtracts it, so with a value of 2
        /// a time of 10:00 becomes 12:00 and converts back to 10:00.
        /// </summary>
        public static int TimeZoneDiff { get; set; }

        public static DateTime ToLocalDT(this DateTime utcDatetime)
        {
            return utcDatetime.AddHours(TimeZoneDiff);
        }

        public static DateTime ToUTCDT(this DateTime localDatetime)
        {
            return localDatetime.AddHours(-TimeZoneDiff);
        }

        /// <summary>
        /// Checks run in order: "true" gives Boolean and "42" gives Int32. "3,5" fails int, becomes
        /// "3.5" and gives Decimal. "2147483648" overflows int and also lands on Decimal, and "abc"
        /// gives String.
        /// </summary>
        public static DataType ParseString(string str)
        {
            bool boolValue;
            int intValue;
            decimal decValue;

            if (bool.TryParse(str, out boolValue))
                return DataType.System_Boolean;
            else if (int.TryParse(str, out intValue))
                return DataType.System_Int32;
            else if (decimal.TryParse(str.Replace(',', '.'), System.Globalization.NumberStyles.Any,
                         System.Globalization.CultureInfo.InvariantCulture, out decValue))
                return DataType.System_Decimal;

            return DataType.System_String;
        }

        /// <summary>
        /// String to GUID
        /// </summary>
        /// <param name="value">Is the string that will be converted to a GUID</param>
        /// <returns>Returns a GUID based on the string</returns>
        public static System.Guid StringToGUID(string value)
        {
            // MD5 yields 16 bytes, the exact length the Guid constructor takes, so equal strings
            // give equal GUIDs as long as Encoding.Default is the same.
            var md5 = MD5.Create();
            byte[] hashBytes = md5.ComputeHash(Encoding.Default.GetBytes(value));
            return new Guid(hashBytes);
        }
    }
}
