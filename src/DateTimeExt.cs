/*
 * Date helpers that convert a UTC value into a named system time zone, unwrap nullable dates with
 * a fallback or an exception, format with fixed patterns, truncate to midnight, and pull the first
 * English month-name date out of free text with a regular expression.
 */
using System;
using System.Text.RegularExpressions;

namespace Cherry.Extension
{
    public static class DateTimeExt
    {

        public static DateTime UtcToDestZone(this DateTime utc, string timeZoneId)
        {
            // The Kind is forced to Utc because ConvertTimeFromUtc throws when given a Local
            // value; the clock reading itself is not shifted.
            utc = DateTime.SpecifyKind(utc, DateTimeKind.Utc);
            return TimeZoneInfo.ConvertTimeFromUtc(utc, TimeZoneInfo.FindSystemTimeZoneById(timeZoneId));
        }

        public static DateTime Value(this DateTime? input, DateTime? defaultValue = null)
        {
            return input ?? defaultValue ?? DateTime.MaxValue;
        }

        public static DateTime BlockNullValue(this DateTime? input)
        {
            // The ArgumentNullException thrown here carries no parameter name.
            if (!input.HasValue)
                throw new ArgumentNullException();
            return input.Value;
        }

        public static string ToUsString(this DateTime input)
        {
            return string.Format("{0:MM-dd-yy}", input);
        }

        public static string ToIsoDateOnlyString(this DateTime input)
        {
            return string.Format("{0:yyyy-MM-dd}", input);
        }

        public static string ToIsoFullDateString(this DateTime input)
        {
            // Seven fractional digits keep full tick precision, but no offset or Z is written, so
            // the Kind is not recorded in the text.
            return string.Format("{0:yyyy-MM-ddTHH\\:mm\\:ss.fffffff}", input);
        }

        public static DateTime ToMidNight(this DateTime input)
        {
            // The result has Kind Unspecified whatever the input's Kind was.
            return new DateTime(input.Year, input.Month, input.Day);
        }

        /// <summary>
        /// Matches a full or three-letter month name, one or two day digits, an optional comma and
        /// a four-digit year, with whitespace between them; the whole date lands in the group named
        /// value, and the match is case-sensitive.
        /// </summary>
        public const string MonthNameDateFormatPattern = @"(?<value>(Jan(?:uary)?|Feb(?:ruary)?|Mar(?:ch)?|Apr(?:il)?|May|Jun(?:e)?|Jul(?:y)?|Aug(?:ust)?|Sep(?:tember)?|Oct(?:ober)?|Nov(?:ember)?|Dec(?:ember)?)\s+(\d{1,2}),?\s+(\d{4}))";

        public static DateTime? FindDateTime(string input)
        {
            if (input.IsNoValue())
                return null;

            DateTime? dateTimeResult = null;

            var dtRegex = new Regex(MonthNameDateFormatPattern);
            var dtMatch = dtRegex.Match(input);
            if (!dtMatch.Success)
                return null;

            // Only the first regex match is tried, and only its value group is parsed; if TryParse
            // rejects that text, the result stays null.
            foreach (Group item in dtMatch.Groups)
            {
                if (item.Name != "value")
                    continue;

                if (!DateTime.TryParse(dtMatch.Groups["value"].Value, out var inputDateTime))
                    continue;

                dateTimeResult = inputDateTime;
                break;

            }

            return dateTimeResult;
        }

    }
}
