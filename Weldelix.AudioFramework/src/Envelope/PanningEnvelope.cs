/*
 * Panning curve whose value at a position comes from the base envelope interpolation, falling back
 * to a balance of 0 wherever no segment covers it.
 */
using System.Collections.Generic;
using System.Drawing;
using Weldelix.AudioFramework.Interfaces;


namespace Weldelix.AudioFramework.Envelope
{
    public class PanningEnvelope : AudioEnvelope
    {
        public PanningEnvelope (IEnumerable<PointF> points) : base (points)
        {
        }

        private const double DefaultBalance = 0;

        public override double ValueAt (double position)
        {
            return GetPointOnEnvelope (position, this, DefaultBalance);
        }
    }
}
