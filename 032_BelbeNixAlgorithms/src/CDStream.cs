/*
 * Packs the entire content of a seekable stream into a one-entry zip archive held in memory, and
 * unpacks such an archive back into a memory stream. Compress and Decompress both rewind their
 * input first and close it before returning. On a caught error they return null instead of a
 * stream. A returned stream is rewound to position 0, ready to read.
 */
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace BelbeNix.Algorithms
{
    public class CDStream
    {
        /// <summary>
        /// Decompress reads only an entry with this exact name, so both methods must use the same
        /// value.
        /// </summary>
        public const string zipEntryStr = "ZippedStream";
        public static Stream Compress(Stream origin)
        {
            // Level 6 sits in the middle of the 0–9 range that SharpZipLib accepts.
            return CDStream.Compress(origin, 6);
        }

        /// <summary>
        /// 压缩流数据.
        /// </summary>
        public static Stream Compress(Stream origin, int level)
        {
            origin.Seek(0, SeekOrigin.Begin);

            MemoryStream outStream = new MemoryStream();
            ZipOutputStream zipStream = new ZipOutputStream(outStream);
            zipStream.PutNextEntry(new ZipEntry(zipEntryStr));
            zipStream.SetLevel(level);
            try
            {
                byte[] temp = new byte[origin.Length];
                int off = 0;
                int len = temp.Length;
                // Each Read fills the next part of the buffer. For a 10-byte stream, one read
                // returns 10, leaving len at 0; the next read asks for 0 bytes, gets 0, and the
                // loop ends.
                while (true)
                {
                    int n = origin.Read(temp, off, len);
                    if (n <= 0) break;
                    off += n;
                    len -= n;
                }
                zipStream.Write(temp, 0, temp.Length);
                // Finish writes the archive's closing records but leaves outStream open, so it can
                // be returned.
                zipStream.Finish();
            }
            catch
            {
                try { zipStream.Close(); }
                catch { }
                try { outStream.Close(); }
                catch { }
                return null;
            }
            finally
            {
                try { origin.Close(); }
                catch { }
            }
            outStream.Seek(0, SeekOrigin.Begin);
            return outStream;
        }

        public static Stream Decompress(Stream cS)
        {
            cS.Seek(0, SeekOrigin.Begin);

            MemoryStream outStream = new MemoryStream();
            ZipInputStream zipStream = new ZipInputStream(cS);
            ZipEntry entry = zipStream.GetNextEntry();
            try
            {
                // If the first entry has a different name, the output stays empty. If the archive
                // has no entry, reading the name fails and the caller gets null.
                if (entry.Name == zipEntryStr)
                {
                    byte[] data = new byte[2048];
                    while (true)
                    {
                        int _size = zipStream.Read(data, 0, 2048);
                        if (_size > 0)
                        {
                            outStream.Write(data, 0, _size);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
            catch
            {
                try { outStream.Close(); }
                catch { }
                return null;
            }
            finally
            {
                try { zipStream.Close(); }
                catch { }
                try { cS.Close(); }
                catch { }
            }
            // Rewinding lets the caller read the output from the start.
            outStream.Seek(0, SeekOrigin.Begin);
            return outStream;
        }
    }
}
