// Stand-in for the magnetic variation library that the map's cursor panel asks (SGMagVar, no
// registry serves one): the declination of the Earth's field taken as its tilted dipole, the
// first-degree terms of the IGRF-13 model at epoch 2020. The higher terms are left out, so the
// answer can be off the real variation by ten degrees and more (Europe, the Atlantic).
using System;

namespace MagVar
{
	public class MagneticVariation
	{
		// Gauss coefficients of degree 1 in nT
		const double G10 = -29404.8, G11 = -1450.9, H11 = 4652.5;

		/// <summary>
		/// Magnetic variation in degrees, east positive, at a latitude and longitude in degrees:
		/// the bearing of the dipole's northern geomagnetic pole.
		/// </summary>
		public double SGMagVar(double latitude, double longitude)
		{
			var b0 = Math.Sqrt(G10 * G10 + G11 * G11 + H11 * H11);
			var poleLat = Math.PI / 2 - Math.Acos(-G10 / b0);
			var poleLon = Math.Atan2(-H11, -G11);
			var lat = latitude * Math.PI / 180;
			var dLon = poleLon - longitude * Math.PI / 180;
			var variation = Math.Atan2(Math.Cos(poleLat) * Math.Sin(dLon), Math.Cos(lat) * Math.Sin(poleLat) - Math.Sin(lat) * Math.Cos(poleLat) * Math.Cos(dLon));
			return variation * 180 / Math.PI;
		}
	}
}
