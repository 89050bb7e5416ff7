/*
 * Opens files embedded in the assembly by turning a path into a resource name, and turns a stream
 * into base64 text.
 */
using System;
using System.IO;
using System.Reflection;

namespace Reader.Helpers
{
    /// <summary>
    /// Files embedded in the Reader, named Reader.Resources.(name)(extension).
    /// </summary>
    public static class AssemblyFileStream
    {
        public static Stream Get(string href, string extension)
        {
            // Only the href's file name counts, and its extension is replaced:
            // Get("images/splash.png", ".png") looks for Reader.Resources.splash.png.
            var name = "Reader.Resources." + Path.GetFileNameWithoutExtension(href) + extension;
            var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
            if (stream == null)
                throw new FileNotFoundException("No embedded file for " + href, href);
            return stream;
        }

        /// <summary>
        /// The stream's bytes as base64 text.
        /// </summary>
        public static string ToString(Stream stream)
        {
            // The stream passed in is disposed here, so the caller must not use it afterwards.
            using (stream)
            using (var memory = new MemoryStream())
            {
                StreamExtensions.CopyTo(stream, memory);
                return Convert.ToBase64String(memory.ToArray());
            }
        }
    }
}
