/*
 * Loads a map's calibration and returns it as a MapItem, trying two sidecar formats in turn.
 * LoadMapItem first tries a binary ".mapdat" sidecar, then a text calibration file, and falls back
 * to an uncalibrated item. Both readers find their file through GetCalibrationFilePath. Each
 * converts its own field set into a LanraVia CalibrationInfo, choosing a calibration mode from the
 * stored "proj_mode" value. Either reader swallows every exception and returns null, so a broken
 * file makes LoadMapItem move on to the next source instead of failing.
 */
using Qv7;
using Qv7.Declares;
using LanraVia;
using BelviVo;
using LanraVia.Db;
using LanraVia.Geo;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

namespace SylaNor.Maps.Source.Cal
{
	public class CalConverter
	{
		/// <summary>
		/// Tries the sources in a fixed order: .mapdat, then the text calibration file, then an
		/// uncalibrated item. Whichever source wins, Url is set to the original path.
		/// </summary>
		public static MapItem LoadMapItem(string path)
		{
			MapItem mapItem = ReadMapdatFile(path);
			if (mapItem == null)
			{
				mapItem = ReadCalFile(path);
			}
			if (mapItem == null)
			{
				mapItem = MapItem.NewMapNotCalibrated(path);
			}
			mapItem.Url = path;
			return mapItem;
		}

		/// <summary>
		/// Builds the sidecar name from the data file's name and extension. For example,
		/// "/maps/a.png" with "mapdat" gives "/maps/a.calibration.png.mapdat".
		/// </summary>
		private static string GetCalibrationFilePath(string path, string dataExtension)
		{
			string directoryName = Path.GetDirectoryName(path);
			string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(path);
			string extension = Path.GetExtension(path).Replace(".", "");
			string text = Path.Combine(directoryName, fileNameWithoutExtension) + ".calibration." + extension + "." + dataExtension;
			// Only for ".dat" sources whose named sidecar is missing, it takes the first file in
			// the folder with the wanted extension. That file may be unrelated to this map, or
			// null when none exists.
			if (extension.ToLower() == "dat" && !File.Exists(text))
			{
				text = Directory.GetFiles(directoryName, "*." + dataExtension).FirstOrDefault();
			}
			return text;
		}

		/// <summary>
		/// Returns null when no sidecar exists or when anything in deserialising or converting
		/// throws.
		/// </summary>
		private static MapItem ReadMapdatFile(string aLayerSource)
		{
			try
			{
				string text = GetCalibrationFilePath(aLayerSource, "mapdat");
				if (File.Exists(text))
				{
					using (FileStream fileStream = File.OpenRead(text))
					{
						BinaryFormatter binaryFormatter = new BinaryFormatter();
						// The custom binder controls which types the serialized stream may resolve
						// to during deserialisation.
						binaryFormatter.Binder = new Imaging.CalibrationTypeBinder();
						CalibrationInfo calibrationInfo = (CalibrationInfo)binaryFormatter.Deserialize(fileStream);
						LanraVia.Maps.Projection.CalibrationInfo calibrationInfo2 = new LanraVia.Maps.Projection.CalibrationInfo();
						foreach (CalibrationPoint cp in calibrationInfo.CalibrationPoints)
						{
							// Empty points are dropped, so the target list can be shorter than the
							// stored one and indexes may shift. Stored lon/lat become GeoPoint
							// X/Y, and pixel X/Y become MapPoint.
							if (!cp.IsEmpty)
							{
								calibrationInfo2.CalibrationPoints.Add(new LanraVia.Maps.Projection.CalibrationInfo.CalibrationPoint
								{
									GeoPoint = new LanraVia.Maps.Projection.CalibrationInfo.Point
									{
										X = cp.lon,
										Y = cp.lat
									},
									MapPoint = new LanraVia.Maps.Projection.CalibrationInfo.Point
									{
										X = cp.X,
										Y = cp.Y
									}
								});
							}
						}
						calibrationInfo2.Datum7 = calibrationInfo.mapdatum.ToQvxGeoDatum();
						// Each recognised proj_mode sets CalMode and whether the points are in
						// lat/lon. Any other value leaves those properties at their defaults.
						if (calibrationInfo.proj_mode == "geo")
						{
							calibrationInfo2.CalMode = LanraVia.Maps.Projection.CalMode.Proj4;
							calibrationInfo2.ProjParams = calibrationInfo.projparams;
							calibrationInfo2.CalPointsAreLatLon = true;
						}
						else if (calibrationInfo.proj_mode == "simple")
						{
							calibrationInfo2.CalMode = LanraVia.Maps.Projection.CalMode.SimpleLatLon;
							calibrationInfo2.CalPointsAreLatLon = true;
						}
						else if (calibrationInfo.proj_mode == "mapg")
						{
							// With a positive EPSG code, the projection string comes from the
							// projections database. If the lookup yields an empty Source,
							// ProjParams is left unset. Otherwise the grid object supplies its own
							// parameters.
							if (calibrationInfo.mapgrid.EpsgCode > 0)
							{
								ProjParams projParams = new ProjParamsEx(null, QvxApp.DatabaseFactory.ProjectionsDb).FindEpsg(calibrationInfo.mapgrid.EpsgCode);
								if (!string.IsNullOrEmpty(projParams.Source))
								{
									calibrationInfo2.ProjParams = projParams.Source;
								}
							}
							else
							{
								LanraVia.Maps.Projection.GeoGrid geoGrid = calibrationInfo.mapgrid.ToQvxGeoGrid();
								calibrationInfo2.ProjParams = geoGrid.ProjParams;
							}
							calibrationInfo2.CalMode = LanraVia.Maps.Projection.CalMode.Proj4;
							calibrationInfo2.CalPointsAreLatLon = false;
						}
						else if (calibrationInfo.proj_mode == "proj")
						{
							calibrationInfo2.CalMode = LanraVia.Maps.Projection.CalMode.Proj4;
							calibrationInfo2.ProjParams = calibrationInfo.projparams;
							calibrationInfo2.CalPointsAreLatLon = false;
						}
						// Scale is cast to int, so any fractional part is truncated.
						return new MapItem
						{
							Name = calibrationInfo.Name,
							Info = calibrationInfo.header.info,
							Calibration = calibrationInfo2,
							Scale = (int)calibrationInfo.scale_map,
							AreaNorth = calibrationInfo.area.North,
							AreaWest = calibrationInfo.area.West,
							AreaSouth = calibrationInfo.area.South,
							AreaEast = calibrationInfo.area.East
						};
					}
				}
				return null;
			}
			catch (System.Exception)
			{
			}
			// Exceptions from the try block end here, which lets LoadMapItem go on to the text
			// calibration reader.
			return null;
		}

		/// <summary>
		/// Parses a text calibration file of "key=type=value" lines into a typed dictionary. From
		/// that dictionary it builds the calibration points, the mode and the map area. A missing
		/// required key, an unparsable type code, a wrong value type or a duplicate key throws, and
		/// the method returns null.
		/// </summary>
		private static MapItem ReadCalFile(string aLayerSource)
		{
			try
			{
				// Passing an empty extension yields a name that ends in a dot, e.g.
				// "a.calibration.png.".
				string text = GetCalibrationFilePath(aLayerSource, "");
				if (File.Exists(text))
				{
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					string[] array = File.ReadAllLines(text, Encoding.UTF7);
					foreach (string text2 in array)
					{
						// The split limit of 3 keeps any further '=' inside the value. For
						// example, "k=7=a=b" gives key "k", type "7", value "a=b".
						string[] array2 = text2.Split(new char[1]
						{
							'='
						}, 3);
						// Lines with fewer than three parts, such as headers or blank lines, are
						// skipped.
						if (array2.Length != 3)
						{
							continue;
						}
						for (int j = 0; j <= array2.Length - 1; j++)
						{
							array2[j] = array2[j].Trim();
						}
						// An empty value is stored as null. A later cast of it to double or to a
						// number then throws, which aborts the parse.
						if (string.IsNullOrEmpty(array2[2]))
						{
							dictionary.Add(array2[0], null);
							continue;
						}
						object value = null;
						// The middle field is the type code. A non-numeric code throws, and a code
						// outside the handled cases leaves the value null.
						switch ((CalParsOfd)int.Parse(array2[1]))
						{
						case CalParsOfd.Bool:
							value = array2[2] != "o.k.";
							break;
						case CalParsOfd.UChar:
							value = System.Convert.ToByte(array2[2]);
							break;
						case CalParsOfd.ULong:
							value = System.Convert.ToInt64(array2[2]);
							break;
						// Float and Double both become double. This matters because the coordinate
						// and area reads below unbox with (double), and that cast only succeeds
						// for these two types.
						case CalParsOfd.Float:
							value = Units.StringToDouble(array2[2]);
							break;
						case CalParsOfd.Double:
							value = Units.StringToDouble(array2[2]);
							break;
						case CalParsOfd.Text:
							value = array2[2];
							break;
						case CalParsOfd.Markup:
							value = array2[2].Replace("$$break", System.Environment.NewLine);
							break;
						}
						// Dictionary.Add throws on a repeated key, so a duplicate line makes the
						// whole file fail to load.
						dictionary.Add(array2[0], value);
					}
					LanraVia.Maps.Projection.CalibrationInfo calibrationInfo = new LanraVia.Maps.Projection.CalibrationInfo();
					// A second, separate copy of every accepted point is kept in list. The
					// mode-specific rewrites below overwrite entries in CalibrationPoints, and
					// list still holds the values as read.
					List<LanraVia.Maps.Projection.CalibrationInfo.CalibrationPoint> list = new List<LanraVia.Maps.Projection.CalibrationInfo.CalibrationPoint>();
					for (int k = 1; k <= 9; k++)
					{
						string text3 = "point" + k + "_";
						// Up to nine numbered points are read. A point is accepted only when all
						// four keys exist and their sum is not zero, so an all-zero placeholder is
						// skipped. Skipped points shift the indexes of the later ones.
						if (dictionary.ContainsKey(text3 + "xCoord") && dictionary.ContainsKey(text3 + "yCoord") && dictionary.ContainsKey(text3 + "longitude") && dictionary.ContainsKey(text3 + "latitude") && ((double)dictionary[text3 + "xCoord"] + (double)dictionary[text3 + "yCoord"] + (double)dictionary[text3 + "longitude"] + (double)dictionary[text3 + "latitude"]) != 0.0)
						{
							calibrationInfo.CalibrationPoints.Add(new LanraVia.Maps.Projection.CalibrationInfo.CalibrationPoint
							{
								GeoPoint = new LanraVia.Maps.Projection.CalibrationInfo.Point
								{
									X = (double)dictionary[text3 + "longitude"],
									Y = (double)dictionary[text3 + "latitude"]
								},
								MapPoint = new LanraVia.Maps.Projection.CalibrationInfo.Point
								{
									X = (double)dictionary[text3 + "xCoord"],
									Y = (double)dictionary[text3 + "yCoord"]
								}
							});
							list.Add(new LanraVia.Maps.Projection.CalibrationInfo.CalibrationPoint
							{
								GeoPoint = new LanraVia.Maps.Projection.CalibrationInfo.Point
								{
									X = (double)dictionary[text3 + "longitude"],
									Y = (double)dictionary[text3 + "latitude"]
								},
								MapPoint = new LanraVia.Maps.Projection.CalibrationInfo.Point
								{
									X = (double)dictionary[text3 + "xCoord"],
									Y = (double)dictionary[text3 + "yCoord"]
								}
							});
						}
					}
					// alpha_datum and proj_mode must be present, or the lookups throw and the
					// method returns null.
					calibrationInfo.Datum7 = new LanraVia.Maps.Projection.GeoDatum((string)dictionary["alpha_datum"]);
					if ((string)dictionary["proj_mode"] == "geo")
					{
						calibrationInfo.CalMode = LanraVia.Maps.Projection.CalMode.Proj4;
						calibrationInfo.ProjParams = (string)dictionary["geo_projstr"];
						calibrationInfo.CalPointsAreLatLon = true;
					}
					else if ((string)dictionary["proj_mode"] == "mapg")
					{
						LanraVia.Maps.Projection.GeoGrid geoGrid = new LanraVia.Maps.Projection.GeoGrid((string)dictionary["mapgrid_type"], (string)dictionary["alpha_datum"]);
						calibrationInfo.ProjParams = geoGrid.ProjParams;
						calibrationInfo.CalMode = LanraVia.Maps.Projection.CalMode.Proj4;
						calibrationInfo.CalPointsAreLatLon = false;
						// Builds four corners from the read points: geo X from list[0] and
						// list[2], geo Y from list[0] and list[2], and pixels from list[2],
						// list[6] and list[8]. Point 0 keeps its values. Example: list[0] = (10,
						// 50) and list[2] = (11, 49) give corners (10,50), (11,50), (10,49) and
						// (11,49). At least nine accepted points are needed, or the indexing
						// throws.
						calibrationInfo.CalibrationPoints[1].GeoPoint.X = list[2].GeoPoint.X;
						calibrationInfo.CalibrationPoints[2].GeoPoint.X = list[0].GeoPoint.X;
						calibrationInfo.CalibrationPoints[3].GeoPoint.X = list[2].GeoPoint.X;
						calibrationInfo.CalibrationPoints[1].GeoPoint.Y = list[0].GeoPoint.Y;
						calibrationInfo.CalibrationPoints[2].GeoPoint.Y = list[2].GeoPoint.Y;
						calibrationInfo.CalibrationPoints[3].GeoPoint.Y = list[2].GeoPoint.Y;
						calibrationInfo.CalibrationPoints[1].MapPoint.X = list[2].MapPoint.X;
						calibrationInfo.CalibrationPoints[1].MapPoint.Y = list[2].MapPoint.Y;
						calibrationInfo.CalibrationPoints[2].MapPoint.X = list[6].MapPoint.X;
						calibrationInfo.CalibrationPoints[2].MapPoint.Y = list[6].MapPoint.Y;
						calibrationInfo.CalibrationPoints[3].MapPoint.X = list[8].MapPoint.X;
						calibrationInfo.CalibrationPoints[3].MapPoint.Y = list[8].MapPoint.Y;
						// Only the four corner points are kept for the projection.
						calibrationInfo.CalibrationPoints = calibrationInfo.CalibrationPoints.Take(4).ToList();
					}
					else if ((string)dictionary["proj_mode"] == "italy" || (string)dictionary["proj_mode"] == "simple")
					{
						calibrationInfo.CalMode = LanraVia.Maps.Projection.CalMode.SimpleLatLon;
						calibrationInfo.CalPointsAreLatLon = true;
					}
					else if ((string)dictionary["proj_mode"] == "france")
					{
						calibrationInfo.CalMode = LanraVia.Maps.Projection.CalMode.SimpleLatLon;
						calibrationInfo.CalPointsAreLatLon = true;
						// Turns the nine points into a 3×3 geo grid. Columns take the longitudes
						// of list[0..2] and rows take the latitudes of list[0..2]. Pixel positions
						// stay as read. Nine accepted points are required.
						calibrationInfo.CalibrationPoints[3].GeoPoint.X = list[0].GeoPoint.X;
						calibrationInfo.CalibrationPoints[4].GeoPoint.X = list[1].GeoPoint.X;
						calibrationInfo.CalibrationPoints[5].GeoPoint.X = list[2].GeoPoint.X;
						calibrationInfo.CalibrationPoints[6].GeoPoint.X = list[0].GeoPoint.X;
						calibrationInfo.CalibrationPoints[7].GeoPoint.X = list[1].GeoPoint.X;
						calibrationInfo.CalibrationPoints[8].GeoPoint.X = list[2].GeoPoint.X;
						calibrationInfo.CalibrationPoints[8].GeoPoint.Y = list[2].GeoPoint.Y;
						calibrationInfo.CalibrationPoints[7].GeoPoint.Y = list[2].GeoPoint.Y;
						calibrationInfo.CalibrationPoints[6].GeoPoint.Y = list[2].GeoPoint.Y;
						calibrationInfo.CalibrationPoints[5].GeoPoint.Y = list[1].GeoPoint.Y;
						calibrationInfo.CalibrationPoints[4].GeoPoint.Y = list[1].GeoPoint.Y;
						calibrationInfo.CalibrationPoints[3].GeoPoint.Y = list[1].GeoPoint.Y;
						calibrationInfo.CalibrationPoints[2].GeoPoint.Y = list[0].GeoPoint.Y;
						calibrationInfo.CalibrationPoints[1].GeoPoint.Y = list[0].GeoPoint.Y;
					}
					else if ((string)dictionary["proj_mode"] == "proj")
					{
						calibrationInfo.CalMode = LanraVia.Maps.Projection.CalMode.Proj4;
						// The projection string is a fixed prefix followed by the text of
						// alpha_tegen. A null alpha_tegen throws here. The corner rewrite is the
						// same as in the "mapg" branch, and CalPointsAreLatLon is not set.
						calibrationInfo.ProjParams = "+proj=laea +lat_0=53.200 +lon_0=15.000 +x_0=376390.923082 +y_0=3005857.769492 +ellps=WGS84" + dictionary["alpha_tegen"].ToString();
						calibrationInfo.CalibrationPoints[1].GeoPoint.X = list[2].GeoPoint.X;
						calibrationInfo.CalibrationPoints[2].GeoPoint.X = list[0].GeoPoint.X;
						calibrationInfo.CalibrationPoints[3].GeoPoint.X = list[2].GeoPoint.X;
						calibrationInfo.CalibrationPoints[1].GeoPoint.Y = list[0].GeoPoint.Y;
						calibrationInfo.CalibrationPoints[2].GeoPoint.Y = list[2].GeoPoint.Y;
						calibrationInfo.CalibrationPoints[3].GeoPoint.Y = list[2].GeoPoint.Y;
						calibrationInfo.CalibrationPoints[1].MapPoint.X = list[2].MapPoint.X;
						calibrationInfo.CalibrationPoints[1].MapPoint.Y = list[2].MapPoint.Y;
						calibrationInfo.CalibrationPoints[2].MapPoint.X = list[6].MapPoint.X;
						calibrationInfo.CalibrationPoints[2].MapPoint.Y = list[6].MapPoint.Y;
						calibrationInfo.CalibrationPoints[3].MapPoint.X = list[8].MapPoint.X;
						calibrationInfo.CalibrationPoints[3].MapPoint.Y = list[8].MapPoint.Y;
						calibrationInfo.CalibrationPoints = calibrationInfo.CalibrationPoints.Take(4).ToList();
					}
					MapItem mapItem = new MapItem
					{
						Calibration = calibrationInfo
					};
					// Set when any of the four area edges is missing from the file.
					bool flag = false;
					if (dictionary.ContainsKey("mapsheet_name"))
					{
						mapItem.Name = (string)dictionary["mapsheet_name"];
					}
					if (dictionary.ContainsKey("comment"))
					{
						mapItem.Info = (string)dictionary["comment"];
					}
					if (dictionary.ContainsKey("scale"))
					{
						mapItem.Scale = System.Convert.ToInt32(dictionary["scale"]);
					}
					if (dictionary.ContainsKey("Area_N"))
					{
						mapItem.AreaNorth = (double)dictionary["Area_N"];
					}
					else
					{
						flag = true;
					}
					if (dictionary.ContainsKey("Area_W"))
					{
						mapItem.AreaWest = (double)dictionary["Area_W"];
					}
					else
					{
						flag = true;
					}
					if (dictionary.ContainsKey("Area_S"))
					{
						mapItem.AreaSouth = (double)dictionary["Area_S"];
					}
					else
					{
						flag = true;
					}
					if (dictionary.ContainsKey("Area_E"))
					{
						mapItem.AreaEast = (double)dictionary["Area_E"];
					}
					else
					{
						flag = true;
					}
					if (flag)
					{
						// Edges that were read are already on the item. It is handed to
						// ComputeMapArea only when at least one edge was absent.
						mapItem.Calibration.ComputeMapArea(mapItem);
					}
					return mapItem;
				}
			}
			catch (System.Exception)
			{
			}
			return null;
		}
	}
}
