/*
 * Abstract base that joins Range's bounds with the IAudioRegion contract. Its constructors only
 * forward a start, an end or a Range to Range.
 */
using Weldelix.AudioFramework.Interfaces;

namespace Weldelix.AudioFramework.Region
{
    public abstract class AudioRegion : Range, IAudioRegion
    {
        #region constructors

        protected AudioRegion(int start) 
			: base(start)
		{ }

		protected AudioRegion(int start, int end) 
			: base(start, end)
		{ }

		protected AudioRegion(Range range) 
			: base(range)
		{ }

        #endregion
    }
}
