/*
 * Basic transport controls shared by players and channels: play, pause, stop, mute, position and
 * speed.
 */
namespace Weldelix.AudioFramework.Interfaces
{
    public interface IMediaPlayer
    {
        void Play();
        void Pause();
        void Stop();
        void Mute(bool state);

        bool IsMuted { get; }
        double Position { get; set; }
        double Speed { get; set; }
    }
}
