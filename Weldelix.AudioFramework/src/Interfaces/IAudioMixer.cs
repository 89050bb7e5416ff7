namespace Weldelix.AudioFramework.Interfaces
{
    /// <summary>
    /// An interface represents an Audio Mixer.
    /// </summary>
    public interface IAudioMixer : IAudioStream
    {
        /// <summary>
        /// The number of channels available to use by an audio mixer.
        /// </summary>
        int ChannelCount { get; }

        /// <summary>
        /// Whether to automatically fade channels in/out when changing 
        /// between states.
        /// </summary>
        bool AutoFade { get; set; }

        /// <summary>
        /// An event occuring on playback meter notification.
        /// </summary>
        event PlaybackMeterEvent PlaybackMeterOccurred;

        /// <summary>
        /// Retrieves the audio channel object specified by its channel number.
        /// </summary>
        /// <param name="channelNumber">The channel number to get.</param>
        /// <returns>The audio channel object specified by its channel number.</returns>
        IAudioChannel GetChannel(int channelNumber);
    }
}
