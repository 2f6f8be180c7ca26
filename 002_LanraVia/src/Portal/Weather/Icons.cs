/*
 * Picks one of nine embedded wind images from the gust and mean wind speed and returns it as the
 * text that ArrayToBase64String produces from the image bytes. The images are read from resource
 * names once, into static arrays, when the class is first initialized. Both inputs are converted
 * from m/s to km/h and compared against four thresholds.
 */
using System.Runtime.CompilerServices;

namespace LanraVia.Portal.Weather
{
    public class Icons
    {
        /// <summary>
        /// Single-digit icons cover one band. The two-digit icons (21, 32, 43, 54) are used when
        /// the gust lies one band above the mean speed.
        /// </summary>
        private static readonly byte[] _windIcon1 = HelperX.ReadImageFromResource("LanraVia.Portal.Weather.Icons.wind1.png", null);

        private static readonly byte[] _windIcon2 = HelperX.ReadImageFromResource("LanraVia.Portal.Weather.Icons.wind2.png", null);

        private static readonly byte[] _windIcon3 = HelperX.ReadImageFromResource("LanraVia.Portal.Weather.Icons.wind3.png", null);

        private static readonly byte[] _windIcon4 = HelperX.ReadImageFromResource("LanraVia.Portal.Weather.Icons.wind4.png", null);

        private static readonly byte[] _windIcon5 = HelperX.ReadImageFromResource("LanraVia.Portal.Weather.Icons.wind5.png", null);

        private static readonly byte[] _windIcon21 = HelperX.ReadImageFromResource("LanraVia.Portal.Weather.Icons.wind21.png", null);

        private static readonly byte[] _windIcon32 = HelperX.ReadImageFromResource("LanraVia.Portal.Weather.Icons.wind32.png", null);

        private static readonly byte[] _windIcon43 = HelperX.ReadImageFromResource("LanraVia.Portal.Weather.Icons.wind43.png", null);

        private static readonly byte[] _windIcon54 = HelperX.ReadImageFromResource("LanraVia.Portal.Weather.Icons.wind54.png", null);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetWindIcon(float gust_ms, float speed_ms)
        {
            // The factor 3.6 converts m/s to km/h. For example, 4 m/s gives 14.4 km/h, which is
            // exactly the first threshold, so it still selects wind1.
            double gust = gust_ms * 3.6;
            double speed = speed_ms * 3.6;

            // A gust of exactly zero is replaced by the mean speed, so only a single-band icon can
            // result.
            if (gust == 0)
                gust = speed;

            // The thresholds equal 4, 8, 12 and 17 m/s, and each upper bound is inclusive.
            double t1 = 14.4;
            double t2 = 28.8;
            double t3 = 43.2;
            double t4 = 61.2;

            if (gust <= t1)
            {
                return _windIcon1.ArrayToBase64String();
            }
            else if (gust <= t2)
            {
                // For example, a gust of 6 m/s (21.6) with a speed of 3 m/s (10.8) gives wind21.
                if (speed <= t1)
                {
                    return _windIcon21.ArrayToBase64String();
                }
                else
                {
                    return _windIcon2.ArrayToBase64String();
                }
            }
            else if (gust <= t3)
            {
                if (speed <= t2)
                {
                    return _windIcon32.ArrayToBase64String();
                }
                else
                {
                    return _windIcon3.ArrayToBase64String();
                }
            }
            else if (gust <= t4)
            {
                if (speed <= t3)
                {
                    return _windIcon43.ArrayToBase64String();
                }
                else
                {
                    return _windIcon4.ArrayToBase64String();
                }
            }
            else
            {
                // A gust above 61.2 km/h falls through to the last band.
                if (speed <= t4)
                {
                    return _windIcon54.ArrayToBase64String();
                }
                else
                {
                    return _windIcon5.ArrayToBase64String();
                }
            }
        }

    }
}
