using System;
using Weldelix.AudioFramework.Interfaces;

namespace Weldelix.AudioFramework
{
    /// <summary>
    /// An interface representing an Audio Player.
    /// </summary>
    public interface IAudioPlayer : IAudioPlaybackAgent, IMediaPlayer, IDisposable
    {
        /// <summary>
        /// The audio mixer that controls the volume, balance and other properties of the 
        /// audio being played on each channel.
        /// </summary>
        IAudioMixer Mixer { get; }

        /// <summary>
        /// The sound type manager that controls the volume, balance and other properties of the 
        /// audio being played for each different sound type.
        /// </summary>
        ISoundTypeManager SoundTypeManager { get; }
    }
}
