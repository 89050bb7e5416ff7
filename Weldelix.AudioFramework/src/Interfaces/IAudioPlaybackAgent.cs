/*
 * Contract for an object that plays posted IAudioPlayback items with its own balance, volume and
 * mode. It raises PlaybackEvent notifications on end, failure, mode change and position change.
 */
namespace Weldelix.AudioFramework.Interfaces
{
    public delegate void PlaybackEvent(object sender, PlaybackEventArgs eventArgs);

    public interface IAudioPlaybackAgent : IMediaPlayer
    {
        double Balance { get; set; }
        double Volume { get; set; }
        PlaybackMode Mode { get; }
        bool HasPlayback { get; }
        IAudioPlayback Playback { get; }

        void Post(IAudioPlayback playback);

        event PlaybackEvent PlaybackEnded;
        event PlaybackEvent PlaybackFailed;
        event PlaybackEvent PlaybackModeChanged;
        event PlaybackEvent PlaybackPositionChanged;
    }
}
