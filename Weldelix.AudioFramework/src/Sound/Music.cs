/*
 * SoundType named Music, built with a fixed name and the flag true.
 */
namespace Weldelix.AudioFramework.Sound
{
    internal class Music : SoundType
    {
        public Music()
            : base("Music", true)
        {
        }
    }
}
