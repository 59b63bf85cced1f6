/*
 * Unit tests for the collection and dictionary helpers and for CherryStringComparer. Each test
 * builds small literal inputs, calls one extension and asserts the result, including how null,
 * empty and duplicate input is handled.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace Cherry.Extension.Tests
{
    public class CollectionTests
    {
        /// <summary>
        /// Both customers share Id 1, so Compare, which returns true when ObjectsComparer finds no
        /// difference, depends only on how CherryStringComparer judges the two codes.
        /// </summary>
        private static bool AreSame(string code1, string code2)
        {
            var comparer = new ObjectsComparer.Comparer<Customer>();
            comparer.AddComparerOverride<string>(new CherryStringComparer());
            return comparer.Compare(new Customer { Id = 1, Code = code1 }, new Customer { Id = 1, Code = code2 });
        }

        [Fact]
        public void CherryStringComparer_ComparesTrimmedStrings()
        {
            Assert.True(AreSame("  A1 ", "A1"));
            Assert.False(AreSame("A1", "A2"));
        }

        [Fact]
        public void CherryStringComparer_TreatsNullAsEmptyAndStaysCaseSensitive()
        {
            // Null and blank text count as equal, yet case still matters: "a1" and "A1" differ.
            Assert.True(AreSame(null, "  "));
            Assert.False(AreSame("a1", "A1"));
        }

        [Fact]
        public void ForEach_RunsOverEveryItem()
        {
            var sum = 0;
            new[] { 1, 2, 3 }.ForEach(x => sum += x);
            Assert.Equal(6, sum);
        }

        [Fact]
        public void ForEachOrBreak_StopsAtFirstTrue()
        {
            var seen = new List<int>();
            // Returning true stops the loop after the current item, so 2 is still recorded and 3
            // and 4 are never visited.
            new[] { 1, 2, 3, 4 }.ForEachOrBreak(x =>
            {
                seen.Add(x);
                return x == 2;
            });
            Assert.Equal(new[] { 1, 2 }, seen);
        }

        [Fact]
        public void NullAndEmptyCollections_AreTreatedAlike()
        {
            Assert.Empty(((IEnumerable<int>)null).OrEmptyIfNull());
            Assert.Equal(new[] { 1 }, new[] { 1 }.OrEmptyIfNull());
            Assert.True(((List<int>)null).IsEmptyOrNull());
            Assert.True(new List<int>().IsEmptyOrNull());
            Assert.False(new List<int> { 1 }.IsEmptyOrNull());
            var list = new List<int> { 1 };
            // Assert.Same shows the guard returns the very instance passed in, so calls can be
            // chained.
            Assert.Same(list, list.ThrowIfEmptyOrNull("list"));
        }

        [Fact]
        public void ThrowIfEmptyOrNull_ThrowsForEmptyList()
        {
            // An empty list, not just null, raises ArgumentNullException, carrying the given name
            // as ParamName.
            var ex = Assert.Throws<ArgumentNullException>(() => new List<int>().ThrowIfEmptyOrNull("items"));
            Assert.Equal("items", ex.ParamName);
        }

        [Fact]
        public void AddRange_MergesOverrideNewOnlyOrStrict()
        {
            // Override replaces "a" with 2, NewOnly keeps the existing 1, and strict AddRange is
            // given only new keys.
            var over = new Dictionary<string, int> { ["a"] = 1 };
            over.AddRangeOverride(new Dictionary<string, int> { ["a"] = 2, ["b"] = 3 });
            Assert.Equal(new Dictionary<string, int> { ["a"] = 2, ["b"] = 3 }, over);

            var newOnly = new Dictionary<string, int> { ["a"] = 1 };
            newOnly.AddRangeNewOnly(new Dictionary<string, int> { ["a"] = 2, ["b"] = 3 });
            Assert.Equal(new Dictionary<string, int> { ["a"] = 1, ["b"] = 3 }, newOnly);

            var strict = new Dictionary<string, int> { ["a"] = 1 };
            strict.AddRange(new Dictionary<string, int> { ["b"] = 3 });
            Assert.Equal(new Dictionary<string, int> { ["a"] = 1, ["b"] = 3 }, strict);
        }

        [Fact]
        public void AddRange_ThrowsOnDuplicateKey()
        {
            var dic = new Dictionary<string, int> { ["b"] = 1 };
            Assert.Throws<ArgumentException>(() => dic.AddRange(new Dictionary<string, int> { ["a"] = 2, ["b"] = 3 }));
            // Entries go in one by one: "a" lands before "b" collides, and the throw leaves both
            // that addition and the old value of "b" in place.
            Assert.Equal(2, dic["a"]);
            Assert.Equal(1, dic["b"]);
        }

        [Fact]
        public void ContainsKeys_TrueWhenAnyKeyIsPresent()
        {
            var dic = new Dictionary<string, int> { ["a"] = 1 };
            // One present key is enough for true; an empty key list gives false.
            Assert.True(dic.ContainsKeys(new[] { "a", "x" }));
            Assert.False(dic.ContainsKeys(new[] { "x", "y" }));
        }

        [Fact]
        public void ContainsKeys_FalseForEmptyKeyList()
        {
            Assert.False(new Dictionary<string, int> { ["a"] = 1 }.ContainsKeys(new string[0]));
        }

        [Fact]
        public void ToHashSet_CollapsesDuplicatesWithOrWithoutComparer()
        {
            var items = new[] { "a", "A", "a" };
            // The default comparer keeps "a" and "A" apart, giving 2; OrdinalIgnoreCase folds all
            // three into one.
            Assert.Equal(2, items.ToHashSet().Count);
            Assert.Single(items.ToHashSet(StringComparer.OrdinalIgnoreCase));
        }
    }
}
