// Stand-in for macOS's Foundation: NSLocale, the user's locale read from the process culture.
using System.Globalization;

namespace Foundation
{
    public class NSLocale : NSObject
    {
        readonly CultureInfo culture;

        NSLocale(CultureInfo culture)
        {
            this.culture = culture;
        }

        public static NSLocale CurrentLocale
        {
            get { return new NSLocale(CultureInfo.CurrentUICulture); }
        }

        public string CountryCode
        {
            get
            {
                if (culture.Equals(CultureInfo.InvariantCulture) || culture.IsNeutralCulture)
                {
                    return RegionInfo.CurrentRegion.TwoLetterISORegionName;
                }
                return new RegionInfo(culture.Name).TwoLetterISORegionName;
            }
        }

        /// <summary>
        /// The culture's name, e.g. "de-DE"; null for the invariant culture.
        /// </summary>
        public string CollatorIdentifier
        {
            get { return string.IsNullOrEmpty(culture.Name) ? null : culture.Name; }
        }
    }
}
