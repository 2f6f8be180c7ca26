using System;
using System.Linq;

namespace LanraVia.Geo
{
    /// <summary>
    /// The address of a place as a search found it: the whole formatted text (Default) and the
    /// parts that were given. Short names a mark, Long is the full text.
    /// </summary>
    public class Address
    {
        public string Default { get; set; }

        public string City { get; set; }

        public string Country { get; set; }

        public string CountryCode { get; set; }

        public string Continent { get; set; }

        /// <summary>
        /// The first part of the formatted address ("Hauptstr. 1, 80331 München" gives
        /// "Hauptstr. 1"); without one, the city or country.
        /// </summary>
        public string Short
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(Default))
                    return Default.Split(',')[0].Trim();
                return !string.IsNullOrWhiteSpace(City) ? City : Country;
            }
        }

        /// <summary>
        /// The formatted address; without one, the given parts joined with commas.
        /// </summary>
        public string Long
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(Default))
                    return Default.Trim();
                var parts = new[] { City, Country, Continent }.Where(p => !string.IsNullOrWhiteSpace(p));
                return string.Join(", ", parts);
            }
        }

        /// <summary>
        /// Names the mark after the address (Short) and puts the full text (Long) into its info.
        /// </summary>
        public void ApplyToMark(LanraVia.Db.IMark mark)
        {
            if (!string.IsNullOrWhiteSpace(Short))
                mark.Name = Short;
            if (!string.IsNullOrWhiteSpace(Long))
                mark.Info = Long;
        }

        public override string ToString() => Long;
    }
}
