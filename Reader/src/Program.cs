/*
 * Starts the reader. It configures the bootstrapper before resolving anything from it, starts
 * fetching the store catalog under ID -1, then runs the main window until it closes.
 */
using System;
using System.Windows.Forms;
using Reader.Helpers;

namespace Reader
{
    public static class Program
    {
        public static IBootstrapper Bootstrapper { get; set; }

        [STAThread]
        public static void Main()
        {
            Bootstrapper = new ReaderBootstrapper();
            Bootstrapper.Configure();

            DownloadManager.Download(DownloadManager.CatalogFile, -1, false, true);

            Application.Run(Bootstrapper.Resolve<ReaderView>());
        }
    }
}
