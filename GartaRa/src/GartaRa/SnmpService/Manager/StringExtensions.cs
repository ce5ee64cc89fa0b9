using System.Text.RegularExpressions;

namespace GartaRa.SnmpService.Manager
{
    public static class StringExtensions
    {
        /// <summary>
        /// Each char above U+007F becomes one copy of replace; surrogate pairs become two.
        /// </summary>
        public static string ToASCII(this string text, string replace)
        {
            return Regex.Replace(text, @"[^\u0000-\u007F]", replace);
        }
    }
}
