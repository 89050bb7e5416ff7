/*
 * Builds the main window around the embedded browser and links the view model's events to it. The
 * splash closes when the document loads, the cursor follows the busy state, the title shows the
 * book, and download progress goes to the page script. These events are raised on the publishing
 * thread, so each change goes through SafeInvoke.
 */
using System.Drawing;
using System.Windows.Forms;
using EmbeddedBrowser;
using Newtonsoft.Json;
using Reader.Browser;
using Reader.Helpers;
using Reader.ViewModels;

namespace Reader
{
    /// <summary>
    /// The main window: the browser that shows the reader's pages, with the Bridge registered as
    /// "bridge", and the splash screen over it until the page has loaded.
    /// </summary>
    public class ReaderView : Form
    {
        private const string Title = "Reader";

        public BrowserControl Browser { get; private set; }

        public ReaderView(ReaderViewModel viewModel, Bridge bridge, UrlInterceptor urlInterceptor, SplashScreen splashScreen)
        {
            Text = Title;
            ClientSize = new Size(1024, 768);
            Browser = new BrowserControl { Dock = DockStyle.Fill, RequestHandler = urlInterceptor };
            Browser.RegisterObject("bridge", bridge);
            Controls.Add(Browser);

            // The splash is shown once the form loads, with this form as its owner.
            Load += (s, e) => splashScreen.Show(this);
            viewModel.DocumentLoaded += (s, e) => this.SafeInvoke(splashScreen.Close);
            viewModel.BusyChanged += (s, e) =>
            {
                // The cursor and the title are worked out on the raising thread; only the
                // assignment is handed to SafeInvoke.
                var cursor = viewModel.IsBusy ? Cursors.WaitCursor : Cursors.Default;
                this.SafeInvoke(() => Cursor = cursor);
            };
            viewModel.BookReady += (s, e) =>
            {
                var title = Title + " - " + viewModel.BookFileName;
                this.SafeInvoke(() => Text = title);
            };
            viewModel.DownloadProgress += (s, e) =>
            {
                // The whole message is serialized: ID 5 at 40 percent calls
                // onDownloadProgress({"ID":5,"IsSample":false,"Filename":"a.zip","TempFilename":null,"Percentage":40})
                // in the page.
                var script = "onDownloadProgress(" + JsonConvert.SerializeObject(viewModel.Download) + ")";
                this.SafeInvoke(() => Browser.ExecuteScript(script));
            };
        }
    }
}
