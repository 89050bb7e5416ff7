/*
 * Reads and writes per-user reader settings under one HKCU registry key, and runs a timer that
 * sizes browser pop-up windows through user32 calls. Each getter falls back to a default when the
 * value is missing; the ?? fallback also covers a missing key, for which Registry.GetValue returns
 * null. ResizeJavascriptWindows starts a 100 ms timer whose handler finds a pop-up and positions
 * it relative to the main ReaderView. CancelResizeJavascriptWindows stops that timer.
 */
using System;
using System.Drawing;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Timers;
using Reader.Helpers;

namespace Reader.Platform
{
    static class WindowsNative
    {
        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        public const short SWP_NOMOVE = 0X2;
        public const short SWP_NOZORDER = 0X4;
        public const int SWP_SHOWWINDOW = 0x0040;

        [DllImport("user32.dll")]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int width, int height, uint uFlags);

        public static bool FirstRun
        {
            get
            {
                // A stored 1 yields true and is reset to 0; an absent value defaults to 0, which
                // yields false.
                var first = (int)(Registry.GetValue(@"HKEY_CURRENT_USER\Software\Weldelix\Reader", "FirstRun", 0) ?? 0) == 1;
                if (first) Registry.SetValue(@"HKEY_CURRENT_USER\Software\Weldelix\Reader", "FirstRun", 0);
                return first;
            }
        }

        public static bool ShowBookstore
        {
            // An absent value defaults to 1, so the bookstore shows unless it is explicitly set to
            // something else.
            get { return (int)(Registry.GetValue(@"HKEY_CURRENT_USER\Software\Weldelix\Reader", "ShowBookstore", 1) ?? 1) == 1; }
        }

        public static string StoredCatalogVersion
        {
            // An absent value reads as "1.0.0".
            get { return (string)(Registry.GetValue(@"HKEY_CURRENT_USER\Software\Weldelix\Reader", "CatalogVersion", "1.0.0") ?? "1.0.0"); }
            set { Registry.SetValue(@"HKEY_CURRENT_USER\Software\Weldelix\Reader", "CatalogVersion", value); }
        }

        public static string GetDownloadedBookVersion(string zipFilename)
        {
            var bookExists = FileSystem.LibraryBookExists(zipFilename);
            // The version is stored as a registry value named after the zip file; for example, a
            // present book with no value gives "0" from the registry and "1" below.
            var version = (string)(Registry.GetValue(@"HKEY_CURRENT_USER\Software\Weldelix\Reader", zipFilename, "0") ?? "0");

            if (!bookExists)
                return "0";

            if (version == "0")
                return "1";

            return version;
        }

        public static void SetDownloadedBookVersion(string zipFilename, string version)
        {
            Registry.SetValue(@"HKEY_CURRENT_USER\Software\Weldelix\Reader", zipFilename, version);
        }

        /// <summary>
        /// One timer is shared by all callers; System.Timers.Timer raises Elapsed on a thread-pool
        /// thread, so the handler runs off the UI thread.
        /// </summary>
        static readonly Timer _timer = new Timer();

        public static void ResizeJavascriptWindows()
        {
            _timer.Elapsed += ResizeTimeEvent;
            _timer.Interval = 100;
            // Enabling starts the timer, and because AutoReset defaults to true it fires every 100
            // ms until it is disabled.
            _timer.Enabled = true;
        }

        public static void CancelResizeJavascriptWindows()
        {
            _timer.Enabled = false;
            // The timer is disabled before the handler is removed, so no further ticks start.
            _timer.Elapsed -= ResizeTimeEvent;
        }

        // for adjusting the position of javascript windows when the app is resized
        static void ResizeTimeEvent(object sender, EventArgs args)
        {
            // resize children like Browser pop-ups
            var handle = FindWindow("CefBrowserWindow", "");

            // A zero handle means no matching pop-up exists, so the tick does nothing.
            if (handle.Equals(IntPtr.Zero))
                return;
                
            // ReaderView is a container singleton, so this is the main window instance.
            var window = Program.Bootstrapper.Resolve<ReaderView>();

            // This centers a 600x600 box on the window; for example, a window at (100, 50) sized
            // 1000x800 gives x = 300 and y = 150.
            var x = window.Location.X + (window.Size.Width - 600) / 2;
            var y = window.Location.Y + (window.Size.Height - 600) / 2;

            // http://msdn.microsoft.com/en-us/library/windows/desktop/ms633545(v=vs.85).aspx
            SetWindowPos(handle, IntPtr.Zero,
                x, y, 600, 600, SWP_NOMOVE | SWP_NOZORDER | SWP_SHOWWINDOW);
        }
    }
}
