using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldelix.AudioFramework.Region
{
	/// <summary>
	/// A simple range for start, end, and length calculation.
	/// </summary>
	public class RangeF : IEquatable<RangeF>, IComparable<RangeF>, IComparer<RangeF>
	{
		/// <summary>
		/// The starting value (left) of the range, inclusive.
		/// </summary>
		public float Start { get; set; }

		/// <summary>
		/// The ending value (right) of the range, inclusive.
		/// </summary>
		public float End { get; set; }

		/// <summary>
		/// The length of the range (difference of end and start).
		/// </summary>
		public float Length
		{
			// Float subtraction; the constructors keep this value non-negative, but the setters do
			// not enforce it.
			get
			{
				// Both ends are inclusive, so Contains accepts Length + 1 whole numbers; a range
				// of 2 to 5 has Length 3 but contains 2, 3, 4 and 5.
				return End - Start;
			}
		}

		/// <summary>
		/// Default constructor used to initialize a zero all space range.
		/// </summary>
		public RangeF()
		{
			// Construct a zero range.
			Start = 0f;
			// Used by the other constructors before they assign real values.
			End = 0f;
		}

		/// <summary>
		/// Constructor used to initialize a single value, zero length range.
		/// </summary>
		/// <param name="start"></param>
		public RangeF(float start)
			: this(start, start)
		{
			// Simply uses start for both values.
		}

		/// <summary>
		/// Constructor used to initialize a range from start to end.
		/// </summary>
		/// <param name="start"></param>
		/// <param name="end"></param>
		public RangeF(float start, float end)
			: this()
		{
			// Needs some validation that start is before end.
			if (end < start)
				// User erred.
				throw new ArgumentException("End cannot preceed start");

			// If we made it to here, we are good to simply save the ranges.
			Start = start;
			// Start equal to End is allowed and gives an empty range that still contains its
			// single point.
			End = end;
		}

		/// <summary>
		/// Construct this range by another.
		/// </summary>
		/// <param name="range"></param>
		public RangeF(RangeF range)
			: this(range.Start, range.End)
		{

		}

		/// <summary>
		/// Gets a boolean indicating if the range is empty (size 0).
		/// </summary>
		public bool IsEmpty
		{
			// Exact float comparison; this is true only when End equals Start.
			get
			{
				// Just compare the length to 0.
				return Length == 0;
			}
		}

		/// <summary>
		/// Gets a boolean indicating if the range is empty and all zeroes (size 0).
		/// </summary>
		public bool IsZero
		{
			// The default constructor produces a range for which this is true.
			get
			{
				// Check for an empty range starting at 0.
				return (IsEmpty && Start == 0);
			}
		}

		/// <summary>
		/// Provide a method to compare another range's values to this range.
		/// </summary>
		/// <param name="range"></param>
		/// <returns></returns>
		public bool Equals(RangeF range)
		{
			// Check the easy cases first.
			if (ReferenceEquals(null, range))
				return false;
			// Same reference gives true without comparing values.
			if (ReferenceEquals(this, range))
				return true;
			
			// We passed in another range so time to compare values.
			return (range.Start == Start && range.End == End);
		}

		/// <summary>
		/// Gets a boolean indicating the value contained in the range.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public bool Contains(int value)
		{
			// Return the result to the comparison override.
			return (value >= Start && value <= End);
		}

		/// <summary>
		/// Gets a boolean indicating if the supplied range overlaps this instance.
		/// </summary>
		public bool IsOverlappedBy(Range range)
		{
			// Both ends are inclusive, so ranges that share only an end value overlap.
			return (Start <= range.End && range.Start <= End);
		}

		/// <summary>
		/// Compares the supplied range to this instance.
		/// </summary>
		public int CompareTo(RangeF other)
		{
			// Orders by Start first and then by End; for example, (1,5) comes before (2,3), and
			// (1,3) comes before (1,5).
			return Start != other.Start
			       ? Start > other.Start ? 1 : -1
			       : End > other.End ? 1 : End < other.End ? -1 : 0;
		}

		/// <summary>
		/// Compares the supplied ranges.
		/// </summary>
		public int Compare(RangeF x, RangeF y)
		{
			// Throws if x is null; a null y throws inside CompareTo.
			return x.CompareTo(y);
		}

		/// <summary>
		/// Performs the equals operation on two ranges.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(Object obj)
		{
			// Requires the exact type RangeF, so a Range is never equal to a RangeF through this
			// override.
			if (ReferenceEquals(null, obj)) return false;
			// GetType must match exactly, so subclasses fall through to false here.
			if (obj.GetType() != typeof (RangeF)) return false;
			// The cast is safe because the exact type was just checked.
			return Equals((RangeF) obj);
		}

		/// <summary>
		/// Provides fast hash code calculation using various primes to prevent hash clash.
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// Uses the same fields as Equals, so equal ranges hash the same.
			return (Start.GetHashCode() * 397) ^ End.GetHashCode();
		}

		#region Equality Override

		/// <summary>
		/// Performs the equality comparison on two ranges.
		/// </summary>
		/// <param name="lvalue"></param>
		/// <param name="rvalue"></param>
		/// <returns></returns>
		public static bool operator ==(RangeF lvalue, RangeF rvalue)
		{
			// Two nulls are equal; a null and a range are not.
			return ReferenceEquals(lvalue, null) ? ReferenceEquals(rvalue, null) : lvalue.Equals(rvalue);
		}

		/// <summary>
		/// Performs the inequality comparison on two ranges.
		/// </summary>
		/// <param name="lvalue"></param>
		/// <param name="rvalue"></param>
		/// <returns></returns>
		public static bool operator !=(RangeF lvalue, RangeF rvalue)
		{
			// Defined through ==, so null is handled the same way.
			return !(lvalue == rvalue);
		}

		#endregion
	}
}
