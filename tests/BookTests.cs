using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using Reader.Helpers;
using Xunit;

namespace Weldelix.Tests
{
    public class BookTests : ReaderTest
    {
        public BookTests()
        {
            // Overwrites any copy left there by an earlier test.
            File.Copy(Path.Combine(Store, "sample.zip"), Path.Combine(FileSystem.LibraryFolder, "sample.zip"), true);
        }

        /// <summary>The last volume (or pan) that the sound device was given for a file.</summary>
        private double Last(string file, string attribute = "volume")
        {
            // The last match wins, so "music.wav) volume 0.4" followed later by "music.wav) volume
            // 0.5" gives 0.5. Invariant culture is needed because the log uses a decimal point.
            return double.Parse(Regex.Matches(Log, file + @"\.wav\) " + attribute + @" (-?[\d.]+)").Cast<Match>().Last().Groups[1].Value,
                System.Globalization.CultureInfo.InvariantCulture);
        }

        [Fact]
        public void BookIsOpened()
        {
            // Deleted first, so its existence afterwards shows that the unzip wrote it to the
            // temporary folder named after the book.
            var cover = Path.Combine(Path.GetTempPath(), "Weldelix", "sample", "OEBPS", "images", "cover.png");
            File.Delete(cover);

            Assert.True(Bridge.UnzipEpub("sample.zip"));

            Assert.True(File.Exists(cover));
            Assert.True(Bridge.IsWeldelixEpub());
            Assert.Contains("full-path=\"OEBPS/content.opf\"", Bridge.GetEPubContainerXml());
            Assert.Contains("<itemref idref=\"chapter2\"/>", Bridge.GetEPubOpf("OEBPS/content.opf"));
            Assert.Contains("<h1>Chapter Two</h1>", Bridge.GetSpineFile("chapter2", "chapter2.xhtml"));
            // The space becomes an underscore and the .zip extension is dropped.
            Assert.Equal("My_Book", Bridge.GetEPubFilename("My Book.zip"));

            File.Delete(Path.Combine(FileSystem.LibraryFolder, "plain.zip"));
            using (var source = ZipFile.OpenRead(Path.Combine(Store, "sample.zip")))
            using (var plain = ZipFile.Open(Path.Combine(FileSystem.LibraryFolder, "plain.zip"), ZipArchiveMode.Create))
            {
                // A copy without META-INF/regions.xml is a plain book: it is not recognised as a
                // Weldelix book and has no sound types.
                foreach (var entry in source.Entries.Where(e => e.FullName != "META-INF/regions.xml"))
                    using (var from = entry.Open())
                    using (var to = plain.CreateEntry(entry.FullName).Open())
                        from.CopyTo(to);
            }
            Assert.True(Bridge.UnzipEpub("plain.zip"));
            Assert.False(Bridge.IsWeldelixEpub());
            Assert.Equal("[]", Bridge.GetSoundTypes());
        }

        [Fact]
        public void SoundtrackFollowsTheWordBeingRead()
        {
            Bridge.UnzipEpub("sample.zip");
            Assert.Equal("[\"Music\",\"Ambient\",\"Effect\"]", Bridge.GetSoundTypes());

            // At 200 words a minute each word lasts 0.3 s.
            Bridge.SetReadingSpeed(200);
            Bridge.SetWordIndex(25);
            Bridge.Resume();

            // Word 25 is 7.5 s into the looping music (2 s long) and 1.5 s into the rain.
            Assert.Contains("music.wav) at 1.50s", Log);
            Assert.Contains("rain.wav) at 1.50s", Log);
            Assert.DoesNotContain("bell.wav", Log);
            // Read before moving on by one word, so the checks below show the volumes rising and
            // the rain panning further right from word 25 to word 26.
            double music = Last("music"), rain = Last("rain"), pan = Last("rain", "pan");
            Bridge.SetWordIndex(26);
            Assert.True(Last("music") > music);
            Assert.True(Last("rain") > rain);
            Assert.True(Last("rain", "pan") > pan);
            // Word 51 starts the bell; by word 70 the music and the bell have both stopped, while
            // the rain goes on until the pause.
            Bridge.SetWordIndex(51);
            Assert.Contains("bell.wav) playing in mixer", Log);
            Bridge.SetWordIndex(70);
            Assert.Contains("music.wav) stopped", Log);
            Assert.Contains("bell.wav) stopped", Log);
            Bridge.Pause();
            Assert.Contains("rain.wav) paused", Log);
            Bridge.Resume();
            // Only the last log line about the rain counts, since earlier lines already say that
            // it played.
            Assert.Contains("playing in mixer", Log.Split('\n').Last(l => l.Contains("rain.wav)")));
            Bridge.Stop();
            Assert.Contains("rain.wav) stopped", Log);
        }

        [Fact]
        public void SoundTypesChangeAtOnce()
        {
            Bridge.UnzipEpub("sample.zip");
            Bridge.SetReadingSpeed(200);
            Bridge.SetWordIndex(25);
            Bridge.Resume();
            double music = Last("music"), rain = Last("rain");

            // Mute toggles: the first call drops the rain to 0, and the second brings back its
            // earlier volume.
            Bridge.Mute("Ambient");
            Assert.Equal(0, Last("rain"));
            Bridge.Mute("Ambient");
            Assert.Equal(rain, Last("rain"));
            // The bridge takes sound type volume in percent, so 50 halves the music.
            Bridge.SetSoundTypeVolume("Music", 50);
            Assert.Equal(music / 2, Last("music"), 2);
        }
    }
}
