namespace Weldelix.AudioFramework.Interfaces
{
    /// <summary>
    /// An interface representing an audio channel.
    /// </summary>
    public interface IAudioChannel
    {
        /// <summary>
        /// The audio stream assigned to this channel.
        /// </summary>
        IAudioStream ChannelStream { get; }
    }
}
