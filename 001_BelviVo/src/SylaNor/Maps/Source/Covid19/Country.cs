using LanraVia.Geo;

namespace SylaNor.Maps.Source.Covid19
{
    /// <summary>
    /// A country by its English name, with the bounding box of its main territory.
    /// </summary>
    public class Country
    {
        public Country(string name, double north, double west, double south, double east, params string[] otherNames)
        {
            Name = name;
            OtherNames = otherNames;
            BoundingBox = new LocationArea(north, west, south, east);
        }

        public string Name { get; }

        /// <summary>
        /// Other names the reports use for it ("US", "Korea, South", "Czechia").
        /// </summary>
        public string[] OtherNames { get; }

        public LocationArea BoundingBox { get; }
    }
}
