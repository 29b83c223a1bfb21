/*
 * Checks General's JSON-based helpers: ObjectIsSame compares two objects by their serialized text,
 * and CopyData deep-copies through a serialize/deserialize round trip. A self-referencing object
 * gives CopyData's default result.
 */
using System.Collections.Generic;
using LanleTro;
using Newtonsoft.Json;
using Xunit;

namespace LanleTro.Tests
{
    public class GeneralTests
    {
        public class Item
        {
            public string Name { get; set; }

            public List<int> Values { get; set; }

            /// <summary>
            /// JsonIgnore keeps Note out of the JSON, so it affects neither the comparison nor the
            /// copy.
            /// </summary>
            [JsonIgnore]
            public string Note { get; set; }

            /// <summary>
            /// Parent lets a test point an item at itself and build a reference loop.
            /// </summary>
            public Item Parent { get; set; }
        }

        [Fact]
        public void ObjectIsSame_ComparesByJsonText()
        {
            Assert.True(General.ObjectIsSame(new Item { Name = "a", Values = new List<int> { 1 } }, new Item { Name = "a", Values = new List<int> { 1 } }));
            Assert.False(General.ObjectIsSame(new Item { Name = "a", Values = new List<int> { 1 } }, new Item { Name = "a", Values = new List<int> { 2 } }));
            // Members JSON skips don't count; property order does; two nulls are the same.
            Assert.True(General.ObjectIsSame(new Item { Note = "x" }, new Item { Note = "y" }));
            // The same values in a different property order serialize to different text, so they
            // are not equal.
            Assert.False(General.ObjectIsSame<object>(new { A = 1, B = 2 }, new { B = 2, A = 1 }));
            Assert.True(General.ObjectIsSame<Item>(null, null));
        }

        [Fact]
        public void CopyData_MakesADeepCopyThroughJson()
        {
            Item item = new Item { Name = "a", Values = new List<int> { 1, 2 }, Note = "skipped" };
            Item copy = General.CopyData(item);

            Assert.NotSame(item, copy);
            Assert.NotSame(item.Values, copy.Values);
            Assert.Equal("a", copy.Name);
            Assert.Equal(new[] { 1, 2 }, copy.Values);
            // Note is null in the copy because it never reached the JSON.
            Assert.Null(copy.Note);
        }

        [Fact]
        public void CopyData_GivesDefaultWhenSerializationFails()
        {
            Item item = new Item { Name = "loop" };
            // Json.NET by default raises an error for a self-referencing loop, and CopyData is
            // expected to return default, here null, instead of throwing.
            item.Parent = item;
            Assert.Null(General.CopyData(item));
        }
    }
}
