/*
 * Checks the JSON and join helpers. JsonUtils must write compact JSON with or without null
 * properties and indented JSON, and must read JSON back into dictionaries, lists, arrays and typed
 * objects. Join must place the separator only between elements.
 */
using System.Collections.Generic;
using Xunit;

namespace Sytatix.Tests
{
    public class HelperTests
    {
        public class Sample
        {
            public string Name { get; set; }
            public string Note { get; set; }
            public int Count { get; set; }
        }

        [Fact]
        public void JsonUtilsWritesJsonWithOrWithoutNulls()
        {
            Sample sample = new Sample { Name = "a", Count = 2 };

            Assert.Equal("{\"Name\":\"a\",\"Note\":null,\"Count\":2}", JsonUtils.ToJson(sample));
            Assert.Equal("{\"Name\":\"a\",\"Count\":2}", JsonUtils.ToJson(sample, new JsonOptions { SerializeNulls = false }));
            // Line endings are normalised, so the expected text holds on Windows and Unix alike.
            Assert.Equal("{\n  \"Name\": \"a\",\n  \"Count\": 2\n}",
                JsonUtils.ToPrettyJson(sample, new JsonOptions { SerializeNulls = false }).Replace("\r\n", "\n"));
        }

        [Fact]
        public void JsonUtilsReadsDictionariesArraysAndObjects()
        {
            Dictionary<string, object> dictionary = JsonUtils.ToDictionary("{\"a\":\"2026-12-13T19:00:00\",\"b\":[1,2],\"c\":{\"d\":true}}");

            // A date-like string must come back as the same string, not as a DateTime.
            Assert.Equal("2026-12-13T19:00:00", dictionary["a"]);
            Assert.Equal(2, ((List<object>) dictionary["b"]).Count);
            Assert.Equal(true, ((Dictionary<string, object>) dictionary["c"])["d"]);
            // Numeric keys index the array. Keys 0 and 2 give three elements with an empty string
            // in the gap, and the key x is dropped.
            Assert.Equal(new[] { "a", "", "c" }, JsonUtils.ToArray("{\"0\":\"a\",\"2\":\"c\",\"x\":\"?\"}"));
            Assert.Equal("a", JsonUtils.ToObject<Sample>("{\"Name\":\"a\",\"Count\":2}").Name);
        }

        [Fact]
        public void JoinPutsTheSeparatorBetweenElementsOnly()
        {
            Assert.Equal("1, 2, 3", new[] { 1, 2, 3 }.Join(", "));
            Assert.Equal("", new string[0].Join(", "));
        }
    }
}
