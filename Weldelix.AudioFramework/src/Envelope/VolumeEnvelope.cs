using System.Collections.Generic;
using System.Drawing;

namespace Weldelix.AudioFramework.Envelope
{
	/// <summary>
	/// Volume Envelope for channel volume envelope (default is full volume).
	/// </summary>
	public class VolumeEnvelope : AudioEnvelope
	{
		/// <summary>
		/// The default volume expression (x, 1).
		/// </summary>
		private const double DefaultVolumeFactor = 1d;
		
		/// <summary>
		/// Envelope constructor which accepts a list of envelope points.
		/// </summary>
		/// <param name="points"></param>
		public VolumeEnvelope(IEnumerable<PointF> points) : base(points){ }

		/// <summary>
		/// Provides direct access in the envelope to a value.
		/// </summary>
		/// <param name="position"></param>
		/// <returns></returns>
		public override double ValueAt(double position)
		{
			// Get the envelope value and use it with the current channel's value.
			return GetPointOnEnvelope(position, this, DefaultVolumeFactor);
		}
	}
}
