/*
 * Built-in sound type named Ambient and flagged as a system type.
 */
namespace Weldelix.AudioFramework.Sound
{
    internal class Ambient : SoundType
    {
        public Ambient() : base("Ambient", true)
        {
        }
    }
}
