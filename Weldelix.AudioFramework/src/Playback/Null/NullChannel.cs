/*
 * Channel type whose transport, level, mode and posting members all throw NotSupportedException,
 * so any use fails at once instead of silently doing nothing.
 */
using System;
using Weldelix.AudioFramework.Interfaces;

namespace Weldelix.AudioFramework.Playback.Null
{
    internal class NullChannel : AudioChannel
    {
        #region Constructor

        /// <summary>
        /// Only construction works; the player and channel number go to AudioChannel unchanged.
        /// </summary>
        public NullChannel(AudioPlayer player, int channelNumber)
            : base(player, channelNumber)
        { }

        #endregion

        #region overriden methods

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

        public override void Mute(bool mute)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reading Position, Balance, Volume or Mode throws too, not only setting them.
        /// </summary>
        public override double Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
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
            get { throw new NotSupportedException(); }
            protected set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Posting a playback to this channel also throws.
        /// </summary>
        protected override void OnPlaybackPosted()
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
