/*
 * Placeholder stream, also the shared AudioStream.Null, with handle -1 that always reports itself
 * invalid.
 */
using Weldelix.AudioFramework.Interfaces;

namespace Weldelix.AudioFramework.Playback.Null
{
    internal class NullStream : AudioStream
    {
        public NullStream()
        {
            Handle = -1;
        }

        public override bool IsValid {
            get {
                return false;
            }
        }
    }
}
