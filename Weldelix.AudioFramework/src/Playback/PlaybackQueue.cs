using System.Collections.Generic;
using Weldelix.AudioFramework.Interfaces;

namespace Weldelix.AudioFramework.Playback
{
    /// <summary>
    /// A class representing a queue of objects that are played on an audio channel.
    /// </summary>
    public class PlaybackQueue : Queue<IAudioPlayback>
    {
        /// <summary>
        /// Enqueue, Peek and Dequeue hide the Queue members, so calls made through a
        /// Queue&lt;IAudioPlayback&gt; reference bypass these null rules.
        /// </summary>
        internal PlaybackQueue() : base()
        { }

        #region properties

        /// <summary>
        /// Whether the queue is empty.
        /// </summary>
        public bool IsEmpty
        {
            get { return (this.Count == 0); }
        }

        #endregion

        #region methods

        /// <summary>
        /// Adds an audio object to the end of the queue.
        /// </summary>
        /// <param name="playback">The audio objest to add.</param>
        public new void Enqueue(IAudioPlayback playback)
        {
            // Null is dropped, so a null from Peek or Dequeue always means the queue was empty.
            if (playback != null)
            {
                base.Enqueue(playback);
            }
        }

        /// <summary>
        /// Returns the audio object at the beginning of the queue without removing it.
        /// </summary>
        /// <returns>An audio object at the beginning of the queue.</returns>
        public new IAudioPlayback Peek()
        {
            // Returns null instead of throwing when the queue is empty.
            return (!IsEmpty ? base.Peek() : null);
        }

        /// <summary>
        /// Removes the audio object at the beginning of the queue and returns it.
        /// </summary>
        /// <returns>The audio object that is removed from the beginning of the queue.</returns>
        public new IAudioPlayback Dequeue()
        {
            return (!IsEmpty ? base.Dequeue() : null);
        }

        #endregion
    }
}
