/*
 * Envelope contract: a point list, an enable flag and a value lookup at a position.
 */
using System.Drawing;

namespace Weldelix.AudioFramework.Interfaces
{
    public interface IAudioEnvelope
    {
        PointF[] Points { get; }
        int PointCount { get; }
        bool Enabled { get; set; }

        double ValueAt(double position);
    }
}
