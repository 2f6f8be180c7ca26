// Replacement for Proj4CSharp: splitting proj.4 definitions into parameters and creating
// projections from proj.4 definitions, WKT or EPSG names, as Proj4, TiffMapReader and the
// calibration pickers ask for. The projection work is handed on to ProjNET.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Proj4CSharp
{
    public static class Proj4CSharp
    {
        public const double DEG_TO_RAD = Math.PI / 180.0;
        public const double RAD_TO_DEG = 180.0 / Math.PI;

        /// <summary>
        /// Why the last ProjectionFactory or ProjectionFactoryFromName call gave null.
        /// </summary>
        public static string ProjectionFactoryError { get; private set; }

        /// <summary>
        /// Splits "+proj=utm +zone=32 +no_defs" into "+proj" => "utm", "+zone" => "32",
        /// "+no_defs" => "", keeping the order of the definition. Keys always start with '+'; a
        /// repeated key keeps its last value.
        /// </summary>
        public static Dictionary<string, string> SplitParametersValues(string proj4params)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            if (string.IsNullOrWhiteSpace(proj4params))
            {
                return result;
            }
            foreach (string token in proj4params.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string item = token.StartsWith("+") ? token : "+" + token;
                if (item.Length == 1)
                {
                    continue;
                }
                int eq = item.IndexOf('=');
                if (eq < 0)
                {
                    result[item] = "";
                }
                else
                {
                    result[item.Substring(0, eq)] = item.Substring(eq + 1);
                }
            }
            return result;
        }

        /// <summary>
        /// Creates a projection from a proj.4 definition or a WKT text; null, with
        /// ProjectionFactoryError set, when the definition cannot be used.
        /// </summary>
        public static IProjection ProjectionFactory(string definition)
        {
            ProjectionFactoryError = null;
            try
            {
                if (string.IsNullOrWhiteSpace(definition))
                {
                    throw new ArgumentException("Empty projection definition.");
                }
                return Projection.Create(definition.Trim());
            }
            catch (Exception ex)
            {
                ProjectionFactoryError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Creates a projection from an "EPSG:code" name, for the codes in Parameters' EPSG table.
        /// </summary>
        public static IProjection ProjectionFactoryFromName(string name)
        {
            ProjectionFactoryError = null;
            string definition = null;
            if (name != null && name.StartsWith("EPSG:", StringComparison.OrdinalIgnoreCase)
                && int.TryParse(name.Substring(5).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int code))
            {
                definition = Parameters.EpsgDefinition(code);
            }
            if (definition == null)
            {
                ProjectionFactoryError = "Unknown projection name: " + name;
                return null;
            }
            return ProjectionFactory(definition);
        }
    }
}
