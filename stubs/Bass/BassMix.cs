// Stand-in for the BASSmix add-on of BASS.NET (see Bass.cs): mixers and their sources.
namespace Un4seen.Bass.AddOn.Mix
{
    public static class BassMix
    {
        public static int BASS_Mixer_StreamCreate(int freq, int chans, BASSFlag flags)
        {
            lock (Bass.Sync)
                return Bass.Add(new Mixer { Rate = freq, Chans = chans, SampleBytes = (flags & BASSFlag.BASS_SAMPLE_FLOAT) != 0 ? 4 : 2 });
        }

        /// <summary>A source joins one mixer at a time, from its start, and plays as soon as the mixer does.</summary>
        public static bool BASS_Mixer_StreamAddChannel(int handle, int channel, BASSFlag flags)
        {
            lock (Bass.Sync)
            {
                var mixer = Bass.Get<Mixer>(handle);
                var stream = mixer == null ? null : Bass.Get<Stream>(channel);
                if (stream == null)
                    return false;
                if (stream.Mixer == mixer)
                    return Bass.Fail(BASSError.BASS_ERROR_ALREADY);
                if (stream.Mixer != null)
                    Detach(stream);
                stream.Mixer = mixer;
                stream.Position = 0;
                mixer.Sources.Add(stream);
                // The flags are ignored here, so an added source always starts playing; BASSmix
                // can instead add a source paused when a flag asks for it.
                Play(stream);
                return true;
            }
        }

        public static bool BASS_Mixer_ChannelPlay(int handle)
        {
            lock (Bass.Sync)
            {
                var stream = Source(handle);
                if (stream == null)
                    return false;
                if (stream.State == BASSActive.BASS_ACTIVE_PAUSED)
                    Play(stream);
                return true;
            }
        }

        public static bool BASS_Mixer_ChannelPause(int handle)
        {
            lock (Bass.Sync)
            {
                var stream = Source(handle);
                if (stream == null)
                    return false;
                if (stream.State == BASSActive.BASS_ACTIVE_PLAYING)
                    Bass.Log("{0} paused", stream.Name);
                stream.State = BASSActive.BASS_ACTIVE_PAUSED;
                return true;
            }
        }

        public static bool BASS_Mixer_ChannelRemove(int handle)
        {
            lock (Bass.Sync)
            {
                var stream = Source(handle);
                if (stream == null)
                    return false;
                Detach(stream);
                return true;
            }
        }

        /// <summary>Moves a source to a byte position of its decoded data; an ended source plays again.</summary>
        public static bool BASS_Mixer_ChannelSetPosition(int handle, long pos)
        {
            lock (Bass.Sync)
            {
                var stream = Source(handle);
                if (stream == null)
                    return false;
                var frame = pos / (stream.Chans * stream.SampleBytes);
                if (pos < 0 || frame > stream.Frames)
                    return Bass.Fail(BASSError.BASS_ERROR_POSITION);
                stream.Position = frame;
                Bass.Log("{0} at {1:0.00}s", stream.Name, frame / (double)stream.Rate);
                if (stream.State == BASSActive.BASS_ACTIVE_STOPPED)
                    Play(stream);
                return true;
            }
        }

        private static Stream Source(int handle)
        {
            var stream = Bass.Get<Stream>(handle);
            if (stream != null && stream.Mixer == null)
            {
                Bass.Fail(BASSError.BASS_ERROR_NOTAVAIL);
                return null;
            }
            return stream;
        }

        private static void Play(Stream stream)
        {
            stream.State = BASSActive.BASS_ACTIVE_PLAYING;
            Bass.Log("{0} playing in {1}", stream.Name, stream.Mixer.Name);
        }

        internal static void Detach(Stream stream)
        {
            if (stream.State != BASSActive.BASS_ACTIVE_STOPPED)
                Bass.Log("{0} stopped", stream.Name);
            stream.State = BASSActive.BASS_ACTIVE_STOPPED;
            stream.Mixer.Sources.Remove(stream);
            stream.Mixer = null;
        }
    }
}
