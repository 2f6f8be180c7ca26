/*
 * Imports land-polygon shapefiles as styled Lines. Every polygon whose outline touches the vector
 * map's bounding box is clipped against the rectangle passed to the constructor. The constructor
 * chooses the style tag value from the file name and turns that rectangle into a closed integer
 * path for Clipper. ImportLines then reads each feature, scales its coordinates by TOINT,
 * intersects them with the rectangle, and writes each resulting piece as a new Line with fresh ids
 * inside one transaction.
 */
using ClipperLib;
using NetTopologySuite.Geometries;
using LanraVia;
using LanraVia.Geo;
using LanraVia.Cyterix;
using System;
using System.Collections.Generic;

namespace CyterixCompiler
{
	public class ImportShpLandPolygons : IProjectImporter
	{
		DateTime _start;
		int _total;
		int _shapesall;
		int _shapes;
		long _id;

		private VectorMap _vecMap;
		private Dictionary<string, StyleTags> _styleTags;
		private TagMappingEx _tagMapping;
		/// <summary>
		/// Clipper works on integers, so degrees are scaled by a million. For example, longitude
		/// 8.123456 becomes 8123456, keeping six decimals.
		/// </summary>
		private const double TOINT = 1000000.0d;
		private List<IntPoint> _polySubject;

		private BoundingBox _bb;

		public ImportShpLandPolygons(Dictionary<string, StyleTags> styletags, VectorMap vecmap, TagMappingEx tagmapping, string file, BoundingBox bb)
		{
			_bb = bb;
			_vecMap = vecmap;
			_styleTags = styletags;
			
			_tagMapping = tagmapping;
			_polySubject = new List<IntPoint>();
			_polySubject.Add(new IntPoint(bb.X0 * TOINT, bb.Y0 * TOINT, (double)0.0));
			_polySubject.Add(new IntPoint(bb.X1 * TOINT, bb.Y0 * TOINT, (double)0.0));
			_polySubject.Add(new IntPoint(bb.X1 * TOINT, bb.Y1 * TOINT, (double)0.0));
			_polySubject.Add(new IntPoint(bb.X0 * TOINT, bb.Y1 * TOINT, (double)0.0));
			// The first corner is repeated to close the rectangle.
			_polySubject.Add(new IntPoint(bb.X0 * TOINT, bb.Y0 * TOINT, (double)0.0));


			// The simplified name is tested first because it also contains "land_polygons.shp".
			if (file.ContainsCaseInvariant("simplified_land_polygons.shp"))
			{
				_tagValue = "simplified-land-polygons";
				return;
			}
			if (file.ContainsCaseInvariant("land_polygons.shp"))
			{
				_tagValue = "land-polygons";
				return;
			}

			throw new Exception("This land-polygon file is not supported.");
		}

		public string Summary => $"Done in time {LanraVia.Geo.Units.ToStringDuration(DateTime.Now - _start)}, Shapes {_shapes.ToString("0,0")}";

		string _tagValue = "";
		ReportProgressDelegate _reportProgress;

		public void Import(string file, ReportProgressDelegate reportprogress)
		{
			_reportProgress = reportprogress;
			ImportLines(file);
		}

		void ImportLines(string path)
		{
			QvShape.Reader shp = null;

			try
			{
				shp = new QvShape.Reader(path);

				_start = DateTime.Now;
				_total = shp.RecordCount();
				_shapes = 0;

				// New ids continue after the highest existing Lines id. An empty table starts at
				// 1000, so the first stored id is 1001.
				if (_vecMap.Connection.ExecuteScalar<long>("SELECT COUNT(*) FROM Lines") == 0)
				{
					_id = 1000;
				}
				else
				{
					_id = _vecMap.Connection.ExecuteScalar<long>("SELECT MAX(Id) FROM Lines");
				}

				_vecMap.Connection.Execute("BEGIN TRANSACTION");

				bool bclip = true;

				var bb = _vecMap.GetBoundingBox();

				var bb1 = new Envelope(bb.X0, bb.X1, bb.Y0, bb.Y1);

				foreach (var f in shp.GetFeatures())
				{
					_shapesall++;

					// All features share one style key, "shp=" plus the tag value; if it has no
					// mapped zoom, every feature is skipped.
					var tags = AddStyleTag("shp", _tagValue, "ways");

					if (tags != null)
					{

						var geometry = f.Geometry;

						int numGeoms = geometry.NumGeometries;
						for (int gn = 0; gn < numGeoms; ++gn)
						{
							var geom = geometry.GetGeometryN(gn);
							// This cheap envelope test uses the vector map's bounding box, while
							// the clip below uses the constructor's rectangle.
							if (bb1.Intersects(geom.Boundary.EnvelopeInternal))                               
							{								
								List<IntPoint> li = new List<IntPoint>();
								int numPoints = geom.NumPoints;
								for (int np = 0; np < numPoints; ++np)
								{
									NetTopologySuite.Geometries.Coordinate coordN = geom.Coordinates[np];
									LatLon latLon = new LatLon();
									if (bclip)
									{
										latLon.Lat = (float)coordN.Y;
										latLon.Lon = (float)coordN.X;
									}
									li.Add(new IntPoint(latLon.Lon * TOINT, latLon.Lat * TOINT, (double)0.0));
								}
								Clipper bu = new Clipper(0);
								bu.AddPath(_polySubject, ClipperLib.PolyType.ptSubject, true);
								bu.AddPath(li, ClipperLib.PolyType.ptClip, true);
								List<List<IntPoint>> ld = new List<List<IntPoint>>();
								// Each polygon from the intersection becomes its own Line; an
								// empty result writes nothing.
								if (bu.Execute(ClipType.ctIntersection, ld, PolyFillType.pftNonZero) && ld.Count > 0)
								{
									foreach (List<IntPoint> l in ld)
									{
										var ll = new ListLatLon();
										foreach (var p in l)
										{
											ll.Add(new LatLon { Lat = (float)((double)p.Y / TOINT), Lon = (float)((double)p.X / TOINT) });
										}
										_shapes++;

										var line = new Line {Id = ++_id, StyleId = tags.Id, Flags = 0};
										line.LatLons = ll;
										line.LatLons.Boundingbox.Z0 = tags.Z0;
										line.LatLons.Boundingbox.Z1 = tags.Z1;
										// Unlike the PBF importer's AddStyleTag, this lookup does
										// not count matches, so Count is incremented once per
										// stored line here.
										tags.Count++;
										_vecMap.AddLine(line);
									}
								}
							}
						}
						// Progress is the share of features read, including those skipped by the
						// envelope test.
						float fProgress = ((float)_shapesall / _total) * 100;
						if (ReportProgressHelper.NewProgress((int)fProgress, 1))
						{
							if (!_reportProgress("Clip and import shapes", eReportStatus.Progress, (int)fProgress + 1)) { throw new Exception("Cancelled"); }
						}
					}
				}
				_vecMap.Connection.Execute("COMMIT TRANSACTION");
			}
			catch (Exception ex)
			{
				_reportProgress(HelperX.CreateExeptionMessage(ex, false, null), eReportStatus.Done, 0);
				throw;
			}
			finally
			{
				if (shp != null) { shp.Dispose(); }
			}
		}

		string MakeTags(string attribute1, string attribute2)
		{
			return attribute1.Trim() + "=" + attribute2.Trim();
		}

		private StyleTags AddStyleTag(string attribute1, string attribute2, string pois_or_ways)
		{
			var tags2 = MakeTags(attribute1, attribute2);

			var z0 = _tagMapping.GetMinZoom(tags2 + ",", pois_or_ways);
			if (z0 == null) { return null; }

			if (_styleTags.ContainsKey(tags2))
			{
				return _styleTags[tags2];
			}
			// A complete new styleTag added
			var id = _styleTags.Count + 1;
			var z1 = _tagMapping.GetMaxZoom(tags2, pois_or_ways);

			StyleTags newtag = new StyleTags
			{
				Id = id,
				Count = 1,
				Z0 = z0.Value,
				Z1 = z1,
				Tags = tags2
			};

			_styleTags.Add(tags2, newtag);
			return newtag;
		}
	}
}
