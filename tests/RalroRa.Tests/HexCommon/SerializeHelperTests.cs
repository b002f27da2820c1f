/*
 * Round-trips a dictionary through SerializeHelper's file overloads, compressed and uncompressed.
 * It also feeds damaged input to the stream and byte-array overloads, which must return null
 * unless asked to throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Hex.Common;
using Xunit;

namespace RalroRa.Tests.HexCommon
{
    public class SerializeHelperTests
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ObjectWrittenToFileReadsBackEqual(bool compress)
        {
            using (TempDir dir = new TempDir())
            {
                // The empty array checks that empty values survive; Assert.Equal compares the
                // dictionaries and arrays by content.
                Dictionary<string, int[]> data = new Dictionary<string, int[]> { { "a", new[] { 1, 2, 3 } }, { "b", new int[0] } };
                string file = dir.File("data.bin");

                SerializeHelper.SerializeObject(file, data, compress);
                object back = SerializeHelper.DeserializeObject(file, compress);

                Assert.Equal(data, Assert.IsType<Dictionary<string, int[]>>(back));
            }
        }

        [Fact]
        public void DamagedStreamGivesNullOrThrowsWhenAsked()
        {
            byte[] damaged = GZipHelper.CompressObject(new List<string> { "x", "y" });
            // Everything after the first ten bytes is zeroed, so the data can no longer be read
            // back.
            Array.Clear(damaged, 10, damaged.Length - 10);

            // The last argument chooses between returning null and throwing.
            Assert.Null(SerializeHelper.DeserializeObject(new MemoryStream(damaged), true, false));
            Assert.ThrowsAny<Exception>(() => SerializeHelper.DeserializeObject(new MemoryStream(damaged), true, true));
            Assert.Null(SerializeHelper.DeserializeObject(new byte[] { 1, 2, 3 }, false));
        }
    }
}
