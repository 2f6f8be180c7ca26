/*
 * Represents an ellipse as a centre, a size and a rotation in degrees, and converts to and from
 * ldM by copying the three fields. The Fit overloads turn a symmetric 2x2 matrix [[a,b],[b,c]]
 * into an ellipse. Its eigenvalues set the two axis lengths and its principal-axis angle sets the
 * rotation. The array overload and the overload without a flag both end in the five-argument one.
 */
using System;



namespace kG
{
	public struct Ellipse
	{
		public Ellipse(FloatPoint center, fdj radii, float angle = 0f)
		{
			pya.KLDsXz();
			this.Center = center;
			this.Size = radii;
			this.Angle = angle;
		}

		public static explicit operator Ellipse(ldM other)
		{
			return new Ellipse
			{
				Center = other.qBN,
				Size = other.JBb,
				Angle = other.nBj
			};
		}

		public static explicit operator ldM(Ellipse other)
		{
			return new ldM
			{
				qBN = other.Center,
				JBb = other.Size,
				nBj = other.Angle
			};
		}

		public static Ellipse Fit(double[,] covMatrix, FloatPoint center = default(FloatPoint))
		{
			if (covMatrix.GetLength(0) != 2 || covMatrix.GetLength(1) != 2)
			{
				throw new ArgumentException("covMatrix must be 2x2");
			}
			return Ellipse.Fit(covMatrix[0, 0], covMatrix[0, 1], covMatrix[1, 1], center);
		}

		/// <summary>
		/// The eigenvalues are (a+c ± sqrt((a-c)^2+4b^2))/2 and each axis is 4·sqrt(eigenvalue).
		/// Example a=4, b=0, c=1: eigenvalues 4 and 1, size 8 by 4, angle 0.
		/// </summary>
		public static Ellipse Fit(double a, double b, double c, FloatPoint center, out bool success)
		{
			double difference = a - c;
			double sum = a + c;
			double root = Math.Sqrt(difference * difference + 4.0 * b * b);
			double eigenvalue1 = (sum + root) / 2.0;
			double eigenvalue2 = (sum - root) / 2.0;
			double angle = Math.Atan2(2.0 * b, difference) / 2.0;
			// success is false when either eigenvalue is not positive, but the ellipse is still
			// returned. A negative eigenvalue makes its axis NaN, because Math.Sqrt returns NaN.
			success = (eigenvalue1 > 0.0 && eigenvalue2 > 0.0);
			Ellipse ellipse = default(Ellipse);
			ellipse.Center = center;
			fdj size = default(fdj);
			size.Width = (float)Math.Sqrt(eigenvalue1) * 4f;
			size.ylZ((float)Math.Sqrt(eigenvalue2) * 4f);
			ellipse.Size = size;
			// Atan2 returns radians in (-π, π]; halving and converting to degrees puts Angle in
			// (-90, 90].
			ellipse.Angle = (float)(angle * 180.0 / 3.141592653589793);
			return ellipse;
		}

		public static Ellipse Fit(double a, double b, double c, FloatPoint center = default(FloatPoint))
		{
			bool success;
			return Ellipse.Fit(a, b, c, center, out success);
		}

		public FloatPoint Center;

		public fdj Size;

		public float Angle;
	}
}
