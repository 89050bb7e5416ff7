/*
 * Starts downloads from the store into the library folder and keeps each one under its ID so that
 * it can be aborted later. Every access to the dictionary takes its lock.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;

namespace Reader.Helpers
{
    public static class DownloadManager
    {
        public const string CatalogFile = "catalog.xml";

        private static readonly Dictionary<int, RestartableDownload> Downloads = new Dictionary<int, RestartableDownload>();

        /// <summary>
        /// The store's address, the StoreAddress setting of the Reader's own configuration file.
        /// </summary>
        public static Uri StoreAddress
        {
            get
            {
                var configuration = ConfigurationManager.OpenExeConfiguration(typeof(DownloadManager).Assembly.Location);
                // The settings indexer gives null for a missing key, so a configuration without
                // StoreAddress throws here.
                return new Uri(configuration.AppSettings.Settings["StoreAddress"].Value);
            }
        }

        public static void Download(string zipFilename, int id, bool isSample, bool overwrite)
        {
            var download = new RestartableDownload(id, new Uri(StoreAddress, zipFilename),
                Path.Combine(FileSystem.LibraryFolder, zipFilename), isSample, overwrite);
            lock (Downloads)
                Downloads[id] = download;
        }

        public static void Abort(int id)
        {
            lock (Downloads)
            {
                RestartableDownload download;
                if (!Downloads.TryGetValue(id, out download))
                    return;
                // Abort does not stop anything itself: it sets the flag and forgets the entry, so
                // an ID that is unknown or already aborted does nothing.
                download.CancelRequested = true;
                Downloads.Remove(id);
            }
        }
    }
}
