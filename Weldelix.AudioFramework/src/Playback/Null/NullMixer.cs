/*
 * Mixer type that reports itself invalid and throws NotSupportedException from every transport,
 * level, mode and posting member.
 */
using System;

using Weldelix.AudioFramework.Interfaces;

namespace Weldelix.AudioFramework.Playback.Null
{
    internal class NullMixer : AudioMixer
    {
        #region constructors

        /// <summary>
        /// Builds a mixer with no player, marked only by Handle -1.
        /// </summary>
        public NullMixer()
        {
            this.Handle = -1;
        }

        /// <summary>
        /// Passes NullChannel to AudioMixer as the channel type.
        /// </summary>
        public NullMixer(IAudioPlayer player)
            : base(player, typeof(NullChannel))
        { }

        #endregion

        #region overriden members

        public override void Play()
        {
            throw new NotSupportedException();
        }

        public override void Pause()
        {
            throw new NotSupportedException();
        }

        public override void Stop()
        {
            throw new NotSupportedException();
        }

        public override void Mute(bool state)
        {
            throw new NotSupportedException();
        }

        public override double Balance
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public override double Volume
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public override PlaybackMode Mode
        {
            // Reading Balance, Volume or Mode throws, and so does posting a playback.
            get { throw new NotSupportedException(); }
            protected set { throw new NotSupportedException(); }
        }

        protected override void OnPlaybackPosted()
        {
            throw new NotSupportedException();
        }

        public override bool IsValid
        {
            // Always false whatever the handle holds, unlike BassMixer, which checks for a nonzero
            // handle.
            get { return false; }
        }

        #endregion
    }
}
