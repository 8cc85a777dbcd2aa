using System.Linq;

namespace WF.SDK.Common
{
    public static class StringHelper
    {
        /// <summary>Keeps the digits only. Null gives "".</summary>
        public static string StripNonNumeric(string value)
        {
            if (string.IsNullOrEmpty(value)) return "";
            return new string(value.Where(c => c >= '0' && c <= '9').ToArray());
        }

        /// <summary>Keeps A-Z, a-z and 0-9 only, so a GUID becomes its 32 hex digits. Null gives "".</summary>
        public static string StripStringLeaveAtoZand0to9(string value)
        {
            if (string.IsNullOrEmpty(value)) return "";
            return new string(value.Where(c => (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9')).ToArray());
        }

        /// <summary>
        /// Formats a North American number as "(555) 123-4567", with a leading "1 " when it has
        /// the country code. Any other number comes back as given.
        /// </summary>
        public static string GetDisplayPhoneNumber(string number)
        {
            var digits = StripNonNumeric(number);
            string prefix = "";
            if (digits.Length == 11 && digits[0] == '1')
            {
                prefix = "1 ";
                digits = digits.Substring(1);
            }
            if (digits.Length != 10) return number ?? "";
            return $"{prefix}({digits.Substring(0, 3)}) {digits.Substring(3, 3)}-{digits.Substring(6)}";
        }
    }
}
