/*
 * Tests that drive the reader view through the bridge and the browser stub. The captured output
 * shows each script call as "call => result", or "call !! ExceptionName" when it fails. The tests
 * cover the splash screen, the first-run and bookstore settings, the cursor, title and reading
 * speed, the embedded resources, and addresses handed to the system handler.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Reader;
using Reader.Helpers;
using Xunit;

namespace Weldelix.Tests
{
    public class ReaderViewTests : ReaderTest
    {
        /// <summary>
        /// The tests write these values straight to the registry of the account running them.
        /// </summary>
        private const string Settings = @"HKEY_CURRENT_USER\Software\Weldelix\Reader";

        [Fact]
        public void SplashShowsUntilThePageHasLoaded()
        {
            var splash = Bootstrapper.Resolve<SplashScreen>();
            var splashShown = false;
            // The OR keeps the flag true once the splash has been visible on any change, even
            // after it hides again.
            splash.VisibleChanged += (s, e) => splashShown |= splash.Visible;
            // The browser stub reads this one script line as its input.
            View.Browser.Input = new StringReader("bridge.documentLoaded()\n");

            // Blocks until the view's message loop ends, so the assertions below see the final
            // state.
            Application.Run(View);

            Assert.True(splashShown);
            Assert.True(splash.IsDisposed);
            Assert.Contains("bridge.documentLoaded() => done", Output);
        }

        [Fact]
        public void WelcomeAndBookstoreFollowTheSettings()
        {
            Registry.SetValue(Settings, "FirstRun", 1);
            Registry.SetValue(Settings, "ShowBookstore", 0);
            Assert.True(Bridge.ShouldShowWelcome());
            // The assertions show FirstRun gives true only on the first call.
            Assert.False(Bridge.ShouldShowWelcome());
            Assert.False(Bridge.ShouldShowBookstore());
            Registry.SetValue(Settings, "ShowBookstore", 1);
            Assert.True(Bridge.ShouldShowBookstore());
        }

        [Fact]
        public void BusyTitleAndReadingSpeedReachTheView()
        {
            // Overwrite is allowed so reruns don't fail on a file left by an earlier run.
            File.Copy(Path.Combine(Store, "sample.zip"), Path.Combine(FileSystem.LibraryFolder, "sample.zip"), true);
            Bridge.UnzipEpub("sample.zip");

            Bridge.SetBusy(true);
            Assert.Equal(Cursors.WaitCursor, View.Cursor);
            Bridge.SetBusy(false);
            Assert.Equal(Cursors.Default, View.Cursor);
            Bridge.BookReady();
            Assert.Contains("sample.zip", View.Text);
            Bridge.SetReadingSpeed(180);
            Assert.Equal(180, ViewModel.ReadingSpeed);
        }

        [Fact]
        public void ResourceFilesAreEmbeddedAndOthersGiveAnError()
        {
            View.Browser.Run("bridge.getResourceFile(\"splash.png\")");
            View.Browser.Run("bridge.getResourceFile(\"missing.png\")");
            View.Browser.Run("bridge.getEPubFilename(\"A Book.zip\")");

            var splash = Convert.FromBase64String(Bridge.GetResourceFile("splash.png"));
            // The resource comes back as base64, and its first four bytes must be the PNG
            // signature.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, new[] { splash[0], splash[1], splash[2], splash[3] });
            Assert.Contains("bridge.getResourceFile(\"missing.png\") !! FileNotFoundException", Output);
            // "A Book.zip" maps to "A_Book": the extension is dropped and the space becomes an
            // underscore.
            Assert.Contains("bridge.getEPubFilename(\"A Book.zip\") => \"A_Book\"", Output);
        }

        [Fact]
        public void AddressesGoToTheSystemHandler()
        {
            var opened = Path.GetTempFileName();
            var handler = opened + ".sh";
            // Setting this script as BROWSER makes every launched address append its first
            // argument as a line to the temp file.
            File.WriteAllText(handler, "#!/bin/sh\necho \"$1\" >> " + opened + "\n");
            System.Diagnostics.Process.Start("chmod", "+x " + handler).WaitForExit();
            Environment.SetEnvironmentVariable("BROWSER", handler);

            Bridge.LaunchUrl("https://example.org/help");
            Bridge.SendFeedback();
            View.Browser.Load("http://example.org/elsewhere");

            // Three lines are expected, the two addresses plus a mailto line from SendFeedback. It
            // waits because the handler runs in a separate process.
            WaitFor(() => File.ReadAllLines(opened).Length == 3);
            Assert.Contains("https://example.org/help", File.ReadAllLines(opened));
            Assert.Contains("http://example.org/elsewhere", File.ReadAllLines(opened));
            Assert.Contains(File.ReadAllLines(opened), line => line.StartsWith("mailto:"));
            // A navigation away is handed to the handler, so the browser's address stays null.
            Assert.Null(View.Browser.Address);
        }
    }
}
