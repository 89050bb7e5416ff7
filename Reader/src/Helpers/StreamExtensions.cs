/*
 * Copies the rest of one stream into another in 4096-byte chunks.
 */
using System.IO;

namespace Reader.Helpers
{
    public static class StreamExtensions
    {
        public static void CopyTo(this Stream source, Stream dest)
        {
            int read;
            // Copying starts at both streams' current positions and loops until Read returns 0;
            // each pass writes only the bytes that were read.
            var buffer = new byte[4096];
            while ((read = source.Read(buffer, 0, buffer.Length)) != 0) dest.Write(buffer, 0, read);
        }
    }
}
