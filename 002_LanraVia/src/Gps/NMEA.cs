using System;
using System.Globalization;
using LanraVia.Geo;

namespace LanraVia.Gps
{
	/// <summary>
	/// Reads NMEA 0183 sentences of a GPS receiver: RMC and GGA give the position, GSA the kind of fix.
	/// </summary>
	public static class NMEA
	{
		/// <summary>
		/// What a line gave, from worst to best: from GpsFix on the receiver has a fix, Valid means
		/// the position was updated.
		/// </summary>
		public enum eStatus
		{
			NoNmea,
			ChecksumError,
			Unknown,
			NoFix,
			GpsFix,
			Valid
		}

		/// <summary>
		/// A line that starts like an NMEA sentence: '$', a two letter talker and a three letter type.
		/// </summary>
		public static bool IsNmea(string line)
		{
			if (string.IsNullOrEmpty(line))
				return false;
			line = line.Trim();
			return line.Length > 6 && line[0] == '$' && line.IndexOf(',') == 6;
		}

		/// <summary>
		/// Puts what the sentence tells into c; fields a sentence does not carry keep their values.
		/// sentence is the sentence type, for example "RMC".
		/// </summary>
		public static eStatus ParseCoo(Coordinate c, string line, out string sentence, bool checkChecksum)
		{
			sentence = string.Empty;
			if (!IsNmea(line))
				return eStatus.NoNmea;
			line = line.Trim();
			int star = line.IndexOf('*');
			if (star > 0)
			{
				if (checkChecksum && !ChecksumOk(line, star))
					return eStatus.ChecksumError;
				line = line.Substring(0, star);
			}
			string[] f = line.Split(',');
			sentence = f[0].Substring(3);
			switch (sentence)
			{
				case "RMC":
					return ParseRmc(c, f);
				case "GGA":
					return ParseGga(c, f);
				case "GSA":
					return ParseGsa(c, f);
				default:
					return eStatus.Unknown;
			}
		}

		private static bool ChecksumOk(string line, int star)
		{
			int sum = 0;
			for (int i = 1; i < star; i++)
				sum ^= line[i];
			return int.TryParse(line.Substring(star + 1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int given) && given == sum;
		}

		// $GPRMC,time,status,lat,N/S,lon,E/W,speed in knots,course,date,...
		private static eStatus ParseRmc(Coordinate c, string[] f)
		{
			if (f.Length < 10)
				return eStatus.Unknown;
			if (f[2] != "A")
				return eStatus.NoFix;
			if (!ReadLatLon(c, f[3], f[4], f[5], f[6]))
				return eStatus.NoFix;
			if (TryDouble(f[7], out double knots))
				c.Speed = knots * 1.852;
			if (TryDouble(f[8], out double course))
				c.Course = course;
			if (DateTime.TryParseExact(f[9] + f[1].Split('.')[0], "ddMMyyHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out DateTime time))
				c.Datetime = time;
			return eStatus.Valid;
		}

		// $GPGGA,time,lat,N/S,lon,E/W,quality,satellites,hdop,altitude,M,...
		private static eStatus ParseGga(Coordinate c, string[] f)
		{
			if (f.Length < 10)
				return eStatus.Unknown;
			int.TryParse(f[6], NumberStyles.Integer, CultureInfo.InvariantCulture, out int quality);
			if (quality == 0)
			{
				c.More.Fix = Fix.NoFix;
				return eStatus.NoFix;
			}
			if (!ReadLatLon(c, f[2], f[3], f[4], f[5]))
				return eStatus.NoFix;
			if (TryDouble(f[9], out double altitude))
				c.Altitude = altitude;
			// Quality 2 is a differential fix; others keep the kind GSA told.
			if (quality == 2)
				c.More.Fix = Fix.Diff;
			else if (c.More.Fix <= Fix.NoFix)
				c.More.Fix = Fix.FixOk;
			return eStatus.Valid;
		}

		// $GPGSA,mode,fix type (1 none, 2 2D, 3 3D),...
		private static eStatus ParseGsa(Coordinate c, string[] f)
		{
			if (f.Length < 3)
				return eStatus.Unknown;
			switch (f[2])
			{
				case "2":
					c.More.Fix = Fix.Fix2D;
					return eStatus.GpsFix;
				case "3":
					c.More.Fix = Fix.Fix3D;
					return eStatus.GpsFix;
				default:
					c.More.Fix = Fix.NoFix;
					return eStatus.NoFix;
			}
		}

		/// <summary>
		/// NMEA writes latitude as ddmm.mmmm and longitude as dddmm.mmmm, with the hemisphere apart.
		/// </summary>
		private static bool ReadLatLon(Coordinate c, string lat, string ns, string lon, string ew)
		{
			if (!TryDouble(lat, out double la) || !TryDouble(lon, out double lo))
				return false;
			double latitude = Math.Floor(la / 100) + (la % 100) / 60;
			double longitude = Math.Floor(lo / 100) + (lo % 100) / 60;
			c.Latitude = ns == "S" ? -latitude : latitude;
			c.Longitude = ew == "W" ? -longitude : longitude;
			return true;
		}

		private static bool TryDouble(string s, out double d)
		{
			return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
		}
	}
}
