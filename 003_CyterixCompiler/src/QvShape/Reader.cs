using NetTopologySuite.Algorithm;
using NetTopologySuite.Geometries;
using System;
using System.Collections.Generic;
using System.IO;

namespace QvShape
{
	/// <summary>
	/// Reads the polygons of an ESRI shapefile (.shp, with its .shx index) as NetTopologySuite
	/// geometries. Rings running clockwise are outer rings; the counter-clockwise rings after one
	/// are its holes.
	/// </summary>
	public class Reader : IDisposable
	{
		const int ShapePolygon = 5;
		const int ShapePolygonZ = 15;
		const int ShapePolygonM = 25;

		readonly string _shxPath;
		readonly GeometryFactory _factory = new GeometryFactory();
		BinaryReader _reader;

		public Reader(string path)
		{
			_shxPath = Path.ChangeExtension(path, ".shx");
			_reader = new BinaryReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read));
			if (ReadInt32BigEndian(_reader) != 9994)
				throw new InvalidDataException(Path.GetFileName(path) + " is not a shapefile.");
		}

		/// <summary>
		/// Number of records, from the index file: a 100 byte header and 8 bytes per record.
		/// </summary>
		public int RecordCount()
		{
			if (File.Exists(_shxPath)) return (int)((new FileInfo(_shxPath).Length - 100) / 8);
			var count = 0;
			foreach (var _ in GetFeatures()) count++;
			return count;
		}

		/// <summary>
		/// The polygon records in file order; records of other shape types are skipped.
		/// </summary>
		public IEnumerable<Feature> GetFeatures()
		{
			var stream = _reader.BaseStream;
			stream.Position = 100;
			while (stream.Length - stream.Position >= 8)
			{
				var number = ReadInt32BigEndian(_reader);
				var length = ReadInt32BigEndian(_reader) * 2;
				var next = stream.Position + length;
				var shapetype = _reader.ReadInt32();
				Geometry geometry = null;
				if (shapetype == ShapePolygon || shapetype == ShapePolygonZ || shapetype == ShapePolygonM)
				{
					geometry = ReadPolygon();
				}
				stream.Position = next;
				if (geometry != null)
				{
					yield return new Feature { RecordNumber = number, Geometry = geometry };
				}
			}
		}

		Geometry ReadPolygon()
		{
			_reader.ReadBytes(32); // bounding box
			var numparts = _reader.ReadInt32();
			var numpoints = _reader.ReadInt32();
			var parts = new int[numparts + 1];
			for (int i = 0; i < numparts; i++) parts[i] = _reader.ReadInt32();
			parts[numparts] = numpoints;

			var points = new Coordinate[numpoints];
			for (int i = 0; i < numpoints; i++)
			{
				var x = _reader.ReadDouble();
				var y = _reader.ReadDouble();
				points[i] = new Coordinate(x, y);
			}

			var polygons = new List<Polygon>();
			LinearRing shell = null;
			var holes = new List<LinearRing>();
			for (int p = 0; p < numparts; p++)
			{
				var ring = new Coordinate[parts[p + 1] - parts[p]];
				Array.Copy(points, parts[p], ring, 0, ring.Length);
				if (ring.Length < 4) continue;
				var linearring = _factory.CreateLinearRing(ring);
				if (!Orientation.IsCCW(ring))
				{
					if (shell != null) polygons.Add(_factory.CreatePolygon(shell, holes.ToArray()));
					shell = linearring;
					holes.Clear();
				}
				else if (shell != null)
				{
					holes.Add(linearring);
				}
				else
				{
					// A hole before any outer ring: taken as an outer ring of its own.
					polygons.Add(_factory.CreatePolygon(linearring));
				}
			}
			if (shell != null) polygons.Add(_factory.CreatePolygon(shell, holes.ToArray()));

			if (polygons.Count == 0) return null;
			if (polygons.Count == 1) return polygons[0];
			return _factory.CreateMultiPolygon(polygons.ToArray());
		}

		static int ReadInt32BigEndian(BinaryReader reader)
		{
			var b = reader.ReadBytes(4);
			if (b.Length < 4) throw new EndOfStreamException();
			return (b[0] << 24) | (b[1] << 16) | (b[2] << 8) | b[3];
		}

		public void Dispose()
		{
			_reader?.Dispose();
			_reader = null;
		}
	}
}
