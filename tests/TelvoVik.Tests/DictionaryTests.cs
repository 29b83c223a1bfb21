/*
 * Exercises the TelvoVik Dictionary helpers: a plain key lookup that falls back to a default,
 * reading one field from the single record whose key field matches a value, and collecting every
 * matching record. Records come from Row, and the matches show that an int and its string form
 * count as equal.
 */
using System;
using System.Collections.Generic;
using TelvoVik;
using Xunit;

namespace TelvoVik.Tests
{
    public class DictionaryTests
    {
        /// <summary>
        /// Builds a record from alternating key and value arguments, so the count must be even and
        /// every key a string; a repeated key keeps its last value.
        /// </summary>
        private static Dictionary<string, object> Row(params object[] pairs)
        {
            var row = new Dictionary<string, object>();
            for (var i = 0; i < pairs.Length; i += 2)
                row[(string)pairs[i]] = pairs[i + 1];
            return row;
        }

        [Fact]
        public void GetValue_MissingKeyOrNullDictionaryGiveDefault()
        {
            var dic = new Dictionary<string, int> { { "a", 1 } };

            Assert.Equal(1, Dictionary.GetValue(dic, "a"));
            // A missing key gives int's default, 0, rather than throwing.
            Assert.Equal(0, Dictionary.GetValue(dic, "b"));
            Assert.Equal(0, Dictionary.GetValue((Dictionary<string, int>)null, "a"));
        }

        [Fact]
        public void GetValue_FindsTheRecordByStringForm()
        {
            var rows = new[] { Row("id", 1, "name", "a"), Row("id", "2", "name", "b") };

            Assert.Equal("a", Dictionary.GetValue(rows, "id", (object)"1", "name"));
            // The int 2 finds the row whose id is the string "2", so both sides are matched by
            // their string form.
            Assert.Equal("b", Dictionary.GetValue(rows, "id", (object)2, "name"));
            Assert.Null(Dictionary.GetValue(rows, "id", (object)3, "name"));
            Assert.Null(Dictionary.GetValue((Dictionary<string, object>[])null, "id", (object)1, "name"));
            // A record without the key, or two matching records, throw.
            Assert.Throws<KeyNotFoundException>(() => Dictionary.GetValue(new[] { Row("x", 1) }, "id", (object)1, "name"));
            // Both rows match 1 by string form, so the single-record lookup sees two matches and
            // throws.
            Assert.Throws<InvalidOperationException>(() => Dictionary.GetValue(new[] { Row("id", 1), Row("id", "1") }, "id", (object)1, "id"));
        }

        [Fact]
        public void GetValues_KeepsEveryMatchAndSkipsRecordsWithoutTheKey()
        {
            // The second row has no "id" and is skipped, where the single-record lookup would
            // throw; the fourth has id 2 and does not match.
            var rows = new[] { Row("id", 1, "name", "a"), Row("name", "b"), Row("id", "1", "name", "c"), Row("id", 2) };

            var found = Dictionary.GetValues(rows, "id", (object)"1");

            Assert.Equal(new object[] { "a", "c" }, Array.ConvertAll(found, e => e["name"]));
            // A null record array gives an empty result rather than null.
            Assert.Empty(Dictionary.GetValues((Dictionary<string, object>[])null, "id", (object)1));
        }
    }
}
