/*
 * Converts Json.NET tokens to trimmed text or to nullable numbers; a null token gives empty text
 * or null, and text that is not a number makes the Convert call throw.
 */
using Newtonsoft.Json.Linq;
using System;

namespace Cherry.Extension
{
    public static class JObjectExt
    {
        public static string ToText(this JToken input)
        {
            return input?.ToString().Trim() ?? String.Empty;
        }

        public static decimal? ToDecimal(this JToken input) {
            return input == null ? (decimal?)null : Convert.ToDecimal(input.ToString());
        }

        public static int? ToInt32(this JToken input) {
            // Convert.ToInt32 parses with the current culture; a fractional value such as 1.5
            // throws FormatException.
            return input == null ? (int?)null : Convert.ToInt32(input.ToString());
        }
        
        public static long? ToInt64(this JToken input) {
            return input == null ? (long?)null : Convert.ToInt64(input.ToString());
        }

    }
}
