/*
 * Concrete IAudioPlayback: a Range-based region carrying what one sound needs on a mixer channel.
 * Its properties are plain fields with no checks. BassMixer.RunPlayback uses Channel as an index
 * into its channels and compares FileName to decide whether to restart that channel. BassStream
 * reads Loop and FileName when it opens a stream.
 */
using Weldelix.AudioFramework.Interfaces;
using Weldelix.AudioFramework.Region;

namespace Weldelix.AudioFramework.Playback
{
    public class AudioPlayback : AudioRegion, IAudioPlayback
    {
        #region Member Declarations

        private string _fileName;
        private string _soundType;
        private int _fadeIn;
        private int _fadeOut;
        private bool _loop;
        /// <summary>
        /// Defaults to 0.0 until set, as the other numeric fields default to 0.
        /// </summary>
        private double _volume;
        private int _channel;
        /// <summary>
        /// Null until assigned; none of the constructors creates a collection.
        /// </summary>
        private IAudioEnvelopeCollection _envelopes;

        #endregion

        /// <summary>
        /// Each constructor only forwards region bounds to AudioRegion.
        /// </summary>
        public AudioPlayback(int start)
            : base(start)
        { }

        public AudioPlayback(int start, int end)
            : base(start, end)
        { }

        public AudioPlayback(Range range)
            : base(range)
        { }

        #region properties

        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        public string SoundType
        {
            get { return _soundType; }
            set { _soundType = value; }
        }

        public int FadeIn
        {
            get { return _fadeIn; }
            set { _fadeIn = value; }
        }

        public int FadeOut
        {
            get { return _fadeOut; }
            set { _fadeOut = value; }
        }

        public bool Loop
        {
            get { return _loop; }
            set { _loop = value; }
        }

        public double Volume
        {
            get { return _volume; }
            set { _volume = value; }
        }

        public int Channel
        {
            get { return _channel; }
            set { _channel = value; }
        }

        public IAudioEnvelopeCollection Envelopes
        {
            get { return _envelopes; }
            set { _envelopes = value; }
        }
        #endregion
    }
}
