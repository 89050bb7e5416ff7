// Stand-in for BASS.NET and the native BASS audio library, which no package registry serves here.
// It holds only the members that Weldelix.AudioFramework calls. Streams are read from PCM WAV
// files; mixers run on a clock of the configured update period, move their sources on through
// their samples and feed the level meters. Nothing reaches a sound device: every change a
// listener would hear is written as one line to standard error instead.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Un4seen.Bass.AddOn.Mix;

namespace Un4seen.Bass
{
    [Flags]
    public enum BASSFlag
    {
        BASS_DEFAULT = 0,
        BASS_SAMPLE_LOOP = 0x4,
        BASS_SAMPLE_FLOAT = 0x100,
        BASS_STREAM_DECODE = 0x200000
    }

    public enum BASSActive
    {
        BASS_ACTIVE_STOPPED = 0,
        BASS_ACTIVE_PLAYING = 1,
        BASS_ACTIVE_STALLED = 2,
        BASS_ACTIVE_PAUSED = 3
    }

    public enum BASSAttribute
    {
        BASS_ATTRIB_VOL = 2,
        BASS_ATTRIB_PAN = 3
    }

    public enum BASSConfig
    {
        BASS_CONFIG_BUFFER = 0,
        BASS_CONFIG_UPDATEPERIOD = 1
    }

    [Flags]
    public enum BASSInit
    {
        BASS_DEVICE_DEFAULT = 0
    }

    public enum BASSError
    {
        BASS_OK = 0,
        BASS_ERROR_FILEOPEN = 2,
        BASS_ERROR_HANDLE = 5,
        BASS_ERROR_POSITION = 7,
        BASS_ERROR_INIT = 8,
        BASS_ERROR_ALREADY = 14,
        BASS_ERROR_NOTAVAIL = 37,
        BASS_ERROR_DECODE = 38,
        BASS_ERROR_FILEFORM = 41
    }

    public static class BassNet
    {
        /// <summary>Takes the licensee's registration; the stand-in has no splash to hide.</summary>
        public static void Registration(string email, string registrationKey)
        {
        }
    }

    internal class Channel
    {
        public int Handle;
        public BASSActive State;
        public float Volume = 1f;
        public float Pan;
        public int Rate;
        public int Chans;
        public int SampleBytes;

        public virtual string Name { get { return "channel " + Handle; } }
        public int BytesPerSecond { get { return Rate * Chans * SampleBytes; } }
    }

    internal class Stream : Channel
    {
        public string File;
        public float[] Samples;
        public long Frames;
        public double Position;
        public bool Loop;
        public bool Decode;
        public Mixer Mixer;

        public override string Name { get { return "stream " + Handle + " (" + Path.GetFileName(File) + ")"; } }
    }

    internal class Mixer : Channel
    {
        public readonly List<Stream> Sources = new List<Stream>();
        public readonly List<Misc.DSP_PeakLevelMeter> Meters = new List<Misc.DSP_PeakLevelMeter>();
        public Timer Clock;

        public override string Name { get { return "mixer " + Handle; } }
    }

    public static class Bass
    {
        internal static readonly object Sync = new object();
        private static readonly Dictionary<int, Channel> Channels = new Dictionary<int, Channel>();
        private static readonly Dictionary<BASSConfig, int> Config = new Dictionary<BASSConfig, int>
        {
            { BASSConfig.BASS_CONFIG_BUFFER, 500 },
            { BASSConfig.BASS_CONFIG_UPDATEPERIOD, 100 }
        };
        private static int _lastHandle;
        private static bool _initialized;
        private static BASSError _error;

        internal static void Log(string format, params object[] args)
        {
            Console.Error.WriteLine("[bass] " + string.Format(CultureInfo.InvariantCulture, format, args));
        }

        internal static bool Fail(BASSError error)
        {
            _error = error;
            return false;
        }

        internal static T Get<T>(int handle) where T : Channel
        {
            Channel channel;
            var result = Channels.TryGetValue(handle, out channel) ? channel as T : null;
            _error = result == null ? BASSError.BASS_ERROR_HANDLE : BASSError.BASS_OK;
            return result;
        }

        internal static int Add(Channel channel)
        {
            if (!_initialized)
            {
                Fail(BASSError.BASS_ERROR_INIT);
                return 0;
            }
            channel.Handle = ++_lastHandle;
            Channels.Add(channel.Handle, channel);
            _error = BASSError.BASS_OK;
            return channel.Handle;
        }

        public static bool BASS_Init(int device, int freq, BASSInit flags, IntPtr win)
        {
            lock (Sync)
            {
                if (_initialized)
                    return Fail(BASSError.BASS_ERROR_ALREADY);
                _initialized = true;
                Log("device {0} opened at {1} Hz", device, freq);
                return true;
            }
        }

        public static bool BASS_Free()
        {
            lock (Sync)
            {
                foreach (var handle in Channels.Keys.ToArray())
                    BASS_StreamFree(handle);
                _initialized = false;
                return true;
            }
        }

        public static bool BASS_SetConfig(BASSConfig option, int newvalue)
        {
            lock (Sync)
                Config[option] = newvalue;
            return true;
        }

        public static BASSError BASS_ErrorGetCode()
        {
            return _error;
        }

        /// <summary>
        /// Reads a whole PCM or float WAV file. A file that can't be opened or isn't a WAV gives 0.
        /// </summary>
        public static int BASS_StreamCreateFile(string file, long offset, long length, BASSFlag flags)
        {
            // The offset and length arguments are ignored and the whole file is read, unlike BASS,
            // which streams from the given offset for the given length. Only WAV data is accepted,
            // while BASS also opens other formats such as MP3 and OGG.
            byte[] bytes;
            try
            {
                bytes = System.IO.File.ReadAllBytes(file);
            }
            catch (Exception)
            {
                Fail(BASSError.BASS_ERROR_FILEOPEN);
                return 0;
            }
            int rate, chans;
            var samples = ReadWave(bytes, out rate, out chans);
            if (samples == null)
            {
                Fail(BASSError.BASS_ERROR_FILEFORM);
                return 0;
            }
            lock (Sync)
            {
                return Add(new Stream
                {
                    File = file,
                    Samples = samples,
                    Frames = samples.Length / chans,
                    Rate = rate,
                    Chans = chans,
                    SampleBytes = (flags & BASSFlag.BASS_SAMPLE_FLOAT) != 0 ? 4 : 2,
                    Loop = (flags & BASSFlag.BASS_SAMPLE_LOOP) != 0,
                    Decode = (flags & BASSFlag.BASS_STREAM_DECODE) != 0
                });
            }
        }

        private static float[] ReadWave(byte[] b, out int rate, out int chans)
        {
            rate = chans = 0;
            if (b.Length < 12 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF" || Encoding.ASCII.GetString(b, 8, 4) != "WAVE")
                return null;
            int format = 0, bits = 0;
            for (var pos = 12; pos + 8 <= b.Length;)
            {
                var id = Encoding.ASCII.GetString(b, pos, 4);
                var size = BitConverter.ToInt32(b, pos + 4);
                var data = pos + 8;
                if (id == "fmt " && size >= 16)
                {
                    format = BitConverter.ToInt16(b, data);
                    chans = BitConverter.ToInt16(b, data + 2);
                    rate = BitConverter.ToInt32(b, data + 4);
                    bits = BitConverter.ToInt16(b, data + 14);
                }
                else if (id == "data")
                {
                    var width = bits / 8;
                    if ((format != 1 && format != 3 && format != -2) || chans <= 0 || rate <= 0 || width < 1 || width > 4)
                        return null;
                    var count = Math.Min(size, b.Length - data) / width;
                    var samples = new float[count - count % chans];
                    for (var i = 0; i < samples.Length; i++)
                    {
                        var p = data + i * width;
                        samples[i] = format == 3 ? BitConverter.ToSingle(b, p)
                            : width == 1 ? (b[p] - 128) / 128f
                            : width == 2 ? BitConverter.ToInt16(b, p) / 32768f
                            : width == 3 ? (b[p] | b[p + 1] << 8 | (sbyte)b[p + 2] << 16) / 8388608f
                            : BitConverter.ToInt32(b, p) / 2147483648f;
                    }
                    return samples;
                }
                pos = data + size + (size & 1);
            }
            return null;
        }

        /// <summary>Freeing a mixer's source takes it out of the mixer; freeing a mixer stops its clock.</summary>
        public static bool BASS_StreamFree(int handle)
        {
            lock (Sync)
            {
                var channel = Get<Channel>(handle);
                if (channel == null)
                    return false;
                var stream = channel as Stream;
                if (stream != null && stream.Mixer != null)
                    BassMix.Detach(stream);
                var mixer = channel as Mixer;
                if (mixer != null)
                {
                    StopClock(mixer);
                    foreach (var source in mixer.Sources.ToArray())
                        BassMix.Detach(source);
                    if (mixer.State != BASSActive.BASS_ACTIVE_STOPPED)
                        Log("{0} stopped", mixer.Name);
                }
                Channels.Remove(handle);
                return true;
            }
        }

        /// <summary>
        /// Only a mixer can be played in this stub: any other existing handle fails with
        /// BASS_ERROR_DECODE, unlike BASS, which gives that error only for decoding channels and
        /// plays an ordinary stream. The restart argument is ignored, whereas BASS restarts from
        /// the beginning when it is true.
        /// </summary>
        public static bool BASS_ChannelPlay(int handle, bool restart)
        {
            lock (Sync)
            {
                var mixer = Get<Mixer>(handle);
                if (mixer == null)
                    return Channels.ContainsKey(handle) ? Fail(BASSError.BASS_ERROR_DECODE) : false;
                if (mixer.State == BASSActive.BASS_ACTIVE_PLAYING)
                    return true;
                mixer.State = BASSActive.BASS_ACTIVE_PLAYING;
                Log("{0} playing", mixer.Name);
                var period = Config[BASSConfig.BASS_CONFIG_UPDATEPERIOD];
                if (mixer.Clock == null)
                    mixer.Clock = new Timer(_ => Tick(mixer, period), null, period, period);
                return true;
            }
        }

        /// <summary>
        /// Only a playing mixer can be paused here; BASS can also pause a playing stream.
        /// </summary>
        public static bool BASS_ChannelPause(int handle)
        {
            lock (Sync)
            {
                var mixer = Get<Mixer>(handle);
                if (mixer == null || mixer.State != BASSActive.BASS_ACTIVE_PLAYING)
                    return Fail(BASSError.BASS_ERROR_NOTAVAIL);
                mixer.State = BASSActive.BASS_ACTIVE_PAUSED;
                Log("{0} paused", mixer.Name);
                return true;
            }
        }

        /// <summary>
        /// A handle that is not a mixer fails here, whereas BASS stops any channel.
        /// </summary>
        public static bool BASS_ChannelStop(int handle)
        {
            lock (Sync)
            {
                var mixer = Get<Mixer>(handle);
                if (mixer == null)
                    return false;
                StopClock(mixer);
                if (mixer.State != BASSActive.BASS_ACTIVE_STOPPED)
                    Log("{0} stopped", mixer.Name);
                mixer.State = BASSActive.BASS_ACTIVE_STOPPED;
                return true;
            }
        }

        public static BASSActive BASS_ChannelIsActive(int handle)
        {
            lock (Sync)
            {
                var channel = Get<Channel>(handle);
                return channel == null ? BASSActive.BASS_ACTIVE_STOPPED : channel.State;
            }
        }

        public static bool BASS_ChannelGetAttribute(int handle, BASSAttribute attrib, ref float value)
        {
            lock (Sync)
            {
                var channel = Get<Channel>(handle);
                if (channel == null)
                    return false;
                value = attrib == BASSAttribute.BASS_ATTRIB_VOL ? channel.Volume : channel.Pan;
                return true;
            }
        }

        public static bool BASS_ChannelSetAttribute(int handle, BASSAttribute attrib, float value)
        {
            lock (Sync)
            {
                var channel = Get<Channel>(handle);
                if (channel == null)
                    return false;
                if (attrib == BASSAttribute.BASS_ATTRIB_VOL)
                {
                    value = Math.Max(0f, value);
                    if (value != channel.Volume)
                        Log("{0} volume {1:0.###}", channel.Name, value);
                    channel.Volume = value;
                }
                else
                {
                    value = Math.Max(-1f, Math.Min(1f, value));
                    if (value != channel.Pan)
                        Log("{0} pan {1:0.###}", channel.Name, value);
                    channel.Pan = value;
                }
                return true;
            }
        }

        /// <summary>The stand-in reaches the target value at once instead of over the given time.</summary>
        public static bool BASS_ChannelSlideAttribute(int handle, BASSAttribute attrib, float value, int time)
        {
            return BASS_ChannelSetAttribute(handle, attrib, value);
        }

        public static long BASS_ChannelGetLength(int handle)
        {
            lock (Sync)
            {
                var stream = Get<Stream>(handle);
                return stream == null ? -1 : stream.Frames * stream.Chans * stream.SampleBytes;
            }
        }

        public static double BASS_ChannelBytes2Seconds(int handle, long pos)
        {
            lock (Sync)
            {
                var channel = Get<Channel>(handle);
                return channel == null || pos < 0 ? -1 : pos / (double)channel.BytesPerSecond;
            }
        }

        public static long BASS_ChannelSeconds2Bytes(int handle, double pos)
        {
            lock (Sync)
            {
                var channel = Get<Channel>(handle);
                return channel == null || pos < 0 ? -1 : (long)(pos * channel.Rate) * channel.Chans * channel.SampleBytes;
            }
        }

        private static void StopClock(Mixer mixer)
        {
            if (mixer.Clock != null)
                mixer.Clock.Dispose();
            mixer.Clock = null;
        }

        /// <summary>
        /// One update period of a playing mixer: each playing source moves on through its samples
        /// (a looping one wraps, another stops at its end), and the meters take the mixed level.
        /// </summary>
        private static void Tick(Mixer mixer, int period)
        {
            Misc.DSP_PeakLevelMeter[] meters;
            lock (Sync)
            {
                if (mixer.State != BASSActive.BASS_ACTIVE_PLAYING || mixer.Clock == null)
                    return;
                var frames = mixer.Rate * period / 1000;
                var left = new double[frames];
                var right = new double[frames];
                foreach (var source in mixer.Sources.Where(s => s.State == BASSActive.BASS_ACTIVE_PLAYING))
                {
                    var step = source.Rate / (double)mixer.Rate;
                    var leftGain = source.Volume * (source.Pan > 0 ? 1 - source.Pan : 1);
                    var rightGain = source.Volume * (source.Pan < 0 ? 1 + source.Pan : 1);
                    for (var i = 0; i < frames; i++, source.Position += step)
                    {
                        if (source.Position >= source.Frames)
                        {
                            if (!source.Loop || source.Frames == 0)
                            {
                                source.State = BASSActive.BASS_ACTIVE_STOPPED;
                                Log("{0} ended", source.Name);
                                break;
                            }
                            source.Position -= source.Frames;
                        }
                        var frame = (long)source.Position * source.Chans;
                        left[i] += source.Samples[frame] * leftGain;
                        right[i] += source.Samples[frame + source.Chans - 1] * rightGain;
                    }
                }
                meters = mixer.Meters.ToArray();
                foreach (var meter in meters)
                    meter.Measure(left, right, mixer.Volume);
            }
            foreach (var meter in meters)
                meter.Notify();
        }

        internal static void AddMeter(int handle, Misc.DSP_PeakLevelMeter meter)
        {
            lock (Sync)
            {
                var mixer = Get<Mixer>(handle);
                if (mixer != null)
                    mixer.Meters.Add(meter);
            }
        }
    }
}
