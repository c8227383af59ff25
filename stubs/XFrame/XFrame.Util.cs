// Replacement for the outside library XFrame.Util: the value conversions the demo calls
// (_c, _v, the _IfNull/_ToInt extensions) and Coder.Decrypt.
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace XFrame.Util
{
    public static class _c
    {
        /// <summary>The value as text; "" for null and DBNull.</summary>
        public static string IfNull(object value)
        {
            return value == null || value is DBNull ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static string ToString(object value) { return IfNull(value); }

        /// <summary>The value as a whole number; 0 where it is none.</summary>
        public static int ToInt(object value)
        {
            int i; double d;
            var text = IfNull(value).Trim();
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : 0;
        }

        public static DateTime ToDateTime(object value)
        {
            DateTime date;
            if (value is DateTime) return (DateTime)value;
            var text = IfNull(value).Trim();
            return DateTime.TryParseExact(text, "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
                || DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? date : DateTime.MinValue;
        }
    }

    public static class _v
    {
        public static bool IsNotEmpty(string value) { return !string.IsNullOrEmpty(value) && value.Trim().Length > 0; }
    }

    public static class ObjectExtensions
    {
        public static string _IfNull(this object value) { return _c.IfNull(value); }
        public static int _ToInt(this object value) { return _c.ToInt(value); }
    }

    public static class Coder
    {
        private const string Key = "YOUR_DES_KEY";
        private static readonly byte[] IV = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };

        /// <summary>
        /// Decrypts a Base64 DES text, the form that BLLBarCode.DesEncrypt writes (its key and IV).
        /// A '+' that a query string turned into a space is restored first.
        /// </summary>
        public static string Decrypt(string value)
        {
            var input = Convert.FromBase64String(value.Replace(' ', '+'));
            using (var des = new DESCryptoServiceProvider())
            using (var output = new MemoryStream())
            using (var stream = new CryptoStream(output, des.CreateDecryptor(Encoding.UTF8.GetBytes(Key.Substring(0, 8)), IV), CryptoStreamMode.Write))
            {
                stream.Write(input, 0, input.Length);
                stream.FlushFinalBlock();
                return Encoding.UTF8.GetString(output.ToArray());
            }
        }
    }
}
