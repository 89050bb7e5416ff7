using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldelix.AudioFramework.Region
{
	/// <summary>
	/// A simple range for start, end, and length calculation.
	/// </summary>
	public class Range : RangeF, IEquatable<Range>, IComparable<Range>, IComparer<Range>
	{		
		/// <summary>
		/// The starting value (left) of the range, inclusive.
		/// </summary>
		public new int Start { get { return (int)base.Start; } set { base.Start = value; } }

		/// <summary>
		/// The ending value (right) of the range, inclusive.
		/// </summary>
		public new int End { get { return (int)base.End; } set { base.End = value; } }

		/// <summary>
		/// The length of the range (difference of end and start).
		/// </summary>
		public new int Length
		{
			// The int Start and End getters truncate the stored floats toward zero.
			get
			{
				// Uses the truncated ends; floats of 1.9 and 4.2 give 4 - 1 = 3.
				return End - Start;
			}
		}

		/// <summary>
		/// Constructor used to initialize a single value, zero length range.
		/// </summary>
		/// <param name="start"></param>
		public Range(int start) : base(start)
		{
			// Since this exercises the base class, we are done.
		}

		/// <summary>
		/// Constructor used to initialize a range from start to end.
		/// </summary>
		/// <param name="start"></param>
		/// <param name="end"></param>
		public Range(int start, int end) : base(start, end)
		{
			// Since this exercises the base class, we are done.
		}

		/// <summary>
		/// Construct this range by another.
		/// </summary>
		/// <param name="range"></param>
		public Range(Range range)
			: this(range.Start, range.End)
		{

		}
		
		/// <summary>
		/// Provide a method to compare another range's values to this range.
		/// </summary>
		/// <param name="range"></param>
		/// <returns></returns>
		public bool Equals(Range range)
		{			
			// Nothing to compare against.
			if (ReferenceEquals(null, range))
				return false;

			// We passed in another range so time to compare values.
			return (range.Start == Start && range.End == End);
		}

		/// <summary>
		/// Gets a boolean indicating the value contained in the range.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public new bool Contains(int value)
		{
			// Hides the base version only by name; the value test is the same.
			return base.Contains(value);
		}

		/// <summary>
		/// Compares the supplied range to this instance.
		/// </summary>
		public int CompareTo(Range other)
		{
			// Compares the stored float values, not the truncated int views.
			return base.CompareTo(other);
		}

		/// <summary>
		/// Compares the supplied ranges.
		/// </summary>
		public int Compare(Range x, Range y)
		{
			// Passes through to the base comparison, which throws on a null x.
			return base.Compare(x, y);
		}

		/// <summary>
		/// Performs the equals operation on two ranges.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(Object obj)
		{
			// A null object is never equal.
			if (ReferenceEquals(null, obj)) return false;
			// Same reference gives true without comparing values.
			if (ReferenceEquals(this, obj)) return true;
			// A non-Range object becomes null through as, and Equals then returns false.
			return Equals(obj as Range);
		}

		/// <summary>
		/// Provides fast hash code calculation using various primes to prevent hash clash.
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// Must stay consistent with Equals; both read the same Start and End.
			return base.GetHashCode();
		}

		#region Equality Override

		/// <summary>
		/// Performs the equality comparison on two ranges.
		/// </summary>
		/// <param name="lvalue"></param>
		/// <param name="rvalue"></param>
		/// <returns></returns>
		public static bool operator ==(Range lvalue, Range rvalue)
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
		public static bool operator !=(Range lvalue, Range rvalue)
		{
			// Defined through ==, so null is handled the same way.
			return !(lvalue == rvalue);
		}


		/// <summary>
		/// Converts the range into a 64-bit word.
		/// </summary>
		/// <param name="range"></param>
		/// <returns></returns>
		public static implicit operator long(Range range)
		{
			// Start goes in the high 32 bits and End in the low 32 bits. End is cast to uint so a
			// negative value does not sign-extend over Start; for example, (1,2) becomes
			// 0x0000000100000002.
			return ((long)range.Start << 32) | (uint)(range.End);
		}

		/// <summary>
		/// Converts the 64-bit word into a lower and upper 32-bit range.
		/// </summary>
		/// <param name="range"></param>
		/// <returns></returns>
		public static implicit operator Range(long range)
		{
			// Reverses the packing above. The constructor throws ArgumentException if the unpacked
			// End is below Start.
			return new Range((int)(range >> 32), (int)(range & 0xFFFFFFFF));
		}

		#endregion
	}
}
