/*
 * Base for playback objects that holds a queue of posted playbacks and cached volume, balance and
 * position values, and raises mode and position events. Post enqueues a non-null playback and then
 * calls the subclass hook OnPlaybackPosted, while Playback peeks at the head of the queue.
 * Subclasses raise events through OnPlaybackModeChanged, which stores the mode first, and through
 * OnPlaybackPositionChanged. Dispose runs the virtual Dispose(bool) and then marks the object
 * disposed.
 */
using System.Diagnostics;
using Weldelix.AudioFramework.Interfaces;

namespace Weldelix.AudioFramework.Playback
{
    public abstract class AudioPlaybackAgent : IAudioPlaybackAgent, IMediaPlayer
    {
        private bool _disposed;

        protected AudioPlaybackAgent()
        {
            PlaybackQueue = new PlaybackQueue();
            PlaybackBalance = 0d;
            PlaybackVolume = 0d;
            PlaybackPosition = 0d;
        }

        public void Dispose()
        {
            // Passes true only on the first call, so overrides release their resources once; later
            // calls pass false.
            Dispose(!_disposed);
            System.GC.SuppressFinalize(this);
            _disposed = true;
        }

        // To check whether the playback has been muted by users. IsMuted = true if muted otherwise false
        public bool IsMuted { get; protected set; }

        #region IAudioPlaybackAgent Members

        public virtual double Position { get; set; }
        public virtual double Speed { get; set; }
        public abstract double Balance { get; set; }
        public abstract double Volume { get; set; }
        public bool HasPlayback
        {
            get
            {
                return !PlaybackQueue.IsEmpty;
            }
        }
        public abstract PlaybackMode Mode { get; protected set; }
        public IAudioPlayback Playback
        {
            get
            {
                // Returns the oldest posted playback without removing it.
                return PlaybackQueue.Peek();
            }
        }

        public virtual void Post(IAudioPlayback playback)
        {
            // A null post is ignored and does not trigger the hook.
            if (playback == null) return;

            PlaybackQueue.Enqueue(playback);
            OnPlaybackPosted();
        }

        protected abstract void OnPlaybackPosted();

        protected PlaybackQueue PlaybackQueue { get; set; }
        protected double PlaybackVolume { get; set; }
        protected double PlaybackBalance { get; set; }
        protected double PlaybackPosition { get; set; }

        /// <summary>
        /// Each event starts with an empty delegate, so the raise helpers can invoke it without a
        /// null check.
        /// </summary>
        public virtual event PlaybackEvent PlaybackEnded = delegate { };
        public virtual event PlaybackEvent PlaybackFailed = delegate { };
        public virtual event PlaybackEvent PlaybackModeChanged = delegate { };
        public virtual event PlaybackEvent PlaybackPositionChanged = delegate { };

        /// <summary>
        /// The mode is stored before the event fires so handlers reading Mode see it, and the
        /// arguments also carry the current Position.
        /// </summary>
        protected void OnPlaybackModeChanged(PlaybackMode mode)
        {
            Mode = mode;
            Debug.WriteLine(Mode.ToString().ToUpper());
            var handler = PlaybackModeChanged;
            handler(this, new PlaybackEventArgs(mode) { Position = Position });
        }

        /// <summary>
        /// The arguments carry the current Mode along with the new position.
        /// </summary>
        protected void OnPlaybackPositionChanged(double position)
        {
            var handler = PlaybackPositionChanged;
            handler(this, new PlaybackEventArgs(position) { Mode = Mode });
        }

        public abstract void Play();

        public abstract void Pause();

        public abstract void Stop();

        public abstract void Mute(bool state);

        #endregion

        #region IDisposable Members

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
            }
        }

        #endregion
    }
}
