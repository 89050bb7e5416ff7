using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace Reader.Helpers
{
    public static class FileSystem
    {
        public const string ReceiptFile = "receipts.dat";

        public static string WeldelixDataFolder
        {
            get { return CreateFolder(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Weldelix")); }
        }

        public static string LibraryFolder
        {
            get { return CreateFolder(Path.Combine(WeldelixDataFolder, "Library")); }
        }

        /// <summary>
        /// Text of a file in the library, or null when there is none.
        /// </summary>
        public static string GetFileAsText(string filename)
        {
            var path = Path.Combine(LibraryFolder, filename);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        /// <summary>
        /// A book is in the library when its file is as long as the ticket that its download wrote.
        /// </summary>
        public static bool LibraryBookExists(string zipFilename)
        {
            var path = Path.Combine(LibraryFolder, zipFilename);
            var ticket = GetTicketFilename(path);
            if (!File.Exists(path) || !File.Exists(ticket))
                return false;
            try
            {
                return (long)XElement.Load(ticket).Element("filesize") == new FileInfo(path).Length;
            }
            catch (XmlException)
            {
                return false; // the ticket is still being written
            }
        }

        public static void DeleteBook(string zipFilename)
        {
            var path = Path.Combine(LibraryFolder, zipFilename);
            File.Delete(path);
            File.Delete(GetTicketFilename(path));
        }

        /// <summary>
        /// Hands an address to the system's handler: the shell on Windows, xdg-open elsewhere.
        /// </summary>
        public static void LaunchUrl(string url)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                Process.Start("xdg-open", "\"" + url + "\"");
            else
                Process.Start(url);
        }

        public static string GetTicketFilename(string path)
        {
            return path + ".ticket";
        }

        private static string CreateFolder(string path)
        {
            return Directory.CreateDirectory(path).FullName;
        }
    }
}
