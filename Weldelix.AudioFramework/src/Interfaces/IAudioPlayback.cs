/*
 * One queued sound: a region extended with file, sound type, fade times, loop flag, volume, target
 * channel index and envelopes.
 */
using Weldelix.AudioFramework.Region;

namespace Weldelix.AudioFramework.Interfaces
{
    public interface IAudioPlayback : IAudioRegion
    {
        string FileName { get; set; }
        string SoundType { get; set; }
        int FadeIn { get; set; }
        int FadeOut { get; set; }
        bool Loop { get; set; }
        double Volume { get; set; }
        int Channel { get; set; }
        IAudioEnvelopeCollection Envelopes { get; set; }
    }
}
