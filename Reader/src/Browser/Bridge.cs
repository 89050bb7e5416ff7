/*
 * Forwards requests to the rest of the reader. Book loading and content lookup go through the
 * shared loader, and playback and sound settings go through the playback model. Status changes are
 * published as messages on the event aggregator, and catalog, download, receipt and registry work
 * goes to static helpers. The loader holds the book it last loaded, so UnzipEpub has to run before
 * the container, OPF, spine and region queries return that book's data. The bootstrapper registers
 * all three injected objects as container singletons, so every consumer that resolves them sees
 * the same state.
 */
using System;
using System.Diagnostics;
using System.IO;
using Weldelix.Crypto;
using Weldelix.EventAggregator;
using Unity;
using Newtonsoft.Json;
using Reader.Events;
using Reader.Helpers;
using Reader.Models;
using Reader.Platform;

namespace Reader.Browser
{
    public class Bridge
    {
        private readonly WeldelixLoader _loader;
        private readonly IEventAggregator _eventAggregator;
        private readonly Models.Weldelix _weldelix;

        /// <summary>
        /// Unity builds Bridge through this constructor, and the loader, model and aggregator it
        /// injects are the single shared instances.
        /// </summary>
        [InjectionConstructor]
        public Bridge(WeldelixLoader loader, IEventAggregator eventAggregator, Models.Weldelix weldelix)
        {
            _loader = loader;
            _weldelix = weldelix;
            _eventAggregator = eventAggregator;
        }

        public void DocumentLoaded()
        {
            // IsLoaded is always true here; the message only signals that loading finished.
            _eventAggregator.Publish(new DocumentLoadedMessage { IsLoaded = true });
        }

        public bool ShouldShowWelcome()
        {
            // Reading FirstRun resets the registry flag, so only the first call after the flag is
            // set to 1 returns true.
            return WindowsNative.FirstRun;
        }

        public bool ShouldShowBookstore()
        {
            return WindowsNative.ShowBookstore;
        }

        public void BookReady()
        {
            // BookFileName comes from the loader, so it names whichever book was loaded last.
            _eventAggregator.Publish(new BookReadyMessage { BookFileName = _loader.BookFileName, IsReady = true });
        }

        public void SetBusy(bool value)
        {
            // Busy changes from this path never count as font sizing.
            _eventAggregator.Publish(new SetBusyMessage { IsBusy = value, IsFontSizing = false });
        }

        // catalog functions

        public string GetLibraryXml()
        {
            // The catalog file is stored encrypted, so its text is decrypted before being returned
            // as XML.
            return CryptoHelper.Decrypt(FileSystem.GetFileAsText(DownloadManager.CatalogFile));

        }

        public bool GetLibraryBookDownloaded(string zipFilename)
        {
            return FileSystem.LibraryBookExists(zipFilename);
        }

        public string GetDownloadedBookVersion(string zipFilename)
        {
            // Returns "0" when the file is not in the library, "1" when it is there but has no
            // recorded version, and otherwise the stored version.
            return WindowsNative.GetDownloadedBookVersion(zipFilename);
        }

        public void SetDownloadedBookVersion(string zipFilename, string version)
        {
            WindowsNative.SetDownloadedBookVersion(zipFilename, version);
        }

        public void DeleteBook(string zipFilename)
        {
            FileSystem.DeleteBook(zipFilename);
        }

        public void AddPurchaseReceipt(string zipFilename, int id)
        {
            // Open reloads the receipt list from disk, so the new receipt is added to the file's
            // current contents.
            ReceiptStore.Open();
            ReceiptStore.Add(id, zipFilename);
        }

        public bool HasPurchaseReceipt(string zipFilename, int id)
        {
            // Only the id decides the result; the list is reloaded from disk first so it matches
            // the file.
            ReceiptStore.Open();
            return ReceiptStore.ByID(id) != null;
        }

        public void ResizeJavascriptWindows()
        {
            WindowsNative.ResizeJavascriptWindows();
        }

        public void CancelResizeJavascriptWindows()
        {
            WindowsNative.CancelResizeJavascriptWindows();
        }

        public void DownloadBook(string zipFilename, int id, bool isSample, string version)
        {
            // The version is recorded before the download starts, so GetDownloadedBookVersion
            // reports it once the file appears in the library.
            SetDownloadedBookVersion(zipFilename, version);
            DownloadManager.Download(zipFilename, id, isSample, false);
        }

        public bool BookMaybeDownloading(string zipFilename, string sampleZipFilename)
        {
            var bookExists = File.Exists(Path.Combine(FileSystem.LibraryFolder, zipFilename));
            var sampleExists = File.Exists(Path.Combine(FileSystem.LibraryFolder, sampleZipFilename));

            // True when either the full book or its sample zip is already present in the library
            // folder.
            return bookExists || sampleExists;
        }

        public void AbortDownload(string id)
        {
            var downloadId = -1;
            Int32.TryParse(id, out downloadId);

            DownloadManager.Abort(downloadId);
        }

        public void SendFeedback()
        {
            FileSystem.LaunchUrl("mailto:support@feedback.example?subject=Weldelix+Feedback");
        }

        public void LaunchUrl(string url)
        {
            FileSystem.LaunchUrl(url);
        }

        public bool UnzipEpub(string filename)
        {
            // kind of ugly going through multiple classes
            _weldelix.Stop();
            // With playback stopped, the library file is loaded into the shared loader, its
            // regions are parsed, and its cover is extracted to the temp area, in that order.
            var path = Path.Combine(FileSystem.LibraryFolder, filename);
            _loader.Load(path);
            _weldelix.ParseRegions();

            _loader.ExtractToTemp(_loader.Cover);
            
            // Returns true whenever none of the steps above throws.
            return true;
        }

        public string GetSoundTypes()
        {
            return JsonConvert.SerializeObject(_weldelix.RegionsTypes());
        }

        public bool IsWeldelixEpub()
        {
            // A book counts as region-annotated when the loader finds region data in it.
            return _loader.Regions() != null;
        }

        public string GetEPubFilename(string filename)
        {
            var path = Path.GetFileNameWithoutExtension(filename);
            // For example, "My Book.epub" becomes "My_Book"; a null filename gives null.
            return path != null ? path.Replace(" ", "_") : null; // replacing spaces needed by bookstore javascript API
        }

        public string GetEPubContainerXml()
        {
            return _loader.Container;
        }

        public string GetEPubOpf(string opfFilename)
        {
            return _loader.OPS(opfFilename);
        }

        public string GetSpineFile(string itemref, string href)
        {
            // Only href selects the content; itemref does not affect the result.
            return _loader.Get(href);
        }

        public string GetResourceFile(string href)
        {
            var extension = Path.GetExtension(href);
            // The extension is taken from href, for example ".css" for "styles/main.css", and is
            // passed along with it to locate the embedded resource.
            var stream = AssemblyFileStream.Get(href, extension);

            return AssemblyFileStream.ToString(stream);
        }
        // ########################################################################################
        // playback controls, page navigation

        public void SetWordIndex(int value)
        {
            var autoplay = true;
            if (!autoplay) _weldelix.Stop();

            Console.WriteLine("Setting word index => " + value);
            _weldelix.WordIndex = value;
        }

        public void SetReadingSpeed(float value)
        {
            // The cast truncates, so 2.9 becomes 2, and the same integer is both stored and
            // published.
            _weldelix.ReadingSpeed = (int)value;
            _eventAggregator.Publish(new ReadingSpeedMessage { Speed = (int)value });
        }

        public void Pause()
        {
            _weldelix.Pause();
        }

        public void Resume()
        {
            _weldelix.Play();
        }

        public void Stop()
        {
            _weldelix.Stop();
        }

        public void Mute(string channelType)
        {
            _weldelix.Mute(channelType);
        }

        public void SetSoundTypeVolume(string channelType, int percentage)
        {
            _weldelix.SetSoundTypeVolume(channelType, percentage);
        }

    }
}
