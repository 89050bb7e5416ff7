#region Using Directives

using System;
using System.IO;
using System.Net;
using System.Threading;

using Weldelix.Crypto;
using Weldelix.EventAggregator;
using Reader;
using Reader.Events;

using ThreadState = System.Threading.ThreadState;

#endregion

namespace Reader.Helpers
{
    /// <summary>
    /// Simple thread/file IO wrapper that adds extra methods to track
    /// how much the thread has actually downloaded assets.  Used by the
    /// downloader method to display a progress bar to the user.   It's
    /// done with a real class instead of the BackgroundThread because
    /// we need the extra methods for progress display.
    /// </summary>
    public class RestartableDownload
    {
        #region Properties
        public int Id { get; private set; }

        private readonly Thread _thread;
        private readonly object _lock = new object();

        private bool _cancelRequested = false;
        public bool CancelRequested
        {
            get
            {
                lock (_lock)
                {
                    return _cancelRequested;
                }
            }

            set
            {
                lock (_lock)
                {
                    _cancelRequested = value;
                }
            }
        }

        /// <summary>
        /// Constructor for RestartableDownload
        /// </summary>
        /// <param name="id">Unique ID</param>
        /// <param name="uri">URI of file to download</param>
        /// <param name="destinationFile">Destination file path</param>
        /// <param name="isSample">Whether the file is a sample download</param>
        public RestartableDownload(int id, Uri uri, string destinationFile, bool isSample = false, bool overwrite = false)
        {
            Id = id;
            CancelRequested = false;

            _thread = new Thread(Download);
            // Negative ids mark non-book downloads, which get no size ticket. The download starts
            // as soon as the object is built.
            _thread.Start(new ThreadObject { ID = id, Uri = uri, DestFile = destinationFile, IsSample = isSample, Overwrite = overwrite, IsBook = id >= 0 });
        }
        #endregion

        public void Abort()
        {
            if (_thread != null && _thread.ThreadState == ThreadState.Running)
                _thread.Abort();
        }

        #region ThreadObject class
        private class ThreadObject
        {
            public int ID { get; set; }   // Unique Id
            public Uri Uri { get; set; }
            public string DestFile { get; set; }
            public bool IsSample { get; set; }
            public bool Overwrite { get; set; }
            public bool IsBook { get; set; }
        }
        #endregion

        private void Download(object startParams)
        {
            FileStream writeStream = null;
            HttpWebResponse response = null;
            try
            {
                var procobj = startParams as ThreadObject;
                if (procobj == null)
                    return; // Without the proc obj we can't do anything..
                var destFile = procobj.DestFile;

                var extension = Path.GetExtension(procobj.DestFile).ToLower();
                if (procobj.Overwrite)
                {
                    // When we overwrite, we write to a temp file and replace the original
                    // only if it's complete.
                    if (File.Exists(procobj.DestFile))
                        destFile += ".download";
                }
                // Taken from the real destination, not the ".download" file, so the server date is
                // compared with the installed copy. When there is no copy, it is the smallest
                // DateTime.
                var lastTimestamp = File.Exists(procobj.DestFile) ? File.GetLastWriteTimeUtc(procobj.DestFile) : new DateTime();
                // Writing starts after the bytes already on disk, and fileLength is where the resumed
                // range starts. With 3000 of 10000 bytes present, the request asks for bytes 3000
                // to 10000.
                writeStream = new FileStream(destFile, FileMode.OpenOrCreate, FileAccess.Write);
                writeStream.Seek(0, SeekOrigin.End);
                var fileLength = writeStream.Length;
                var length = GetContentLength(procobj.Uri);
                // GetContentLength returns 0 on any request failure and -1 when the server sends no
                // length, so both are treated as a failed download.
                if (length <= 0)
                {
                    writeStream.Close();
                    // If download fails, display download message.  Audio files are
                    // also downloaded in the background; don't display the message
                    // for these.
                    if (String.Compare(extension, ".zip") == 0)
                        System.Windows.Forms.MessageBox.Show("We had trouble downloading the Weldelix file.  Please check your PC is connected to the Internet.");
                    return;
                }
                // A file already at least as long as the server copy is not requested again. It is
                // only reported as 100%.
                if (fileLength < length)
                {
                    var request = (HttpWebRequest)WebRequest.Create(procobj.Uri);
                    request.AddRange((int)fileLength, (int)length);
                    response = (HttpWebResponse)request.GetResponse();

                    // A server that ignores the range sends the whole file, written from the start.
                    if (response.ContentLength == length)
                        writeStream.Seek(0, SeekOrigin.Begin);

                    if (procobj.Overwrite)
                    {
                        // Don't download if the downloaded file is out of date.
                        if (writeStream.Length > 0 && response.LastModified <= lastTimestamp)
                        {
                            writeStream.Close();
                            response.Close();
                            File.Delete(destFile);
                            return;
                        }
                    }
                    Stream readStream = response.GetResponseStream();
                    Copy(procobj, readStream, writeStream, length, destFile);
                    writeStream.Flush();
                    writeStream.Close();
                    response.Close();

                    // Matched by file name only. Encryption runs on the temp file before the move,
                    // so the final name only ever holds the encrypted catalogue.
                    if (String.Compare(DownloadManager.CatalogFile, Path.GetFileName(procobj.DestFile)) == 0)
                        CryptoHelper.EncryptTextFile(destFile);

                    // A cancelled download is left under its download name. It is not moved and
                    // gets no ticket.
                    if (CancelRequested)
                        return;

                    // The original is deleted only after Copy has returned without cancellation,
                    // so it survives any earlier failure.
                    if (destFile != procobj.DestFile)
                    {
                        if (File.Exists(procobj.DestFile))
                            File.Delete(procobj.DestFile);
                        File.Move(destFile, procobj.DestFile);
                    }

                    if (procobj.IsBook)
                    {
                        var ticketFile = FileSystem.GetTicketFilename(procobj.DestFile);
                        // Records the server length, not the bytes written.
                        var contents = "<xml><filesize>" + length + "</filesize></xml>";
                        File.WriteAllLines(ticketFile, new[] { contents });
                    }
                }
                else
                {
                    writeStream.Close();
                    // The client uses ContentLength to figure out how much of the file is
                    // done.  If the file is bigger than the server content size, make sure
                    // to publish a complete downloading message.  The client may show nothing
                    // if the file is already downloaded.
                    var eventAggregator = Program.Bootstrapper.Resolve<IEventAggregator>();
                    eventAggregator.Publish(new DownloadProgressMessage { ID = procobj.ID, IsSample = procobj.IsSample, Filename = procobj.DestFile, TempFilename = destFile, Percentage = 100 });
                }
            }
            catch (Exception x)
            {
                Console.WriteLine(x.ToString());
            }
            finally
            {
                // However the download ends, the file and the response are released.
                if (writeStream != null) writeStream.Close();
                if (response != null) response.Close();
            }
        }

        /// <summary>
        /// A plain GET is used only for its ContentLength header. The response is closed without
        /// reading the body.
        /// </summary>
        private long GetContentLength(Uri uri)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(uri);
                var response = (HttpWebResponse)request.GetResponse();
                var result = response.ContentLength;
                response.Close();
                return result;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        private void Copy(ThreadObject obj, Stream readStream, FileStream writeStream, long length, string targetFilename = null)
        {
            var eventAggregator = Program.Bootstrapper.Resolve<IEventAggregator>();

            var buffer = new byte[8192];
            var size = readStream.Read(buffer, 0, buffer.Length);
            while (size > 0 && !CancelRequested)
            {
                writeStream.Write(buffer, 0, size);
                writeStream.Flush();

                // A read failure fails the download, so the file is neither moved nor ticketed.
                size = readStream.Read(buffer, 0, buffer.Length);

                if (CancelRequested)
                    return;

                // Uses the total file length, resumed bytes included. With 5000 of 20000 bytes
                // written this gives 25. length is always positive here because Download returns
                // early otherwise.
                eventAggregator.Publish(new DownloadProgressMessage { ID = obj.ID, IsSample = obj.IsSample, Filename = obj.DestFile, TempFilename = targetFilename, Percentage = Convert.ToInt32((writeStream.Length * 100) / length)});
            }

            // A connection that closes before the whole length has failed the same way.
            if (!CancelRequested && writeStream.Length < length)
                throw new IOException("The connection closed before the whole file came: " + obj.Uri);
        }
    }
}
