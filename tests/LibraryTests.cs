/*
 * Drives the library side of the reader: downloading the catalogue and books from the store,
 * progress messages, aborts and resumes, a store that misbehaves, and purchase receipts. Each test
 * listens for progress of download ID 1 on the event aggregator and starts with sample.zip deleted
 * from the library. Downloads run off the test thread, so the tests wait for conditions through
 * WaitFor and read the progress list only under its lock.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Weldelix.Crypto;
using Weldelix.EventAggregator;
using Reader.Events;
using Reader.Helpers;
using Xunit;

namespace Weldelix.Tests
{
    public class LibraryTests : ReaderTest
    {
        private readonly List<int> _progress = new List<int>();
        private readonly string _book = Path.Combine(FileSystem.LibraryFolder, "sample.zip");

        public LibraryTests()
        {
            // Messages arrive from download threads, so the list is changed only under its own
            // lock; messages with other IDs, such as the catalogue's -1, are ignored.
            Bootstrapper.Resolve<IEventAggregator>().Subscribe<DownloadProgressMessage>(m =>
            {
                if (m.ID == 1) lock (_progress) _progress.Add(m.Percentage);
            });
            Bridge.DeleteBook("sample.zip");
        }

        private int[] Progress
        {
            // Returns a copy, which callers can use after the lock is released.
            get { lock (_progress) return _progress.ToArray(); }
        }

        [Fact]
        public void CatalogueIsDownloadedAtStartAndKeptEncrypted()
        {
            File.Delete(Path.Combine(FileSystem.LibraryFolder, DownloadManager.CatalogFile));

            DownloadManager.Download(DownloadManager.CatalogFile, -1, false, true);

            var catalogue = File.ReadAllText(Path.Combine(Store, "catalog.xml"));
            WaitFor(() => Bridge.GetLibraryXml() == catalogue);
            // The file on disk lacks the plain "<catalog" text while GetLibraryXml returns the
            // store's plain catalogue, so the catalogue is stored encrypted and decrypted when
            // read.
            Assert.DoesNotContain("<catalog", File.ReadAllText(Path.Combine(FileSystem.LibraryFolder, DownloadManager.CatalogFile)));
        }

        [Fact]
        public void WithTheStoreDownTheCatalogueIsNotThere()
        {
            File.Delete(Path.Combine(FileSystem.LibraryFolder, DownloadManager.CatalogFile));
            // The store address lives in the exe configuration of the assembly that holds
            // DownloadManager; pointing it at port 1 on localhost is expected to make the download
            // fail.
            var configuration = ConfigurationManager.OpenExeConfiguration(typeof(DownloadManager).Assembly.Location);
            var address = configuration.AppSettings.Settings["StoreAddress"].Value;
            configuration.AppSettings.Settings["StoreAddress"].Value = "http://localhost:1/";
            configuration.Save();
            try
            {
                DownloadManager.Download(DownloadManager.CatalogFile, -1, false, true);
                // A file still appears; the extra half second gives the download time to settle
                // before the check that the library has no catalogue.
                WaitFor(() => File.Exists(Path.Combine(FileSystem.LibraryFolder, DownloadManager.CatalogFile)));
                System.Threading.Thread.Sleep(500);
                Assert.Equal("", Bridge.GetLibraryXml());
            }
            finally
            {
                // Restored in finally, so the later tests reach the real store again even if an
                // assertion fails.
                configuration.AppSettings.Settings["StoreAddress"].Value = address;
                configuration.Save();
                File.Delete(Path.Combine(FileSystem.LibraryFolder, DownloadManager.CatalogFile));
            }
        }

        [Fact]
        public void BookIsDownloadedWithProgressAndDeleted()
        {
            Bridge.DownloadBook("sample.zip", 1, false, "2");

            WaitFor(() => Bridge.GetLibraryBookDownloaded("sample.zip"));
            // The last progress for ID 1 is 100, and the page got the progress through an
            // onDownloadProgress call.
            Assert.Equal(100, Progress.Last());
            Assert.Contains("onDownloadProgress({\"ID\":1", Output);
            Assert.Equal("2", Bridge.GetDownloadedBookVersion("sample.zip"));
            Assert.True(Bridge.BookMaybeDownloading("sample.zip", "sample.zip"));
            // Deleting the book also resets its recorded version to "0".
            Bridge.DeleteBook("sample.zip");
            Assert.False(Bridge.GetLibraryBookDownloaded("sample.zip"));
            Assert.Equal("0", Bridge.GetDownloadedBookVersion("sample.zip"));
        }

        [Fact]
        public void AbortedDownloadIsNotABookAndResumes()
        {
            Bridge.DownloadBook("sample.zip", 1, false, "2");
            WaitFor(() => Progress.Length > 0);
            Bridge.AbortDownload("1");
            WaitFor(() =>
            {
                // The file can be opened without sharing only once no download still holds it.
                using (File.Open(_book, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) return true;
            });
            var partial = new FileInfo(_book).Length;
            var whole = new FileInfo(Path.Combine(Store, "sample.zip")).Length;
            // A part of at least 1 byte and short of the whole file is left behind, and it does
            // not count as a book.
            Assert.InRange(partial, 1, whole - 1);
            Assert.False(Bridge.GetLibraryBookDownloaded("sample.zip"));

            lock (_progress) _progress.Clear();
            Bridge.DownloadBook("sample.zip", 1, false, "2");

            WaitFor(() => Bridge.GetLibraryBookDownloaded("sample.zip"));
            // The second download resumes from the part: if half the file was there, the first
            // progress is at least 50.
            Assert.True(Progress.First() >= partial * 100 / whole);
            Assert.Equal(File.ReadAllBytes(Path.Combine(Store, "sample.zip")), File.ReadAllBytes(_book));
        }

        /// <summary>
        /// A store that ignores Range requests and sends every file whole, but under /drop/ closes
        /// the connection halfway through a ranged request.
        /// </summary>
        private static void ServeFaultyStore(HttpListener listener)
        {
            while (listener.IsListening)
            {
                // Errors such as a missing file, or GetContext failing once the listener is
                // closed, are swallowed, so the loop keeps serving until the listener stops.
                try
                {
                    var context = listener.GetContext();
                    // Only the last path segment is used, so /drop/catalog.xml serves the store's
                    // catalog.xml.
                    var bytes = File.ReadAllBytes(Path.Combine(Store, Path.GetFileName(context.Request.Url.AbsolutePath)));
                    var drop = context.Request.Headers["Range"] != null && context.Request.Url.AbsolutePath.StartsWith("/drop/");
                    // Content-Length always announces the whole file, so a reply that is cut off
                    // is short of what it promised.
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, drop ? bytes.Length / 2 : bytes.Length);
                    if (drop) context.Response.Abort(); else context.Response.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        [Fact]
        public void WholeFileIsWrittenOverAPartOneAndACutOffDownloadReplacesNothing()
        {
            var catalogue = Path.Combine(FileSystem.LibraryFolder, DownloadManager.CatalogFile);
            var store = new HttpListener();
            store.Prefixes.Add("http://localhost:8472/");
            store.Start();
            new Thread(() => ServeFaultyStore(store)) { IsBackground = true }.Start();
            try
            {
                var whole = File.ReadAllBytes(Path.Combine(Store, "sample.zip"));
                // A leftover 1000-byte part. Because the store ignores Range and sends the whole
                // file, the result must equal the whole file, not the part with the whole file
                // appended.
                File.WriteAllBytes(_book, whole.Take(1000).ToArray());
                new RestartableDownload(1, new Uri("http://localhost:8472/sample.zip"), _book);
                WaitFor(() => Bridge.GetLibraryBookDownloaded("sample.zip"));
                Assert.Equal(whole, File.ReadAllBytes(_book));

                // The library starts with an encrypted catalogue holding only "<catalog />".
                File.WriteAllText(catalogue, CryptoHelper.Encrypt("<catalog />"));
                File.Delete(catalogue + ".download");
                // Under /drop/ the store cuts a ranged request off halfway; the test expects the
                // catalogue already there to remain what the library reads.
                new RestartableDownload(-1, new Uri("http://localhost:8472/drop/catalog.xml"), catalogue, false, true);
                WaitFor(() =>
                {
                    // Waits until the cut-off download no longer holds its .download file.
                    using (File.Open(catalogue + ".download", FileMode.Open, FileAccess.ReadWrite, FileShare.None)) return true;
                });
                Assert.Equal("<catalog />", Bridge.GetLibraryXml());
            }
            finally
            {
                // Closing the listener ends the serving loop, and the files are removed so that
                // later tests start without this catalogue.
                store.Close();
                File.Delete(catalogue + ".download");
                File.Delete(catalogue);
            }
        }

        [Fact]
        public void ReceiptsAreKeptEncrypted()
        {
            // Starting without a receipt file, so the checks see only the receipt added here.
            File.Delete(Path.Combine(FileSystem.WeldelixDataFolder, FileSystem.ReceiptFile));

            Bridge.AddPurchaseReceipt("sample.zip", 1);

            Assert.True(Bridge.HasPurchaseReceipt("sample.zip", 1));
            Assert.False(Bridge.HasPurchaseReceipt("sample.zip", 2));
            // The receipt file does not hold the book's name in plain text.
            Assert.DoesNotContain("sample.zip", File.ReadAllText(Path.Combine(FileSystem.WeldelixDataFolder, FileSystem.ReceiptFile)));
            // A second bootstrapper, configured from scratch, still finds the receipt, so it is
            // read back from the file.
            var restarted = new Reader.ReaderBootstrapper();
            restarted.Configure();
            Assert.True(restarted.Resolve<Reader.Browser.Bridge>().HasPurchaseReceipt("sample.zip", 1));
        }
    }
}
