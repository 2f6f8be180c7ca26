using System;
using System.Globalization;
using System.IO;
using LanraVia.Db;
using LanraVia.Geo;

namespace LanraVia.Gps
{
	/// <summary>
	/// Reads NMEA 0183 sentences of GPS receivers: RMC (position, speed, course, date), GGA
	/// (position, altitude, fix quality) and GSA (fix type); other sentences are recognised but
	/// change nothing.
	/// </summary>
	public static class NMEA
	{
		/// <summary>
		/// Result of one sentence, worst to best: from GpsFix on the receiver has a fix, and Valid
		/// means a complete new position.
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
		/// Whether the line is an NMEA sentence: "$", a talker and sentence id, fields and, when
		/// given, a matching "*hh" checksum.
		/// </summary>
		public static bool IsNmea(string line)
		{
			var status = Check(line, true, out _);
			return status != eStatus.NoNmea && status != eStatus.ChecksumError;
		}

		static eStatus Check(string line, bool checkchecksum, out string[] fields)
		{
			fields = null;
			if (string.IsNullOrEmpty(line)) return eStatus.NoNmea;
			line = line.Trim();
			if (line.Length < 7 || line[0] != '$') return eStatus.NoNmea;
			var star = line.LastIndexOf('*');
			var body = star > 0 ? line.Substring(1, star - 1) : line.Substring(1);
			if (checkchecksum && star > 0)
			{
				if (!int.TryParse(line.Substring(star + 1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var expected)) return eStatus.ChecksumError;
				var sum = 0;
				foreach (var ch in body) sum ^= ch;
				if (sum != expected) return eStatus.ChecksumError;
			}
			fields = body.Split(',');
			if (fields[0].Length != 5) return eStatus.NoNmea;
			return eStatus.Unknown;
		}

		/// <summary>
		/// Takes the values of one sentence into the coordinate, which collects them from sentence
		/// to sentence. sentence is the sentence id, e.g. "RMC". Speed is in km/h.
		/// </summary>
		public static eStatus ParseCoo(Coordinate c, string line, out string sentence, bool checkchecksum)
		{
			sentence = null;
			var status = Check(line, checkchecksum, out var f);
			if (status != eStatus.Unknown) return status;
			sentence = f[0].Substring(2);
			try
			{
				switch (sentence)
				{
					case "RMC":
						if (f.Length < 10) return eStatus.Unknown;
						if (f[2] != "A") return eStatus.NoFix;
						c.Latitude = Degrees(f[3], f[4]);
						c.Longitude = Degrees(f[5], f[6]);
						c.Speed = Number(f[7]) * 1.852;
						c.Course = Number(f[8]);
						if (DateTime.TryParseExact(f[9] + Time(f[1]), "ddMMyyHHmmss.FFF", CultureInfo.InvariantCulture,
							DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var dt))
						{
							c.Datetime = dt;
						}
						if (c.More.Fix < Fix.Fix2D) c.More.Fix = Fix.Fix2D;
						return eStatus.Valid;
					case "GGA":
						if (f.Length < 10) return eStatus.Unknown;
						var quality = (int)Number(f[6]);
						if (quality == 0)
						{
							c.More.Fix = Fix.NoFix;
							return eStatus.NoFix;
						}
						c.Latitude = Degrees(f[2], f[3]);
						c.Longitude = Degrees(f[4], f[5]);
						c.Altitude = Number(f[9]);
						// A horizontal dilution of 1 is taken as about 5 m.
						c.More.HorizontalAccuracy = Number(f[8]) * 5;
						if (quality == 2 && c.More.Fix < Fix.Diff2D) c.More.Fix = Fix.Diff3D;
						else if (c.More.Fix < Fix.Fix2D) c.More.Fix = Fix.Fix3D;
						return eStatus.GpsFix;
					case "GSA":
						if (f.Length < 3) return eStatus.Unknown;
						var mode = (int)Number(f[2]);
						c.More.Fix = mode == 3 ? Fix.Fix3D : mode == 2 ? Fix.Fix2D : Fix.NoFix;
						return mode >= 2 ? eStatus.GpsFix : eStatus.NoFix;
					default:
						return eStatus.Unknown;
				}
			}
			catch (FormatException)
			{
				return eStatus.Unknown;
			}
		}

		/// <summary>
		/// A track of the RMC positions of an NMEA log; null when it holds none.
		/// </summary>
		public static TrackEx Import(Stream stream, string name)
		{
			var track = new TrackEx(new Track { Name = name, Info = "" }, null);
			var c = new Coordinate();
			var count = 0;
			using (var reader = new StreamReader(stream))
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					if (ParseCoo(c, line, out _, true) == eStatus.Valid)
					{
						track.Track.AddPoint(new Trackpoint { Info = "", Lat = c.Latitude, Lon = c.Longitude, Alt = c.Altitude, Speed = c.Speed, Course = c.Course, Datetime = c.Datetime, Fp = count == 0 });
						count++;
					}
				}
			}
			return count > 0 ? track : null;
		}

		/// <summary>
		/// "ddmm.mmmm" or "dddmm.mmmm" with its hemisphere as signed degrees: "4807.038","N" is
		/// 48.1173.
		/// </summary>
		static double Degrees(string value, string hemisphere)
		{
			var v = Number(value);
			var degrees = Math.Floor(v / 100);
			var result = degrees + (v - degrees * 100) / 60;
			return hemisphere == "S" || hemisphere == "W" ? -result : result;
		}

		static double Number(string value)
		{
			if (string.IsNullOrEmpty(value)) return 0;
			return double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// hhmmss or hhmmss.sss as hhmmss.sss.
		/// </summary>
		static string Time(string value)
		{
			return value.Contains(".") ? value : value + ".0";
		}
	}
}
