/*
 * Non-system sound type carrying any name that has no built-in class.
 */
namespace Weldelix.AudioFramework.Sound
{
    internal class Custom : SoundType
    {
        public Custom(string name) : base(name, false)
        {
        }
    }
}
