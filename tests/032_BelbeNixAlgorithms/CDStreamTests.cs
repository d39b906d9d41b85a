/*
 * Checks that CDStream.Compress shrinks a highly repetitive ASCII buffer and that
 * CDStream.Decompress gives back exactly the original bytes.
 */
using System.IO;
using System.Text;
using BelbeNix.Algorithms;
using Xunit;

namespace Tests.BelbeNixAlgorithms
{
    public class CDStreamTests
    {
        // The agent unpacks the server's compressed all-market data with CDStream.Decompress.
        [Fact]
        public void CompressedStreamComesBackWhole()
        {
            // 5000 repeated bytes plus three more make 5003 bytes of input, repetitive enough that
            // the size check below is meaningful.
            byte[] data = Encoding.ASCII.GetBytes(new string('x', 5000) + "end");
            Stream packed = CDStream.Compress(new MemoryStream(data));
            Assert.True(packed.Length < data.Length);
            // The cast requires Decompress to return a MemoryStream, or the test fails here.
            MemoryStream unpacked = (MemoryStream)CDStream.Decompress(packed);
            Assert.Equal(data, unpacked.ToArray());
        }
    }
}
