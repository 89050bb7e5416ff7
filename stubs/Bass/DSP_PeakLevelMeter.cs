// Stand-in for the peak level meter of BASS.NET (see Bass.cs): measures what a mixer mixed in
// each update period.
using System;
using System.Linq;

namespace Un4seen.Bass.Misc
{
    public class DSP_PeakLevelMeter
    {
        public DSP_PeakLevelMeter(int channel, int priority)
        {
            Bass.AddMeter(channel, this);
        }

        /// <summary>Root mean square of the period instead of its peak.</summary>
        public bool CalcRMS { get; set; }

        /// <summary>Levels of the last period, 0 to 32767.</summary>
        public int LevelL { get; private set; }
        public int LevelR { get; private set; }

        public event EventHandler Notification;

        internal void Measure(double[] left, double[] right, float volume)
        {
            LevelL = Level(left, volume);
            LevelR = Level(right, volume);
        }

        internal void Notify()
        {
            var handler = Notification;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private int Level(double[] samples, float volume)
        {
            if (samples.Length == 0)
                return 0;
            var level = CalcRMS ? Math.Sqrt(samples.Average(s => s * s)) : samples.Max(s => Math.Abs(s));
            return (int)Math.Round(Math.Min(1, level * volume) * short.MaxValue);
        }
    }
}
