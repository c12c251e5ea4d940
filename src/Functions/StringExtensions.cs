using System.Net;

namespace Functions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Encodes text for a query-string value: spaces become plus signs, reserved characters
        /// percent escapes.
        /// </summary>
        public static string URLEncode(this string value)
        {
            return WebUtility.UrlEncode(value ?? "");
        }
    }
}
