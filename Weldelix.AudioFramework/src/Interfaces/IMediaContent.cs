/*
 * Read-only description of a media item: its name, file name and duration.
 */
using System;

namespace Weldelix.AudioFramework.Interfaces
{
    public interface IMediaContent
    {
        string Name { get; }
        string FileName { get; }
        TimeSpan Duration { get; }
    }
}
