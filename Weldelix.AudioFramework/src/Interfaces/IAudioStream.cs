/*
 * Contract for a stream exposed as an integer handle, with a validity check and Close.
 */
using System;

namespace Weldelix.AudioFramework.Interfaces
{
    public interface IAudioStream : IDisposable
    {
        int Handle { get; }
        bool IsValid { get; }
        void Close();
    }
}
