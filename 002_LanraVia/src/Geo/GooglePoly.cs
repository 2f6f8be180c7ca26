/*
 * Encodes trackpoints to the Google encoded polyline text format and decodes such text back into a
 * Segment. Encoding writes each point as lat and lon deltas in 1e-5 degree units, each turned into
 * 5-bit chunks offset by 63. Decoding reverses this, adding the deltas and dividing by 100000. The
 * Test methods run such round trips.
 */
using LanraVia.Db;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace LanraVia.Geo
{
	public class GooglePoly
	{
		// https://developers.google.com/maps/documentation/utilities/polylinealgorithm

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Test()
		{
			var seg = new Segment();
			seg.Add(new Trackpoint { Lat = -22, Lon = 17 });
			seg.Add(new Trackpoint { Lat = -23, Lon = 18 });
			seg.Add(new Trackpoint { Lat = -24, Lon = 19 });

			var poly = EncodeSegment(seg);
			var seg2 = DecodePolyline(poly);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Test(string poly)
		{
			var seg1 = DecodePolyline(poly);
			var poly2 = EncodeSegment(seg1);
			if (poly2 != poly)
			{
				var seg2 = DecodePolyline(poly2);
				int cnt1 = seg1.Count();
				int cnt2 = seg2.Count();
				for (int i = 0; i < cnt1; i++)
				{

				}
			}
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string EncodeSegment(Segment seg)
		{
			StringBuilder poly = new StringBuilder();
			double lastLat = 0, lastLon = 0;
			foreach (var mp in seg)
			{
				// Each absolute coordinate is rounded before subtracting, so rounding errors do
				// not pile up along the segment.
				poly.Append(EncodeCoordinate((Math.Round(mp.Lat * 1e5) - Math.Round(lastLat * 1e5)) / 1e5) + EncodeCoordinate((Math.Round(mp.Lon * 1e5) - Math.Round(lastLon * 1e5)) / 1e5));
				lastLat = mp.Lat;
				lastLon = mp.Lon;
			}
			return poly.ToString();
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		static string EncodeCoordinate(double coordinate)
		{
			StringBuilder poly = new StringBuilder();
			bool isNegativeValue;
			coordinate = coordinate * 1e5; // 100000.0;
			int value = (int)Math.Round(coordinate);

			// Shifting left and inverting negatives puts the sign in the low bit: 1 becomes 2,
			// encoded 'A'; -1 becomes -2, inverted to 1, encoded '@'.
			value = value << 1;
			if (value < 0)
				value = ~value;
			do
			{
				int valueGreaterThan0x1f = value >> 5;
				// isNegativeValue is set while bits remain above this chunk, so it sets the 0x20
				// continuation bit and keeps the loop going.
				isNegativeValue = (valueGreaterThan0x1f > 0);
				int encodedChunk = value & 0x1f;

				if (isNegativeValue)
					encodedChunk |= 0x20;

				encodedChunk += 0x3f;
				value = valueGreaterThan0x1f;
				poly.Append((char)encodedChunk);
			} while (isNegativeValue);
			return poly.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Segment DecodePolyline(string poly)
		{
			var ret_val = new Segment();

			// Replaces each run of four backslashes with two before decoding.
			String encoded = poly.Replace("\\\\\\\\", "\\\\");
			int encLen = encoded.Length;
			int i = 0;
			double lat = 0;
			double lon = 0;
			while (i < encLen)
			{
				int shift = 0, result = 0;
				int next;
				do
				{
					next = encoded[i] - 63;
					i += 1;
					result |= (next & 0x1f) << shift;
					shift += 5;
				} while (next >= 0x20 && i < encLen);
				lat += (result & 1) == 1 ? ~(result >> 1) : result >> 1;
				shift = 0;
				result = 0;
				// A lat delta with no lon after it at the end of the input adds no point.
				if (i < encLen)
				{
					do
					{
						next = encoded[i] - 63;
						i += 1;
						result |= (next & 0x1f) << shift;
						shift += 5;
					} while (next >= 0x20 && i < encLen);
					lon += (result & 1) == 1 ? ~(result >> 1) : result >> 1;
					ret_val.Add(new Trackpoint { Lon = lon / 100000.0, Lat = lat / 100000.0 });
				}
			}
			return ret_val;
		}
	}
}
