/*
 * Holds a mutable pair of two values of the same value type, compared, hashed and printed field by
 * field.
 */
using System;



namespace kG
{
	public struct Pair<T> where T : struct
	{
		public Pair(T first, T second)
		{
			pya.KLDsXz();
			this.First = first;
			this.Second = second;
		}

		public override bool Equals(object obj)
		{
			if (!(obj is Pair<T>))
			{
				return false;
			}
			Pair<T> other = (Pair<T>)obj;
			return this.First.Equals(other.First) && this.Second.Equals(other.Second);
		}

		public override int GetHashCode()
		{
			// XOR makes (a, b) and (b, a) hash alike, and (x, x) always hashes to 0.
			return this.First.GetHashCode() ^ this.Second.GetHashCode();
		}

		public override string ToString()
		{
			return string.Format("({0}, {1})", this.First, this.Second);
		}

		public T First;

		public T Second;
	}
}
