using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using Weldelix.AudioFramework;
using Weldelix.AudioFramework.Configuration;
using Weldelix.AudioFramework.Envelope;
using Weldelix.AudioFramework.Interfaces;
using Weldelix.AudioFramework.Playback;
using Weldelix.AudioFramework.Region;
using Xunit;

namespace Weldelix.Tests
{
    public class AudioTests : IDisposable
    {
        /// <summary>
        /// Each instance, and so each test, writes its files into its own randomly named folder
        /// under the temporary path; nothing here deletes it.
        /// </summary>
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        private readonly StringWriter _log = new StringWriter();
        /// <summary>
        /// Kept so that Dispose can restore the standard error that the constructor replaces.
        /// </summary>
        private readonly TextWriter _error = Console.Error;
        private readonly IAudioPlayer _player = AudioPlayer.Create();

        public AudioTests()
        {
            // Wrapped with TextWriter.Synchronized so that writes made from other threads while a
            // test sleeps, such as level updates, cannot interleave with one another in the
            // buffer.
            Console.SetError(TextWriter.Synchronized(_log));
        }

        public void Dispose()
        {
            _player.Stop();
            _player.Dispose();
            Console.SetError(_error);
        }

        /// <summary>
        /// Writes a mono, 16-bit PCM WAV file at 44100 Hz holding a 440 Hz sine; one second gives
        /// 44100 samples, or 88200 data bytes.
        /// </summary>
        private string Wav(string name, double amplitude, double seconds = 1)
        {
            const int rate = 44100;
            var count = (int)(rate * seconds);
            var path = Path.Combine(_folder, name);
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(Encoding.ASCII.GetBytes("RIFF"));
                // The RIFF size counts everything after this field, which is 36 header bytes plus
                // the data: 36 + 88200 = 88236 for one second.
                writer.Write(36 + count * 2);
                writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                writer.Write(16);
                // Format code 1 for PCM, followed by a channel count of 1.
                writer.Write((short)1);
                writer.Write((short)1);
                writer.Write(rate);
                // The byte rate and block align follow from mono 16-bit samples: 2 bytes a frame,
                // so 88200 bytes a second.
                writer.Write(rate * 2);
                writer.Write((short)2);
                writer.Write((short)16);
                writer.Write(Encoding.ASCII.GetBytes("data"));
                writer.Write(count * 2);
                // An amplitude of 0.5 gives peaks near 16383, and an amplitude of 0 writes
                // silence.
                for (var i = 0; i < count; i++)
                    writer.Write((short)(amplitude * short.MaxValue * Math.Sin(2 * Math.PI * 440 * i / rate)));
            }
            return path;
        }

        /// <summary>
        /// A Music playback at volume 100 with an empty envelope collection, so only fades,
        /// envelopes added later and the sound type change its volume.
        /// </summary>
        private static AudioPlayback Playback(string file, int start, int end)
        {
            return new AudioPlayback(start, end) { FileName = file, SoundType = "Music", Volume = 100, Envelopes = new AudioEnvelopeCollection() };
        }

        private IAudioPlaybackAgent Channel(int number)
        {
            // The cast reaches the Volume and Balance that the fade and envelope test reads back.
            return (IAudioPlaybackAgent)_player.Mixer.GetChannel(number);
        }

        [Fact]
        public void PlayerIsMadeFromTheSettings()
        {
            Assert.Equal("BassPlayer", _player.GetType().Name);
            Assert.Equal(4, _player.Mixer.ChannelCount);
            Assert.Equal(new[] { "Music", "Ambient", "Effect" }, _player.SoundTypeManager.GetSoundTypes());

            // A Speaker device is expected to give a NullPlayer, which refuses to play, and a
            // ChannelCount that is not a number makes the settings reader throw.
            var other = AudioPlayer.Create(new Settings { Device = "Speaker", NumberOfChannels = 2, SoundTypes = new string[0] });
            Assert.Equal("NullPlayer", other.GetType().Name);
            Assert.Throws<NotSupportedException>(() => other.Play());
            Assert.Throws<AudioFrameworkException>(() => SettingsReader.ReadSettings("<Settings><ChannelCount>many</ChannelCount></Settings>"));
        }

        [Fact]
        public void PostedPlaybackIsHeardAndFollowsPlayPauseStop()
        {
            var modes = new List<PlaybackMode>();
            // Every Play raises the event, even when already playing, which is why Playing appears
            // twice in a row in the expected list.
            _player.PlaybackModeChanged += (s, e) => modes.Add(e.Mode);
            _player.Post(Playback(Wav("tone.wav", 0.5), 0, 100));

            _player.Play();
            // Read after the first Play; it must be unchanged after pausing and playing again, so
            // resuming reuses the same mixer.
            var mixer = _player.Mixer.Handle;
            Assert.Equal(PlaybackMode.Playing, _player.Mode);
            Assert.Contains("tone.wav) playing in mixer " + mixer, _log.ToString());
            _player.Pause();
            Assert.Equal(PlaybackMode.Paused, _player.Mode);
            Assert.Contains("tone.wav) paused", _log.ToString());
            _player.Play();
            _player.Play();
            Assert.Equal(PlaybackMode.Playing, _player.Mode);
            Assert.Equal(mixer, _player.Mixer.Handle);
            _player.Stop();
            Assert.Equal(PlaybackMode.Stopped, _player.Mode);
            Assert.Contains("tone.wav) stopped", _log.ToString());
            Assert.False(_player.Mixer.GetChannel(0).ChannelStream.IsValid);
            Assert.Equal(new[] { PlaybackMode.Playing, PlaybackMode.Paused, PlaybackMode.Playing, PlaybackMode.Playing, PlaybackMode.Stopped }, modes.ToArray());
        }

        [Fact]
        public void MissingFileAndWrongChannelAreHandled()
        {
            // A file that does not exist leaves the channel without a valid stream, and nothing is
            // logged as playing.
            _player.Post(Playback(Path.Combine(_folder, "missing.wav"), 0, 100));
            _player.Play();

            Assert.False(_player.Mixer.GetChannel(0).ChannelStream.IsValid);
            Assert.DoesNotContain("playing in", _log.ToString());
            // With four channels the numbers run from 0 to 3, so 4 is rejected with the message
            // below.
            var error = Assert.Throws<AudioFrameworkException>(() => _player.Mixer.GetChannel(4));
            Assert.Equal("Channel number 4 is out of range [0-3].", error.Message);
        }

        [Fact]
        public void PositionIsReportedByWholeWordsAndEndsRanges()
        {
            var positions = new List<double>();
            _player.PlaybackPositionChanged += (s, e) => positions.Add(e.Position);
            _player.Post(Playback(Wav("tone.wav", 0.5), 0, 1));
            _player.Play();

            // The expected list holds only the whole numbers 1 and 2. The channel is still valid
            // at 1.8, within the range's last word 1, but not at 2, just past it.
            _player.Position = 0.5;
            _player.Position = 1.8;
            Assert.True(_player.Mixer.GetChannel(0).ChannelStream.IsValid);
            _player.Position = 1.9;
            _player.Position = 2;
            Assert.False(_player.Mixer.GetChannel(0).ChannelStream.IsValid);
            Assert.Equal(new double[] { 1, 2 }, positions);
        }

        [Fact]
        public void PlayerVolumeBalanceAndMute()
        {
            _player.Post(Playback(Wav("tone.wav", 0.5), 0, 100));
            _player.Play();

            // Volume is clamped to 1, so 1.5 reads back as 1.
            _player.Volume = 1.5;
            Assert.Equal(1, _player.Volume, 3);
            _player.Volume = 0.5;
            _player.Balance = -0.25;
            Assert.Equal(0.5, _player.Volume, 3);
            Assert.Equal(-0.25, _player.Balance, 3);
            // Mute reports a volume of 0 but keeps 0.5, which comes back on unmute.
            _player.Mute(true);
            Assert.Equal(0, _player.Volume);
            Assert.True(_player.IsMuted);
            _player.Mute(false);
            Assert.Equal(0.5, _player.Volume, 3);
            Assert.False(_player.IsMuted);
        }

        [Fact]
        public void PlaybackVolumeAndBalanceFollowFadesEnvelopesAndSoundType()
        {
            var file = Wav("tone.wav", 0.5);
            // Each post sets the position first, so the fades and envelopes are worked out at that
            // word, and then hands back channel 0 to read.
            var channel = Channel(0);
            Func<AudioPlayback, double, IAudioPlaybackAgent> post = (playback, position) =>
            {
                _player.Position = position;
                _player.Post(playback);
                return channel;
            };
            var fadeIn = Playback(file, 0, 100);
            fadeIn.FadeIn = 3000;
            var fadeOut = Playback(file, 0, 100);
            fadeOut.FadeOut = 3000;
            var envelopes = Playback(file, 0, 100);
            envelopes.Envelopes.Add(AudioEnvelope.Create("volume", true, new[] { new PointF(0, 0), new PointF(10, 1) }));
            envelopes.Envelopes.Add(AudioEnvelope.Create("panning", true, new[] { new PointF(0, -1), new PointF(10, 1) }));

            // 3000 ms at the default 250 words a minute is 12.5 words.
            Assert.Equal(0.4, post(fadeIn, 5).Volume, 3);
            // Fading out over 12.5 words, word 95 of the range 0 to 100 counts 6 words to the end
            // (95 to 100 inclusive): 6 / 12.5 = 0.48, just as word 5 fading in gives 5 / 12.5 =
            // 0.4.
            Assert.Equal(0.48, post(fadeOut, 95).Volume, 3);
            // At word 2 the volume envelope, rising from 0 to 1 over 10 words, gives 0.2, and the
            // panning envelope, rising from -1 to 1, gives -1 + 2 × 0.2 = -0.6.
            Assert.Equal(0.2, post(envelopes, 2).Volume, 3);
            Assert.Equal(-0.6, channel.Balance, 3);
            // Halving the Music volume halves a plain playback's full volume, for this file and
            // for another one.
            _player.SoundTypeManager.SetSoundTypeVolume("Music", 0.5);
            Assert.Equal(0.5, post(Playback(file, 0, 100), 50).Volume, 3);
            Assert.Equal(0.5, post(Playback(Wav("other.wav", 0.5), 0, 100), 50).Volume, 3);
            _player.SoundTypeManager.MuteSoundType("Music", true);
            Assert.Equal(0, post(Playback(file, 0, 100), 50).Volume);
        }

        [Fact]
        public void RangesCompareByValueAndWithNull()
        {
            // Comparisons with null go through the overloaded operators without throwing, and
            // equal bounds make equal ranges.
            Range none = null;
            RangeF noneF = null;

            Assert.True(none == null);
            Assert.True(new Range(1, 2) != none);
            Assert.False(noneF == new RangeF(1));
            Assert.True(new Range(1, 2) == new Range(1, 2));
        }

        [Fact]
        public void SoundTypesAreManagedByName()
        {
            var types = _player.SoundTypeManager;
            // Names match without regard to case: "voice" and "VOICE" find the type added as
            // "Voice".
            types.AddSoundType("Voice");
            types.MuteSoundType("Voice", true);
            types.SetSoundTypeVolume("voice", 0.25);

            Assert.True(types.Contains("VOICE"));
            Assert.True(types.IsSoundTypeMuted("Voice"));
            Assert.Equal(0.25, types.GetSoundTypeVolume("Voice"));
            // Clear brings back the three default types and drops the added one, so asking about
            // Voice then throws, as does asking with an empty name.
            types.Clear();
            Assert.Equal(new[] { "Music", "Ambient", "Effect" }, types.GetSoundTypes());
            Assert.Throws<AudioFrameworkException>(() => types.IsSoundTypeMuted("Voice"));
            Assert.Throws<AudioFrameworkException>(() => types.Contains(""));
        }

        [Fact]
        public void EnvelopesInterpolateAndAreFoundByType()
        {
            var volume = AudioEnvelope.Create("Volume", true, new[] { new PointF(0, 0), new PointF(10, 1) });
            var panning = AudioEnvelope.Create("PANNING", true, new[] { new PointF(0, -1), new PointF(10, 1) });
            var envelopes = new AudioEnvelopeCollection { volume, panning };

            // Values lie on straight lines between the points. Past the last point the volume
            // stays at 1, but before the first point panning gives 0, not -1.
            Assert.Equal(0.5, volume.ValueAt(5), 3);
            Assert.Equal(1, volume.ValueAt(11));
            Assert.Equal(-0.5, panning.ValueAt(2.5), 3);
            Assert.Equal(0, panning.ValueAt(-1));
            Assert.Throws<NotSupportedException>(() => AudioEnvelope.Create("reverb", true, new PointF[0]));
            // The indexer finds an envelope by its type in any case and gives null for a type it
            // does not hold.
            Assert.Same(volume, envelopes["volume"]);
            Assert.Same(panning, envelopes["Panning"]);
            Assert.Null(envelopes["reverb"]);
        }

        [Fact]
        public void MeterFollowsLoudnessAndVolume()
        {
            // The level is in decibels of the RMS: a sine at amplitude 0.5 has an RMS of 0.5 / √2
            // ≈ 0.354, or about -9.03 dB. Halving the volume subtracts about 6.02 dB, giving about
            // -15.05 dB.
            var level = 0d;
            _player.Mixer.PlaybackMeterOccurred += (s, e) => level = e.LeftChannelLevel;
            _player.Post(Playback(Wav("tone.wav", 0.5, 5), 0, 100));
            _player.Play();

            // The waits let several metering periods pass before the level is read.
            Thread.Sleep(300);
            Assert.Equal(-9, level, 0);
            _player.Volume = 0.5;
            Thread.Sleep(300);
            Assert.Equal(-15, level, 0);
            // Once the silent file is posted, a level of 0 reads as negative infinity decibels.
            _player.Post(Playback(Wav("silence.wav", 0), 0, 100));
            Thread.Sleep(300);
            Assert.Equal(double.NegativeInfinity, level);
        }
    }
}
