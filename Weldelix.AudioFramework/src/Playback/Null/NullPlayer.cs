/*
 * Player that AudioPlayer.Create falls back to, wiring the base class to a NullMixer.
 */
using Weldelix.AudioFramework.Configuration;

namespace Weldelix.AudioFramework.Playback.Null {
    internal class NullPlayer : AudioPlayer {
        public NullPlayer(Settings settings) : base(settings, typeof(NullMixer)) {
        }
    }
}
