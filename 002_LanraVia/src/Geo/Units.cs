/*
 * Converts the program's internal measurements (meters, km/h, degrees, square kilometers) into
 * display strings in the user's chosen units, and parses user input back into internal units. Init
 * reads a combination of eUnits flags and sets static pairs of unit text and conversion factor;
 * every formatting and parsing method reads these, so the choice made by the last Init call holds
 * program-wide, and before any call the fields keep their defaults of km, km/h, m and km^2.
 * Formatters divide the internal value by the factor, pick the number of decimals by magnitude and
 * append the unit text, while parsers multiply by the same factor. The class also formats numbers
 * with a fixed US culture, builds relative date and age phrases from localized resources, formats
 * file sizes, and rounds map scale values.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace LanraVia.Geo
{
  // -------------------------------------
  public static class Units
  {
    /// <summary>
    /// Flag values combine one choice per category; Init checks the flags one by one, so when two
    /// flags of the same category are set, the one checked later wins.
    /// </summary>
    [Flags]
    public enum eUnits
    {
      DistKilometer = 2,
      DistMeter = 4,
      DistMiles = 8,
      DistNauticmiles = 16,
      SpeedKilometerHour = 32,
      SpeedMeterSecond = 64,
      SpeedMilesHour = 128,
      SpeedKnots = 256,
      AltMeter = 512,
      AltFeet = 1024,
      CourseGeo = 2048,
      CourseMag = 4096,
      CourseRound0 = 8192,
      CourseRound1 = 16384,
      AreaSquareKilometer = 32768,
      AreaSquareMeter = 65536,
      AreaAr = 131072,
      AreaHectar = 262144,
      CoordinateWgs84 = 524288,
      CoordinatePixel = 2097152,
      DistMilliMeter = 4194304,
      CoordinateMeterBottomToTop = 8388608,
      CoordinateMeter = 16777216,
      CoordinatePixel_YUp = 33554432,
      AreaSquareMiles = 134217728,
      AreaSquareInch = 268435456,
      // The names the program and the map sources use for the same units; the settings' general
      // units km, Meter and mile set the speeds with the distances.
      km = DistKilometer | SpeedKilometerHour,
      /// <summary>
      /// Aliases below share the numeric value of the member they name, so they are the same value
      /// under another name and compare equal to it.
      /// </summary>
      Km = DistKilometer,
      Meter = DistMeter | SpeedKilometerHour,
      mile = DistMiles | SpeedMilesHour,
      km2 = AreaSquareKilometer,
      Hectar = AreaHectar,
      mile2 = AreaSquareMiles,
      Inch2 = AreaSquareInch,
      Coord = CoordinateWgs84,
      LatLng = CoordinateWgs84,
      Degree = CoordinateWgs84,
      Pixel = CoordinatePixel,
      MapPixel = CoordinatePixel,
      eUnitPixel = CoordinatePixel,
      CoordinatePixel_YDown = CoordinatePixel,
      PixelMercator = CoordinatePixel,
      m = CoordinatePixel,
      eUnitMM = DistMilliMeter,
      /// <summary>
      /// Preset combinations: Metric gives km, km/h, geographic course, whole-degree rounding and
      /// hectares; it sets no altitude flag, so Init leaves the altitude unit unchanged.
      /// </summary>
      Metric = DistKilometer | SpeedKilometerHour | CourseGeo | CourseRound0 | AreaHectar,
      Nautical = DistNauticmiles | SpeedKnots | CourseGeo | CourseRound0 | AreaHectar,
      English = DistMiles | SpeedMilesHour | CourseGeo | CourseRound0 | AreaHectar
    }

    /// <summary>
    /// Selects the notation used to show or enter coordinates; the aliases after Swiss_Grid map
    /// further names onto the same values.
    /// </summary>
    public enum eCoordinatesystem
    {
      DDDDD = 0,
      DDMMM = 1,
      DDMMSS = 2,
      UTM = 3,
      French = 4,
      Metergrid = 5,
      MGRS = 6,
      CH1903 = 7,
      GaussKrueger3 = 8,
      AustriaM28 = 9,
      AustriaM31 = 10,
      AustriaM34 = 11,
      NZ = 12,
      DK = 13,
      Swiss_Grid = 14,
      // The names the program uses for the same systems.
      WGS84 = DDMMM,
      Wgs1984 = DDMMM,
      Metric = Metergrid,
      Gauss_Krueger = GaussKrueger3,
      DHDN = GaussKrueger3,
      NATO_MGRS = MGRS
    }

    /// <summary>
    /// Auto lets FormatSizeMem choose the largest binary unit the size reaches; the other values
    /// force a unit.
    /// </summary>
    public enum eSizeUnit
    {
      Auto,
      Bytes,
      Kilobytes,
      Megabytes,
      Gigabytes,
      MegaPixel
    }

    public enum eGridUnit
    {
      Meter,
      Degree,
      Minute,
      Second
    }

    public enum eLatLon
    {
      eLat = 0,
      eLon = 1,
      eLatLon = 2,
      eRechts = 3,
      eHoch = 4
    }

    // -----------------------
    public static string Degree = "°";
    public static string LetterN = "N";
    public static string LetterS = "S";
    /// <summary>
    /// The letter for east is the upper-cased first character of the localized word for east, so
    /// the wind rose uses the local letter, while N, S and W stay fixed.
    /// </summary>
    public static string LetterO = LanraVia.Localization.AppResources.CoordinatesEast.Substring(0, 1).ToUpper();
    public static string LetterW = "W";
    /// <summary>
    /// Degrees to microdegrees, the whole-number unit of coordinates in Mapsforge files.
    /// </summary>
    public const int conv_fact = 1000000;

    // -----------------------
    static double               area_fact = 1.0;
    static string               area_text = "km^2";
    /// <summary>
    /// Kilometers per displayed distance unit: 1 for km, 0.001 for m, 1.609344 for miles, 1.852 for
    /// nautical miles; formatters divide by it, parsers multiply.
    /// </summary>
    static double               dist_fact = 1.0;
    static string               dist_text = "km";
    static double               speed_fact = 1.0;
    static string               speed_text = "km/h";
    /// <summary>
    /// Meters per displayed altitude unit: 1 for meters, 0.3048 for feet.
    /// </summary>
    static double               alt_fact = 1.0;
    /// <summary>
    /// Set to 0.3048 when altitude is shown in meters and to 1 when shown in feet, the reverse
    /// pairing of alt_fact.
    /// </summary>
    static double               alt_fact_1 = 1.0;
    static string               alt_text = "m";
    static int                  course_decimals = 0;

    /// <summary>
    /// Fixed en-US culture so numbers are written and read with a '.' decimal point whatever the
    /// device culture.
    /// </summary>
    static CultureInfo             ci_us = new CultureInfo("en-US");

    /// <summary>
    /// Captions are read from the localized resources once, when the type is first initialized.
    /// </summary>
    static string               area_capt = LanraVia.Localization.AppResources.TextArea;
    static string               dist_capt = LanraVia.Localization.AppResources.TextDistance;
    static string               speed_capt = LanraVia.Localization.AppResources.TextSpeed;
    static string               alt_capt = LanraVia.Localization.AppResources.TextAltitude;
    static string               course_text = "m";
    static string               course_capt = LanraVia.Localization.AppResources.TextCourse;

    /// <summary>
    /// Both arrays are filled on the first ToStringAge call from '|'-separated resource strings and
    /// reused afterwards.
    /// </summary>
    static string[]    time_phrases = null;
    static string[]    time_phrases_one = null;

    /// <summary>
    /// Ascending ladder of "nice" scale values; RoundScaleValue relies on the ascending order to
    /// return the first value at or above its input.
    /// </summary>
    static double[]    _scaleValues = { 0.01, 0.025, 0.05, 0.075, 
                                        0.1,  0.25,  0.5,  0.75,
                                       1,     2.5,   5,    7.5,
                                       10,    25,    50,   75,
                                       100,   250,   500,  750,
                                        1000,  2500,  5000, 7500,
                                        10000, 25000, 50000,
                                       75000, 100000, 250000 ,0.5e+6, 7.5e+5,
                                       1e+6, 2.5e+6, 5e+6, 7.5e+6, 1e+7,2.5e+7, 5e+7, 7.5e+7 };

    /// <summary>
    /// Each category is tested in turn and only overwritten when one of its flags is present, so a
    /// flag set without, say, an altitude flag keeps the previous altitude unit. Example: Nautical
    /// sets "nm" with 1.852, "kt" with 1.852, course_decimals 0 and "ha" with 0.01.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void Init(eUnits current_units)
    {
      // HelperX.IsFlagSet is called with the whole flag set and one single flag of the category.
      if (HelperX.IsFlagSet((int)current_units, (int)eUnits.DistKilometer))
      {
        Units.dist_text = "km";
        Units.dist_fact = 1;
      }
      if (HelperX.IsFlagSet((int)current_units, (int)eUnits.DistMeter))
      {
        Units.dist_text = "m";
        Units.dist_fact = 0.001f;
      }
      if (HelperX.IsFlagSet((int)current_units, (int)eUnits.DistMiles))
      {
        Units.dist_text = "mi";
        Units.dist_fact = 1.609344;
      }
      if (HelperX.IsFlagSet((int)current_units, (int)eUnits.DistNauticmiles))
      {
        Units.dist_text = "nm";
        Units.dist_fact = 1.852;
      }
      if (HelperX.IsFlagSet((int)current_units, (int)eUnits.SpeedKilometerHour))
      {
        Units.speed_text = "km/h";
        Units.speed_fact = 1.0;
      }
      if (HelperX.IsFlagSet((int)current_units, (int)eUnits.SpeedMeterSecond))
      {
        Units.speed_text = "m/s";
        Units.speed_fact = 3.6f;
      }
      if (HelperX.IsFlagSet((int)current_units, (int)eUnits.SpeedMilesHour))
      {
        Units.speed_text = "mp/h";
        Units.speed_fact = 1.609344;
      }

      if (HelperX.IsFlagSet((int)current_units, (int)eUnits.SpeedKnots))
      {
        Units.speed_text = "kt";
        Units.speed_fact = 1.852;
      }

      // The altitude factors are meters per display unit; alt_fact_1 is set as the opposite pair
      // of alt_fact.
      if (HelperX.IsFlagSet((int)current_units, (int)eUnits.AltMeter))
      {
        Units.alt_text = "m";
        Units.alt_fact = 1.0;
        Units.alt_fact_1 = 0.3048;
      }
      if (HelperX.IsFlagSet((int)current_units, (int)eUnits.AltFeet))
      {
        Units.alt_text = "ft";
        Units.alt_fact = 0.3048;
        Units.alt_fact_1 = 1.0;
      }
      // Only the rounding flags change the course; CourseGeo and CourseMag are not read here.
      if (HelperX.IsFlagSet((int)current_units, (int)eUnits.CourseRound0))
      {
        Units.course_decimals = 0;
      }
      if (HelperX.IsFlagSet((int)current_units, (int)eUnits.CourseRound1))
      {
        Units.course_decimals = 1;
      }
      // Area factors are square kilometers per display unit, e.g. 0.01 for hectares,
      // 2.589988110336 for square miles and 6.4516e-10 for square inches.
      if (HelperX.IsFlagSet((int)current_units, (int)eUnits.AreaSquareKilometer))
      {
        Units.area_text = "km^2";
        Units.area_fact = 1.0;
      }
      if (HelperX.IsFlagSet((int)current_units, (int)eUnits.AreaSquareMeter))
      {
        Units.area_text = "m^2";
        Units.area_fact = 0.000001f;
      }
      if (HelperX.IsFlagSet((int)current_units, (int)eUnits.AreaAr))
      {
        Units.area_text = "ar";
        Units.area_fact = 0.0001f;
      }
      if (HelperX.IsFlagSet((int)current_units, (int)eUnits.AreaHectar))
      {
        Units.area_text = "ha";
        Units.area_fact = 0.01f;
      }
      if (HelperX.IsFlagSet((int)current_units, (int)eUnits.AreaSquareMiles))
      {
        Units.area_text = "mi^2";
        Units.area_fact = 2.589988110336;
      }
      if (HelperX.IsFlagSet((int)current_units, (int)eUnits.AreaSquareInch))
      {
        Units.area_text = "in^2";
        Units.area_fact = 6.4516e-10;
      }
    }

    /// <summary>
    /// Read-only views of the state Init sets; values reflect the last Init call.
    /// </summary>
    public static string DistText { [MethodImpl(MethodImplOptions.NoInlining)] get { return Units.dist_text; } }
    public static string SpeedText { [MethodImpl(MethodImplOptions.NoInlining)] get { return Units.speed_text; } }
    public static string AltText { [MethodImpl(MethodImplOptions.NoInlining)] get { return Units.alt_text; } }
    public static string AreaText { [MethodImpl(MethodImplOptions.NoInlining)] get { return Units.area_text; } }

    /// <summary>
    /// Factors convert a display value to the internal unit by multiplication (km, km/h, meters,
    /// km^2) and back by division.
    /// </summary>
    public static double DistFactor { [MethodImpl(MethodImplOptions.NoInlining)] get { return Units.dist_fact; } }
    public static double SpeedFactor { [MethodImpl(MethodImplOptions.NoInlining)] get { return Units.speed_fact; } }
    public static double AltFactor { [MethodImpl(MethodImplOptions.NoInlining)] get { return Units.alt_fact; } }
    public static double AltFactor1 { [MethodImpl(MethodImplOptions.NoInlining)] get { return Units.alt_fact_1; } }
    public static double AreaFactor { [MethodImpl(MethodImplOptions.NoInlining)] get { return Units.area_fact; } }


    /// <summary>
    /// Builds a spoken-style distance that ignores the configured units and is always metric,
    /// coarser the larger the distance.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string ToStringDistSpeech(double s_meter, bool short_units = false)
    {
      string sm = short_units ? "m" : " meter";
      string sk = short_units ? "km" : " kilometer";
      double km = s_meter / 1000;
      // Zero returns a bare "0" with no unit.
      if (s_meter == 0)
        return "0";
      // Convert.ToInt32 rounds to the nearest integer with ties to even, so 74 m gives 7 and "70
      // meter", 275 m gives 5.5, rounded to 6, so "300 meter", and 950 m gives 9.5, rounded to 10,
      // so "1000 meter".
      if (s_meter < 100)
        return (Convert.ToInt32(s_meter / 10) * 10).ToString() + sm;
      if (s_meter < 500)
        return (Convert.ToInt32(s_meter / 50) * 50).ToString() + sm;
      if (s_meter < 1000)
        return (Convert.ToInt32(s_meter / 100) * 100).ToString() + sm;
      // From 1 km up to 10 km one decimal is kept, e.g. 1500 m gives "1.5 kilometer" with the
      // current culture's decimal separator.
      if (s_meter < 10000)
        return km.ToString("0.0") + sk;
      return km.ToString("0") + sk;
    }

    /// <summary>
    /// Dates with a year of 2000 or earlier, including the default DateTime, return an empty
    /// string.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string ToStringDatetime(DateTime date)
    {
      if (date.Year > 2000)
      {
        return date.ToString();
      }
      return string.Empty;
    }

    /// <summary>
    /// x is the distance in display units: meters divided by the kilometer factor and by 1000.
    /// Example with miles: 5000 m / 1.609344 / 1000 is 3.107, which prints as "3.11mi".
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string ToStringDist(this double s_meter, bool no_unit = false, bool meter_below_1km = false, bool empty_if_0 = false, bool dont_round_meter = false)
    {
      double x = s_meter / Units.dist_fact / 1000;   
      // The non-short-circuit & evaluates both operands; the result is the same as &&.
      if (x == 0 & empty_if_0)
        return "";
      string s = "";
      if (x < 1)
      {
        // Meter output below 1 km only applies when the display unit is kilometers (factor 1);
        // with other units the fraction is shown with two decimals.
        if (meter_below_1km && dist_fact == 1)
        {
          // Without dont_round_meter the value is floored to steps of 10, 50 or 100 m: 87 gives
          // 80, 270 gives 250, 470 gives 400; with it, Convert.ToInt32 rounds to the nearest meter
          // with ties to even.
          if (dont_round_meter)
            s_meter = Convert.ToInt32(s_meter);
          else
          if (s_meter < 100)
            s_meter = Math.Floor(s_meter / 10) * 10;
          else
          if (s_meter < 300)
            s_meter = Math.Floor(s_meter / 50) * 50;
          else
            s_meter = Math.Floor(s_meter / 100) * 100;
          // This branch appends a literal "m" and returns early, so no_unit has no effect here.
          return s_meter.ToString() + "m";
        }
        else
          s = x.ToString("0.00");
      }
      else
      if (x < 10)
        s = x.ToString("0.00");
      else
      if (x < 100)
        s = x.ToString("0.0");
      else
        s = x.ToString("0");
      if (!no_unit)
        s += Units.dist_text;
      return s;
    }

    /// <summary>
    /// Display-unit distance with two decimals and no unit, using the same conversion as
    /// ToStringDist.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string ToStringDist00(double s_meter)
    {
      return (s_meter / Units.dist_fact / 1000).ToString("0.00");
    }

    /// <summary>
    /// Returns null when only_if_not_zero is set and the change is zero; the grade percentage is
    /// only appended when dist_m is non-zero, which avoids dividing by zero.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string ToStringAltChange(double alt_change_m, double dist_m, bool only_if_not_zero)
    {
      string s = null;
      if (!only_if_not_zero || alt_change_m != 0)
      {
        s = ToStringAlt(alt_change_m);
        if (dist_m != 0)
        {
          // Floor is applied before Abs: -15 m over 200 m gives -7.5, floored to -8, shown as
          // "8%", while +15 m gives 7.5, floored to 7.
          double v = Math.Abs(Math.Floor(alt_change_m / dist_m * 100));
          s += " (" + v.ToString() + "%)";
        }
      }
      return s;
    }

    // ToStringCount
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string ToStringCount(int count)
    {
      // The "#,#" custom format yields an empty string for 0, and groups thousands with the
      // current culture's separator otherwise.
      return count.ToString("#,#");
    }

    // ToStringCount
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string ToStringCount(double count)
    {
      return count.ToString("#,#");
    }

    // ToStringMapscale
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string ToStringMapscale(int scale)
    {
      // Zero returns an empty string; integer division drops the last three digits, so 25678
      // becomes 25000 and prints as "1:25,000" with the current culture's grouping.
      if (scale == 0)
        return "";
      scale = scale / 1000 * 1000;
      return scale.ToString("1:#,#");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string MapScaleLegend(int scale)
    {
      // At scale 1:n, 10 cm on the map is n times 0.1 m, which is n/10000 km; 1:50000 gives
      // "10cm=5.0km".
      if (scale == 0)
        return "";
      return string.Format("10cm={0}km", (scale / 10000.0f).ToString("0.0"));
    }

    // ToStringInclination
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string ToStringInclination(int inclination_percent, bool only_if_not_zero)
    {
      // The leading space lets the result be appended directly to other text; zero with
      // only_if_not_zero yields an empty string.
      if (!only_if_not_zero || inclination_percent != 0)
        return " " + inclination_percent.ToString() + "%";
      return string.Empty;
    }

    // ToStringDistCourseRose
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string ToStringDistCourseRose(double s_meter, double course)
    {
      // The distance uses ToStringDist defaults, so values under the display unit show as
      // fractions instead of meters.
      return ToStringDist(s_meter, false, false) + " " + ToStringCourseWindrose(course);
    }

    // ToStringDistCourse
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string ToStringDistCourse(double s_meter, double course, bool meter_below_1km = false)
    {
      // Distance with course in degrees directly followed by the compass point, with no space
      // between them; meters below 1 km are rounded to whole meters.
      return ToStringDist(s_meter, false, meter_below_1km,false,true) + " " + ToStringCourse(course) + ToStringCourseWindrose(course);
    }

    // ToStringDistCourse2
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string ToStringDistCourse2(double s_meter, double course)
    {
      // Same as ToStringDistCourseRose plus the numeric course, with distance and course on
      // separate lines.
      return ToStringDist(s_meter, false, false) + "\n" + ToStringCourse(course) + ToStringCourseWindrose(course);
    }

    // ToStringPace
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string ToStringPace(double s_kmh)
    {
      // Pace is minutes per kilometer whatever the configured units; values above 20 (speeds under
      // 3 km/h) print as "-", and 12 km/h gives "5.0".
      double v = SpeedToPace(s_kmh);
      if (v > 20)
        return "-";
      return v.ToString("0.0");
    }

    // SpeedToPace
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static double SpeedToPace(double speed_kmh)
    {
      // Zero or negative speeds return 0 instead of dividing by zero, so ToStringPace shows "0.0"
      // for a standstill.
      if (speed_kmh <= 0)
        return 0;
      return 1.0 / speed_kmh * 60.0;
    }

    // ToStringSpeed
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string ToStringSpeed(this double s_kmh, bool no_unit = false, bool speed_is_metersecond = false)
    {
      // NaN is treated as 0, so it prints as "0" plus the unit.
      if (Double.IsNaN(s_kmh))
        s_kmh = 0;
      string s = null;
      double x;
      // With speed_is_metersecond the input is first scaled by 3.6 into km/h, then divided by the
      // speed factor for display.
      if (speed_is_metersecond)
        x = (s_kmh * 3.6) / Units.speed_fact;
      else
        x = s_kmh / Units.speed_fact;
      // The zero test is on the raw input so a stopped value prints "0"; below 10 one decimal is
      // kept (16 km/h in mp/h is 9.94, printed as "9.9"), from 10 up "#,#" drops decimals.
      if (s_kmh == 0)
        s = "0";
      else
      if (x < 10)
        s = x.ToString("0.0");
      else
        s = x.ToString("#,#");
      // The unit text is appended without a space.
      if (!no_unit)
        s += Units.speed_text;
      return s;
    }

    // ToStringCourse
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string ToStringCourse(double s_degree)
    {
      // NaN becomes 0; the course is rounded to the number of decimals set by the CourseRound
      // flags before HelperX.Fix360 is applied to it.
      if (Double.IsNaN(s_degree))
        s_degree = 0;
      s_degree = Math.Round(s_degree,course_decimals);
      HelperX.Fix360(ref s_degree);
      return s_degree.ToString() + Units.Degree;
    }

    // ToStringCourseWindrose
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string ToStringCourseWindrose(double sp)
    {
      // NaN gives an empty string; otherwise the circle is split into 16 sectors of 22.5 degrees,
      // each centered on its compass point, so boundaries lie at 11.25 plus multiples of 22.5.
      if (Double.IsNaN(sp))
        return "";
      HelperX.Fix360(ref sp);
      // Example: 100 degrees fails every test up to 78.75 and passes 101.25, giving the east
      // letter.
      if (sp < 11.25)
        return LetterN;// "N";
      if (sp < 33.75)
        return LetterN+LetterN+LetterO;// "NNE";
      if (sp < 56.25)
        return LetterN+LetterO;//"NE";
      if (sp < 78.75)
        return LetterO+LetterN+LetterO;// "ENE";
      if (sp < 101.25)
        return LetterO; //"E";
      if (sp < 123.75)
        return LetterO+LetterS+LetterO;//"ESE";
      if (sp < 146.25)
        return LetterS+LetterO;//"SE";
      if (sp < 168.75)
        return LetterS+LetterS+LetterO;//"SSE";
      if (sp < 191.25)
        return LetterS;// "S";
      if (sp < 213.75)
        return LetterS+LetterS+LetterW;// "SSW";
      if (sp < 236.25)
        return LetterS+LetterW;// "SW";
      if (sp < 258.75)
        return LetterW+LetterS+LetterW;// "WSW";
      if (sp < 281.25)
        return LetterW;// "W";
      if (sp < 303.75)
        return LetterW+LetterN+LetterW;// "WNW";
      if (sp < 326.25)
        return LetterN+LetterW;// "NW";
      if (sp < 348.75)
        return LetterN+LetterN+LetterW;// "NNW";
      // The top sector from 348.75 wraps back to north, matching the first sector below 11.25.
      if (sp >= 348.75)
        return LetterN;// "N";
      return "";
    }

    // ToStringCoordinateForSend
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string ToStringCoordinateForSend(Coordinate coo, string name, string message)
    {
      // Without a valid position the text falls back to name, the localized no-position message
      // and message, trimmed so empty parts leave no outer blanks.
      if (!coo.IsOk)
      {
        return string.Format("{1} {0} {2}", LanraVia.Localization.AppResources.TextNoGpsPosition, name, message).Trim() ;
      }
      DateTime dt = coo.Datetime;
      // A timestamp from an earlier year than the current UTC year is replaced by the current UTC
      // time.
      if (dt.Year < DateTime.UtcNow.Year)
        dt = DateTime.UtcNow;

      // The name comes first, then the UTC date, coordinate, altitude, speed, course and message;
      // Trim removes blanks left by an empty name or message.
      return string.Format("{5} {0} {1} {2} {3} {4} {6}", 
        HelperX.DateToString(dt,false)+" utc",
        Coordinatesystems.ToStringCoo(coo),
        ToStringAlt(coo.Altitude),
        ToStringSpeed(coo.Speed),
        ToStringCourse(coo.Course),
        name,
        message).Trim();
    }

    // ToStringLocation
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string ToStringLocation(this Coordinate coo)
    {
      // Multi-line summary of a position; the accuracies use ToStringDist with meter_below_1km, so
      // small values read in meters when distances are in km.
      if (!coo.IsOk)
      {
        return LanraVia.Localization.AppResources.TextNoGpsPosition;
      }

      return string.Format("{0}\n{1} {2}\n{3} {4}\nAccuracy h/v: {5}/{6}"
        , coo.Datetime.ToString()
        , Coordinatesystems.ToStringCoo(coo)
        , ToStringAlt(coo.Altitude)
        , ToStringSpeed(coo.Speed)
        , ToStringCourse(coo.Course)
        , ToStringDist(coo.More.HorizontalAccuracy,false,true)
        , ToStringDist(coo.More.VerticalAccuracy,false,true));
    }

    // ToStringCoordinateBing
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string ToStringCoordinateBing(Coordinate coo)
    {
      // Builds a map-search query link with latitude and longitude in US format and five decimals.
      return string.Format("http://maps.live.com/?where1={0},{1}", FormatDouble5US(coo.Latitude), FormatDouble5US(coo.Longitude));
    }

    // ToStringTimeOffset
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string ToStringTimeOffset(double offsethours)
    {
      // Zero returns empty; negatives carry their own minus sign from "#h" (-3 gives "-3h"),
      // positives get an explicit plus (2 gives "+2h").
      if (offsethours == 0)
        return string.Empty;
      if (offsethours < 0)
        return offsethours.ToString("#h");
      return offsethours.ToString("+#h");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string ToStringTimeOffset(Coordinate coo)
    {
      // A non-zero GMT offset is preferred and labeled "gmt"; otherwise the current time zone
      // offset is used and labeled "local".
      string postfix = (coo.More.GmtTimezomeOffset != 0) ? "gmt" : "local";
      float v = (coo.More.GmtTimezomeOffset != 0) ? coo.More.GmtTimezomeOffset : coo.More.CurrentTimezomeOffset;
      return postfix + ToStringTimeOffset(v);
    }

    // ToStringAlt
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string ToStringAlt(this double s_meter, bool no_unit = false, bool no_fractions = false)
    {
      // NaN returns a bare "0" without unit.
      if (Double.IsNaN(s_meter))
        return "0";
      // m holds the fractional part of the meter input; decimals are only shown when that part is
      // non-zero and no_fractions is false.
      double m = s_meter - Math.Truncate(s_meter);
      if (no_fractions || m == 0)
        m = 0;
      string format = (m != 0) ? "#,#.##" : "#,#";
      // The value is converted to the display unit and rounded to two decimals. Example in feet:
      // 100 m is 328.08 ft, printed as "328ft" because the input has no fraction, while 100.5 m
      // prints as "329.72ft".
      double nn = Math.Round((s_meter / Units.alt_fact), 2);
      // A rounded zero is written as "0" because "#,#" would yield an empty string.
      string s = (nn == 0) ? "0" : nn.ToString(format);
      if (!no_unit)
        s += Units.alt_text;
      return s;
    }

    // ToStringUnit
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string ToStringUnit(double s_value, String unit)
    {
      // Divides by the altitude factor like ToStringAlt, always allows up to two decimals, and
      // appends the given unit text as is.
      if (Double.IsNaN(s_value))
        return "0";
      string format = "#,#.##";
      double nn = Math.Round((s_value / Units.alt_fact), 2);
      String s = (nn == 0) ? "0" : nn.ToString(format);
      return s + unit;
    }

    // ParseUnit
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool ParseUnit(String value_string, String unit, out double value_unit)
    {
      double d;
      // The input first passes through HelperX.Filter_digitcomma; on failure the out value is 0
      // and the result false.
      if (double.TryParse(HelperX.Filter_digitcomma(value_string), out d))
      {
        value_unit = d;
        return true;
      }
      value_unit = 0;
      return false;
    }

    // ParseAlt
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool ParseAlt(String alt_string, out double alt_meter)
    {
      double d;
      if (double.TryParse(HelperX.Filter_digitcomma(alt_string), out d))
      {
        // Input is in the display altitude unit and is multiplied back to meters: "1000" in feet
        // gives 304.8 m.
        alt_meter = d * Units.alt_fact;
        return true;
      }
      alt_meter = 0;
      return false;
    }

    // ParseAlt
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static double ParseAlt(String alt_string)
    {
      // Returns 0 when parsing fails, so a failed parse and a real zero look the same.
      double alt;
      ParseAlt(alt_string, out alt);
      return alt;
    }

    // ParseSpeed
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static double ParseSpeed(String speed_string)
    {
      // The parsed display-unit speed is multiplied by the speed factor to return km/h; unparsable
      // input returns 0.
      double f;
      if (double.TryParse(HelperX.Filter_09(speed_string), out f))
      {
        return f * Units.speed_fact;
      }
      return 0;
    }

    // ParseCourse
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static double ParseCourse(String course_string)
    {
      // The number is returned as degrees without rounding or wrapping; unparsable input returns
      // 0.
      double course;
      if (double.TryParse(HelperX.Filter_09(course_string), out course))
      {
        return course;
      }
      return 0;
    }

    // ToStringArea
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string ToStringArea(double s_squarekilometer, bool no_unit = false)
    {
      // Zero or negative areas yield an empty string, unit included.
      string s = string.Empty;
      if (s_squarekilometer > 0)
      {
        // x is the area in display units; below 1 three decimals, below 10 two, below 100 one,
        // then grouped whole numbers. Example: 0.5 km^2 in hectares is 50, printed "50.0ha".
        double x = s_squarekilometer / Units.area_fact;
        if (x < 1)
          s = x.ToString("0.000");
        else
        if (x < 10)
          s = x.ToString("0.00");
        else
        if (x < 100)
          s = x.ToString("0.0");
        else
          s = x.ToString("#,#");
        if (String.IsNullOrEmpty(s))
          s = "0";
        if (!no_unit)
          s += Units.area_text;
      }
      return s;
    }

    /// <summary>
    /// Delegates to Coordinatesystems.ToStringCoo.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string ToStringCoo(Coordinate coo)
    {
      return Coordinatesystems.ToStringCoo(coo);
    }

    // ToStringDuration
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string ToStringDuration(this TimeSpan t)
    {
      // Only the leading non-zero units are shown, at most three: 1 day 2 h 5 min prints as
      // "1d-2h5m", 90 s as "1m30s"; the backslashes make letters and dash literal.
      if (t.TotalDays >= 1)
        return t.ToString(@"d\d\-h\hm\m");
      if (t.TotalHours >= 1)
        return t.ToString(@"h\hm\m");
      if (t.TotalMinutes >= 1)
        return t.ToString(@"m\ms\s");
      return t.ToString(@"s\s");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string ToStringDuration(this double seconds, bool today = true)
    {
      // Fractional seconds are cut off by the int cast before the TimeSpan is built.
      return ToStringDuration(new TimeSpan(0, 0, (int)seconds));
    }

    // ToStringSoon
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string ToStringSoon(DateTime dd, bool today = false, bool includehour = true)
    {
      string x = "";

      // The difference is taken from today's midnight and truncated to whole days, so any time
      // today is 0 and any time tomorrow is 1.
      TimeSpan td = dd - DateTime.Today;
      int ip = (int)td.TotalDays;
      switch (ip)
      {
        case 0:
          // Today gives a label only when requested; tomorrow uses the localized word; every other
          // offset, past ones included, shows the weekday name.
          x = today ? LanraVia.Localization.AppResources.TextToday : "";
          break;
        case 1:
          x = LanraVia.Localization.AppResources.TextTomorrow;
          break;
        default:
          x = dd.ToString("dddd");
          break;
      }
      // HelperX.AddToString joins the hour onto x with a space.
      if (includehour)
        HelperX.AddToString(ref x, " ", dd.ToString("HH:mm"));
      return x;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string ToStringDateShort(DateTime date_localtime)
    {

      // diff is positive for past dates; the checks go from the finest to the coarsest form.
      TimeSpan diff = DateTime.Now - date_localtime;

      // Only the day of the month is compared, combined with the under-one-day limit, to decide
      // that the date is still today and show just the time.
      if (DateTime.Now.Day == date_localtime.Day && diff.TotalDays < 1)
      {
        return date_localtime.ToString("HH:mm");
      }
      // Anything under two days that is not today counts as yesterday.
      if (diff.TotalDays < 2)
      {
        return LanraVia.Localization.AppResources.TextYesterday;
      }
      if (diff.TotalDays < 31)
      {
        return date_localtime.ToString("dd.MM");
      }
      return date_localtime.ToString("dd.MM.yy");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string ToStringAge(this DateTime date_utc)
    {
      // The phrase tables are loaded lazily once; index 0 is a format string taking the number and
      // the unit phrase.
      if (time_phrases == null)
      {
        time_phrases = LanraVia.Localization.AppResources.TimePhrases.Split(new char[] { '|' });
        time_phrases_one = LanraVia.Localization.AppResources.TimePhrasesOne.Split(new char[] { '|' });
      }

      // A rounded value of 1 selects the singular table, all others the plural one, so 1.4 hours
      // uses the singular form and 1.6 the plural.
      Func<double, int, string> FormatTimeDiff = (c, i) =>
      {
        string s = "";
        int v = (int)Math.Round(c, 0);
        if (v == 1)
          s = string.Format(time_phrases_one[0], "1", time_phrases_one[i]);
        else
          s = string.Format(time_phrases[0], v.ToString("0"), time_phrases[i]);
        return s;
      };

      // Both sides are in UTC, and the same-day test compares UTC day numbers.
      DateTime now = DateTime.Now.ToUniversalTime();
      double diff = (now - date_utc).TotalDays;
      // Same day and under 24 h: more than 2 hours uses index 3 with hours, otherwise minutes with
      // index 2, and under a minute the fixed phrase at index 8. Example: 90 minutes gives c =
      // 1.5, so FormatTimeDiff(90, 2).
      if (now.Day == date_utc.Day && diff < 1)
      {
        double c = diff * 24;
        if (c > 2)
          return FormatTimeDiff(c, 3);
        double cm = c * 60;
        if (cm < 1)
          return time_phrases[8];
        return FormatTimeDiff(cm, 2);
      }
      // Under two days but not the same day gives the localized word for yesterday.
      if (diff < 2)
      {
        return LanraVia.Localization.AppResources.TextYesterday;
      }
      if (diff < 7)
      {
        return FormatTimeDiff(diff, 4);
      }
      // From 7 up to 40 days the count is in weeks (35 days gives 5), after that in 30.5-day
      // months (60 days gives 1.97, rounded to 2).
      if (diff < 40)
      {
        return FormatTimeDiff(diff / 7, 5);
      }
      return FormatTimeDiff(diff / 30.5, 6);
    }

    /// <summary>
    /// Same thresholds and phrase indexes as ToStringAge, but always uses the plural table and
    /// formats the number directly with "0".
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string ToStringAge_old(DateTime date_utc)
    {
      if (time_phrases == null)
      {
        time_phrases = LanraVia.Localization.AppResources.TimePhrases.Split(new char[] { '|' });
        time_phrases_one = LanraVia.Localization.AppResources.TimePhrasesOne.Split(new char[] { '|' });
      }

      DateTime now = DateTime.Now.ToUniversalTime();
      double diff = (now - date_utc).TotalDays;
      if (now.Day == date_utc.Day && diff < 1)
      {
        double c = diff * 24;
        if (c > 2)
          return string.Format(time_phrases[0], c.ToString("0"), time_phrases[3]);
        double cm = c * 60;
        if (cm < 1)
          return time_phrases[8];
        return string.Format(time_phrases[0], cm.ToString("0"), time_phrases[2]);
      }
      if (diff < 2)
      {
        return LanraVia.Localization.AppResources.TextYesterday;
      }
      if (diff < 7)
      {
        return string.Format(time_phrases[0], diff.ToString("0"), time_phrases[4]);
      }
      if (diff < 40)
      {
        return string.Format(time_phrases[0], (diff / 7).ToString("0"), time_phrases[5]);
      }
      return string.Format(time_phrases[0], (diff / 30.5).ToString("0"), time_phrases[6]);
    }

    // -----------------
    // FormatSizeMemory
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string FormatSizeMem(long size_in_bytes, eSizeUnit unit = eSizeUnit.Auto, bool empty_if_zero = false)
    {
      // Zero yields an empty string only when empty_if_zero is set; otherwise it falls through to
      // the unit formatting.
      if (size_in_bytes == 0 & empty_if_zero)
        return string.Empty;
      // Auto picks the largest binary unit the size reaches: 1,572,864 bytes is at least
      // 1024*1024, so it prints "1.5 MB".
      if (unit == eSizeUnit.Auto)
      {
        if (size_in_bytes >= (1024 * 1024 * 1024))
          unit = eSizeUnit.Gigabytes;
        else
        if (size_in_bytes >= (1024 * 1024))
          unit = eSizeUnit.Megabytes;
        else
        if (size_in_bytes >= (1024))
          unit = eSizeUnit.Kilobytes;
        else
          unit = eSizeUnit.Bytes;
      }

      // The size is copied to double so the divisions keep their fraction.
      double d = size_in_bytes;
      switch (unit)
      {
        case eSizeUnit.Gigabytes:
          return (d / (1024 * 1024 * 1024)).ToString("0.0 GB");
        case eSizeUnit.Megabytes:
          return (d / (1024 * 1024)).ToString("0.0 MB");
        case eSizeUnit.Kilobytes:
          return (d / 1024).ToString("0.0 KB");
        case eSizeUnit.Bytes:
          if (d != 0)
            return d.ToString("#,# byte");
          return "0 byte";
        // MegaPixel treats the value as a pixel count divided by 1024*1024, and zero prints
        // "empty".
        case eSizeUnit.MegaPixel:
          if (d != 0)
            return (d / (1024 * 1024)).ToString("0.0 MPixel");
          return "empty";
      }
      return "";
    }

    // FormatInt1000 
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string FormatInt1000(int value)
    {
      // Zero is handled separately because "#,#" would yield an empty string.
      if (value != 0)
        return value.ToString("#,#");
      return "0";
    }

    // FormatLeadingZeros
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string FormatLeadingZeros(this int count)
    {
      // For a count of 1 or more this gives the digit count as a standard format string: 1234 has
      // Log10 3.09, plus 1 floored is 4, so "D4", which pads numbers to four digits.
      double c = System.Math.Floor(System.Math.Log10(count) + 1);
      return "D" + c.ToString();
    }

    // NowToString
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string NowToString()
    {
      // Sortable timestamp from year down to second, with no characters that are invalid in file
      // names.
      return DateTime.Now.ToString("yyyyMMdd_HHmmss");
    }

    // DateToString
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string DateToString(DateTime _date)
    {
      return _date.ToString("yyyyMMdd_HHmmss");
    }

    // FormatDouble5US
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string FormatDouble5US(this double d)
    {
      // All FormatDouble...US methods use the en-US culture so the decimal point is '.' on every
      // device; F5 keeps five decimals.
      return d.ToString("F5", Units.ci_us);
    }

    // FormatDouble4US
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string FormatDouble4US(double d)
    {
      return d.ToString("F4", Units.ci_us);
    }

    // FormatLatLon5US
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string FormatLatLon5US(Coordinate coo)
    {
      // Latitude first, then longitude, comma-separated without spaces.
      return FormatDouble5US(coo.Latitude) + "," + FormatDouble5US(coo.Longitude);
    }

    /// <summary>
    /// Item1 is written first, Item2 second, in the same form as the Coordinate overload.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string FormatLatLon5US(Tuple<double, double> t)
    {
      return FormatDouble5US(t.Item1) + "," + FormatDouble5US(t.Item2);
    }

    // FormatLatLon1US
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string FormatLatLon1US(Coordinate coo)
    {
      // One decimal each, comma-separated.
      return FormatDouble1US(coo.Latitude) + "," + FormatDouble1US(coo.Longitude);
    }

    // FormatDoubleUS
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string FormatDoubleUS(this double d)
    {
      // No format string, so the default round-trip-style output of the US culture is used.
      return d.ToString(Units.ci_us);
    }

    // FormatDouble7US
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string FormatDouble7US(double d)
    {
      return d.ToString("F7", Units.ci_us);
    }

    // FormatDouble1US
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string FormatDouble1US(double d)
    {
      return d.ToString("F1", Units.ci_us);
    }

    // FormatDouble2US
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string FormatDouble2US(this double d)
    {
      return d.ToString("F2", Units.ci_us);
    }

    // FormatDouble5
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string FormatDouble5(double d)
    {
      // Unlike the US variants this uses the current culture, so the decimal separator may be a
      // comma.
      return d.ToString("F5");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static DateTime StringToDateTime(string val)
    {
      DateTime d;
      // Parses with US date conventions; on failure the default DateTime is returned, which
      // ToStringDatetime turns into an empty string.
      if (DateTime.TryParse(val, Units.ci_us, DateTimeStyles.None, out d))
        return d;
      return new DateTime();
    }

    // StringToInt
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int StringToInt(string val)
    {
      int d = 0;
      try
      {
        // A failed TryParse leaves d at 0, and any exception from the filter call is swallowed, so
        // the method returns 0 instead of throwing.
        int.TryParse(HelperX.Filter_09(val), out d);
      }
      catch (System.Exception)
      {
      }
      return d;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static double ToDouble(string val)
    {
      // Null or empty input returns 0 without parsing.
      if (String.IsNullOrEmpty(val))
        return 0;
      double d;
      // NumberStyles.Any with US culture accepts signs, thousands separators and currency symbols,
      // so "1,234.5" reads as 1234.5.
      if (double.TryParse(val, NumberStyles.Any, ci_us, out d))
        return d;
      return 0;
    }

    // StringToDouble
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static double StringToDouble(string val)
    {
      double d = 0;
      try
      {
        // Commas are turned into dots before filtering so "12,5" reads as 12.5; a null string
        // throws inside the try and the method returns 0.
        double.TryParse(HelperX.Filter_digit(val.Replace(",", ".")), NumberStyles.Any, Units.ci_us, out d);
      }
      catch (System.Exception)
      {
      }
      return d;
    }

    /// <summary>
    /// Single-precision counterpart of StringToDouble with the same comma handling and the same
    /// fallback to 0.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static float StringToSingle(string val)
    {
      float d = 0;
      try
      {
        float.TryParse(HelperX.Filter_digit(val.Replace(",", ".")), NumberStyles.Any, Units.ci_us, out d);
      }
      catch (System.Exception)
      {
      }
      return d;
    }

    // RoundScaleValue
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static double RoundScaleValue(double scalevalue)
    {
      // Returns the first ladder value at or above the input: 300 gives 500, 0.005 gives 0.01.
      foreach (double d in _scaleValues)
      {
        if (d >= scalevalue)
          return d;
      }
      // Inputs above the largest ladder value, 7.5e+7, return 0.
      return 0;
    }
  }

}
