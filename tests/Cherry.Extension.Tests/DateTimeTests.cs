/*
 * Unit tests for the date helpers: conversion to a named zone, null fallbacks, text formats,
 * truncation to midnight and finding a month-name date in free text.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace Cherry.Extension.Tests
{
    public class DateTimeTests
    {
        [Fact]
        public void UtcToDestZone_ConvertsToNamedZone()
        {
            var utc = new DateTime(2026, 1, 1, 0, 30, 0, DateTimeKind.Utc);
            // Tokyo is UTC+9 all year, so 00:30 UTC becomes 09:30 on the same day.
            Assert.Equal(new DateTime(2026, 1, 1, 9, 30, 0), utc.UtcToDestZone("Asia/Tokyo"));
        }

        [Fact]
        public void Value_FallsBackOrRefuses()
        {
            DateTime? none = null;
            var fallback = new DateTime(2026, 5, 1);
            Assert.Equal(fallback, none.Value(fallback));
            // With no fallback given, a null value reads as DateTime.MaxValue; BlockNullValue
            // throws instead.
            Assert.Equal(DateTime.MaxValue, none.Value());
            Assert.Equal(fallback, ((DateTime?)fallback).BlockNullValue());
            Assert.Throws<ArgumentNullException>(() => none.BlockNullValue());
        }

        [Fact]
        public void DatesAreWrittenAsTextAndCutToMidnight()
        {
            // Eight ticks are 0.8 microseconds, the seventh fractional digit, so the full ISO
            // string must keep all seven digits.
            var date = new DateTime(2026, 3, 4, 5, 6, 7, DateTimeKind.Utc).AddTicks(8);
            Assert.Equal("03-04-26", date.ToUsString());
            Assert.Equal("2026-03-04", date.ToIsoDateOnlyString());
            Assert.Equal("2026-03-04T05:06:07.0000008", date.ToIsoFullDateString());
            var midnight = date.ToMidNight();
            Assert.Equal(new DateTime(2026, 3, 4), midnight);
            // Truncating drops the Utc kind as well as the time of day.
            Assert.Equal(DateTimeKind.Unspecified, midnight.Kind);
        }

        [Fact]
        public void FindDateTime_FindsMonthNameDateInText()
        {
            const string text = "Shipped on December 5, 2026 by sea.";
            Assert.Equal(new DateTime(2026, 12, 5), DateTimeExt.FindDateTime(text));
            Assert.Equal("December 5, 2026", Regex.Match(text, DateTimeExt.MonthNameDateFormatPattern).Groups["value"].Value);
        }

        [Fact]
        public void FindDateTime_NullForBlankNoMatchOrLowerCaseMonth()
        {
            Assert.Null(DateTimeExt.FindDateTime(null));
            Assert.Null(DateTimeExt.FindDateTime("   "));
            Assert.Null(DateTimeExt.FindDateTime("no date here"));
            // Month names must be capitalised: "dec" finds nothing.
            Assert.Null(DateTimeExt.FindDateTime("dec 5, 2026"));
        }
    }
}
