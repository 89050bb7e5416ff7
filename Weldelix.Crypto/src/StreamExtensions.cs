/*
 * Copies the rest of a stream into another in 4096-byte chunks until Read returns zero, closing
 * neither.
 */
using System.IO;

namespace Weldelix.Crypto
{
    public static class StreamExtensions
    {
        #region Methods

        public static void CopyTo(this Stream source, Stream dest)
        {            
            int bytes;
            var buffer = new byte[4096];

            while ((bytes = source.Read(buffer, 0, buffer.Length)) != 0)
                dest.Write(buffer, 0, bytes);
        }

        #endregion
    }
}
