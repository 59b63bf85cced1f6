using System;
using System.Text.RegularExpressions;

namespace Cherry.Extension
{
    public static class StringExt
    {
        /// <summary>
        /// Null, empty and white space all count as no value.
        /// </summary>
        public static bool IsNoValue(this string input)
        {
            return string.IsNullOrWhiteSpace(input);
        }

        public static bool HasValue(this string input)
        {
            return !input.IsNoValue();
        }

        /// <summary>
        /// A plain regular expression match anywhere in input.
        /// </summary>
        public static bool IsPattern(this string input, string pattern)
        {
            return Regex.IsMatch(input, pattern);
        }

        public static bool IsCaseIgnoredSame(this string input, string compare)
        {
            return string.Equals(input, compare, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A blank text becomes null; any other text is trimmed.
        /// </summary>
        public static string ConvertWhiteSpaceToNull(this string input)
        {
            return input.IsNoValue() ? null : input.Trim();
        }

        /// <summary>
        /// As ConvertWhiteSpaceToNull, then upper-cased using the current culture.
        /// </summary>
        public static string ConvertToUpperCaseCode(this string input)
        {
            return input.ConvertWhiteSpaceToNull()?.ToUpper();
        }
    }
}
