/*
 * Region contract: integer start and end, a length, a membership test for a value, and comparison
 * against Range.
 */
using System;
using System.Collections.Generic;
using Weldelix.AudioFramework.Region;

namespace Weldelix.AudioFramework.Interfaces
{
	public interface IAudioRegion : IComparable<Range>, IEquatable<Range>, IComparer<Range>
	{
		int Start { get; set; }
		int End { get; set; }
		int Length { get; }

        bool Contains(int value);
	}
}
