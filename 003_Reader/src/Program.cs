using System;
using System.Windows.Forms;
using Microsoft.Win32;
using Reader.Helpers;

namespace Reader
{
    public static class Program
    {
        public static IBootstrapper Bootstrapper { get; set; }

        [STAThread]
        public static void Main()
        {
            // The settings key that WindowsNative reads; the installer makes it on Windows.
            Registry.CurrentUser.CreateSubKey(@"Software\Weldelix\Reader").Close();

            Bootstrapper = new ReaderBootstrapper();
            Bootstrapper.Configure();

            DownloadManager.Download(DownloadManager.CatalogFile, -1, false, true);

            Application.Run(Bootstrapper.Resolve<ReaderView>());
        }
    }
}
