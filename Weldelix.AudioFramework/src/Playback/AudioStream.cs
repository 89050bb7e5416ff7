/*
 * Base stream that holds an integer handle and a validity flag defined by subclasses. Close is an
 * alias for Dispose, which passes true to Dispose(bool) only on the first call, and one shared
 * NullStream serves as the empty stream.
 */
using Weldelix.AudioFramework.Interfaces;
using Weldelix.AudioFramework.Playback.Null;

namespace Weldelix.AudioFramework.Playback
{
    internal abstract class AudioStream : IAudioStream
    {
        private bool _disposed;

        public static NullStream Null = new NullStream();
        
        public int Handle { get; set; }

        public abstract bool IsValid { get; }

        public void Close()
        {
            Dispose();
        }

        public void Dispose()
        {
            Dispose(!_disposed);
            System.GC.SuppressFinalize(this);
            _disposed = true;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
            }
        }
    }
}
