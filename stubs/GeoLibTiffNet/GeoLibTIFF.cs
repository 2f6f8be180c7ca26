// Replacement for GeoLibTiffNet (libgeotiff's reading of a GeoTIFF's geo keys), as TiffMapReader
// calls it: the GeoTIFF tags are read with BitMiracle.LibTiff.NET and the image corners are
// placed in model space (map units, or degrees for a geographic model).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using BitMiracle.LibTiff.Classic;

namespace GeoLibTiffNet
{
    public static class GeoLibTIFF
    {
        private const int GTModelTypeGeoKey = 1024;
        private const int GTRasterTypeGeoKey = 1025;
        private const int GTCitationGeoKey = 1026;
        private const int GeographicTypeGeoKey = 2048;
        private const int GeogCitationGeoKey = 2049;
        private const int ProjectedCSTypeGeoKey = 3072;
        private const int PCSCitationGeoKey = 3073;
        private const int ProjectionGeoKey = 3074;
        private const int ProjLinearUnitsGeoKey = 3076;

        private const int ModelTypeGeographic = 2;
        private const int RasterPixelIsPoint = 2;
        private const int UserDefined = 32767;

        /// <summary>
        /// Reads the geo information of the first directory of a GeoTIFF. True when the file ties
        /// its pixels to the model: edgepoints then holds the four image corners (0,0), (width,0),
        /// (0,height), (width,height), each as { pixel x, pixel y, model x, model y }; isLatLon
        /// tells whether the model is geographic; epsg is the coordinate system's code (the
        /// projected one, or the geographic one for a geographic model), epsg_geogcs the
        /// geographic system, epsg_proj the projection and epsg_pcs the linear unit; wkt is the
        /// proj.4 definition of a known epsg code, else left as it is. info lists what was found,
        /// also when the result is false.
        /// </summary>
        public static bool GetGeoInfos(string filename, int width, int height, ref string wkt, ref List<List<double>> edgepoints,
            ref bool isLatLon, ref int epsg, ref int epsg_geogcs, ref int epsg_proj, ref int epsg_pcs, ref string info)
        {
            StringBuilder sb = new StringBuilder();
            using (Tiff tiff = Tiff.Open(filename, "r"))
            {
                if (tiff == null)
                {
                    info = null;
                    return false;
                }
                sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "Image: {0} x {1}", width, height));

                double[] tiepoints = Doubles(tiff, TiffTag.GEOTIFF_MODELTIEPOINTTAG);
                double[] scale = Doubles(tiff, TiffTag.GEOTIFF_MODELPIXELSCALETAG);
                double[] transformation = Doubles(tiff, TiffTag.GEOTIFF_MODELTRANSFORMATIONTAG);
                Dictionary<int, object> keys = ReadGeoKeys(tiff);

                foreach (KeyValuePair<int, object> key in keys)
                {
                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "GeoKey {0}: {1}", key.Key, key.Value));
                }
                if (tiepoints != null)
                {
                    sb.AppendLine("Tiepoints: " + Join(tiepoints));
                }
                if (scale != null)
                {
                    sb.AppendLine("Pixel scale: " + Join(scale));
                }
                if (transformation != null)
                {
                    sb.AppendLine("Transformation: " + Join(transformation));
                }

                int modelType = KeyInt(keys, GTModelTypeGeoKey);
                int projected = KeyInt(keys, ProjectedCSTypeGeoKey);
                int geographic = KeyInt(keys, GeographicTypeGeoKey);
                epsg_geogcs = geographic;
                epsg_proj = KeyInt(keys, ProjectionGeoKey);
                epsg_pcs = KeyInt(keys, ProjLinearUnitsGeoKey);
                isLatLon = modelType == ModelTypeGeographic || (modelType == 0 && projected == 0 && geographic != 0);
                int code = isLatLon ? geographic : projected;
                if (code != 0 && code != UserDefined)
                {
                    epsg = code;
                    string definition = Proj4CSharp.Parameters.EpsgDefinition(code);
                    if (definition != null)
                    {
                        wkt = definition;
                    }
                }
                foreach (int citation in new[] { GTCitationGeoKey, PCSCitationGeoKey, GeogCitationGeoKey })
                {
                    if (keys.TryGetValue(citation, out object text))
                    {
                        sb.AppendLine("Citation: " + text);
                    }
                }
                info = sb.ToString();

                Func<double, double, double[]> toModel;
                if (transformation != null && transformation.Length >= 16)
                {
                    toModel = (i, j) => new[]
                    {
                        transformation[0] * i + transformation[1] * j + transformation[3],
                        transformation[4] * i + transformation[5] * j + transformation[7]
                    };
                }
                else if (tiepoints != null && tiepoints.Length >= 6 && scale != null && scale.Length >= 2)
                {
                    toModel = (i, j) => new[]
                    {
                        tiepoints[3] + (i - tiepoints[0]) * scale[0],
                        tiepoints[4] - (j - tiepoints[1]) * scale[1]
                    };
                }
                else
                {
                    return false;
                }

                // Pixel-is-point ties the model to pixel centres: the image's outer corners lie
                // half a pixel further out.
                double shift = KeyInt(keys, GTRasterTypeGeoKey) == RasterPixelIsPoint ? -0.5 : 0.0;
                edgepoints = new List<List<double>>();
                foreach (double[] corner in new[] { new double[] { 0, 0 }, new double[] { width, 0 }, new double[] { 0, height }, new double[] { width, height } })
                {
                    double[] model = toModel(corner[0] + shift, corner[1] + shift);
                    edgepoints.Add(new List<double> { corner[0], corner[1], model[0], model[1] });
                }
                return true;
            }
        }

        /// <summary>
        /// The geo keys of the GeoKeyDirectory: short values as int, values from the double and
        /// ASCII parameter tags as double, double[] or string.
        /// </summary>
        private static Dictionary<int, object> ReadGeoKeys(Tiff tiff)
        {
            Dictionary<int, object> keys = new Dictionary<int, object>();
            short[] directory = Shorts(tiff, TiffTag.GEOTIFF_GEOKEYDIRECTORYTAG);
            if (directory == null || directory.Length < 4)
            {
                return keys;
            }
            double[] doubles = Doubles(tiff, TiffTag.GEOTIFF_GEODOUBLEPARAMSTAG);
            FieldValue[] asciiField = tiff.GetField(TiffTag.GEOTIFF_GEOASCIIPARAMSTAG);
            string ascii = asciiField?.Last().ToString();
            int count = (ushort)directory[3];
            for (int k = 0; k < count && 4 + k * 4 + 3 < directory.Length; k++)
            {
                int id = (ushort)directory[4 + k * 4];
                int location = (ushort)directory[4 + k * 4 + 1];
                int valueCount = (ushort)directory[4 + k * 4 + 2];
                int offset = (ushort)directory[4 + k * 4 + 3];
                if (location == 0)
                {
                    keys[id] = offset;
                }
                else if (location == (int)TiffTag.GEOTIFF_GEODOUBLEPARAMSTAG && doubles != null && offset + valueCount <= doubles.Length)
                {
                    keys[id] = valueCount == 1 ? (object)doubles[offset] : doubles.Skip(offset).Take(valueCount).ToArray();
                }
                else if (location == (int)TiffTag.GEOTIFF_GEOASCIIPARAMSTAG && ascii != null && offset + valueCount <= ascii.Length)
                {
                    keys[id] = ascii.Substring(offset, valueCount).TrimEnd('|', '\0');
                }
            }
            return keys;
        }

        private static int KeyInt(Dictionary<int, object> keys, int id)
        {
            return keys.TryGetValue(id, out object value) && value is int i ? i : 0;
        }

        private static double[] Doubles(Tiff tiff, TiffTag tag)
        {
            FieldValue[] field = tiff.GetField(tag);
            return field?.Last().ToDoubleArray();
        }

        private static short[] Shorts(Tiff tiff, TiffTag tag)
        {
            FieldValue[] field = tiff.GetField(tag);
            return field?.Last().ToShortArray();
        }

        private static string Join(double[] values)
        {
            return string.Join(", ", values.Select(v => v.ToString("R", CultureInfo.InvariantCulture)));
        }
    }
}
