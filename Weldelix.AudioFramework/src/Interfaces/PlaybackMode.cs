/*
 * Mixer state values; Undefined is -1 and stands for any state outside the other three.
 */
namespace Weldelix.AudioFramework.Interfaces
{
    public delegate void PlaybackMeterEvent(object sender, PlaybackMeterEventArgs eventArgs);

    public enum PlaybackMode
    {
        Playing,
        Paused,
        Stopped,
        Undefined = -1,
    }
}
