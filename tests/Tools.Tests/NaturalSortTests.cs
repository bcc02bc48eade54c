/*
 * Checks the natural ordering of NumericComparer and StringLogicalComparer by sorting arrays in
 * place and comparing whole results.
 */
using System;
using ns;
using Xunit;

namespace Tools.Tests
{
    public class NaturalSortTests
    {
        static string[] Sorted(params string[] names)
        {
            Array.Sort(names, new NumericComparer());
            return names;
        }

        [Fact]
        public void NumbersInsideNamesSortByValue()
        {
            // File11 sits between file10 and file100, so letter case does not decide the order
            // here; the numbers compare by value.
            Assert.Equal(new[] { "file2.txt", "file10.txt", "File11.txt", "file100.txt" },
                Sorted("file100.txt", "File11.txt", "file10.txt", "file2.txt"));
        }

        [Fact]
        public void LeadingZerosCountTheValueFirst()
        {
            // a001 and a1 have equal value, and the one with more leading zeros comes first; a02
            // is 2, so it precedes a10.
            Assert.Equal(new[] { "a001", "a1", "a02", "a10" }, Sorted("a10", "a1", "a02", "a001"));
        }

        [Fact]
        public void NullAndEmptyComeFirstAndShorterPrefixBeforeLonger()
        {
            var names = new[] { "b", "abc", null, "ab", "" };
            // Compare is passed as a Comparison delegate; null sorts before the empty string, and
            // a prefix before its longer extensions.
            Array.Sort(names, StringLogicalComparer.Compare);
            Assert.Equal(new[] { null, "", "ab", "abc", "b" }, names);
            Assert.True(StringLogicalComparer.Compare("x", "") > 0);
            Assert.True(StringLogicalComparer.Compare("abc", "ab") > 0);
            // NumericComparer orders nulls the same way, whichever side they are on.
            Assert.Equal(new[] { null, null, "", "ab", "b" }, Sorted("b", null, "ab", null, ""));
            Assert.True(new NumericComparer().Compare("a", null) > 0);
        }
    }
}
