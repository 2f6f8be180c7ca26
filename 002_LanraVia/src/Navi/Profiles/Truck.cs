/*
 * Holds a truck's weight and dimensions with preset defaults, formats them as a display line and
 * converts them to and from JSON through HelperX. FromJson returns a default-valued truck when
 * deserialisation throws, so callers always get an instance.
 */
using Newtonsoft.Json;
using System;

namespace LanraVia.Navi.Profiles
{
    public class Truck
    {
        private double _weight = 7.49d;
        private double _length = 7.95d;
        private double _width = 2.55d;
        private double _height = 3.45d;
        private double _axleWeight = 0.0d;
        private int _numberOfAxles = 0;

        public double Weight { get => _weight; set => _weight = value; }
        public double Length { get => _length; set => _length = value; }
        public double Width { get => _width; set => _width = value; }
        public double Height { get => _height; set => _height = value; }
        public double AxleWeight { get => _axleWeight; set => _axleWeight = value; }
        public int NumberOfAxles { get => _numberOfAxles; set => _numberOfAxles = value; }

        /// <summary>
        /// Only the weight is rounded to two places, so 7.4912 shows as 7.49, while length, width
        /// and height print unrounded.
        /// </summary>
        public override string ToString() => $"{Localization.AppResources.enum_OptionFlags_VehicleTruck} {Math.Round(Weight, 2)} Gesamt [t], {Length} x {Width} x {Height} LBH [m]";

        public string ToJson()
        {
            return HelperX.SerialiseJsonString<Truck>(this, false, Formatting.Indented, DefaultValueHandling.Ignore);
        }

        public static Truck FromJson(string fromjson)
        {
            try
            {
                return HelperX.DeserialiseJsonString<Truck>(fromjson, false);
            }
            catch (Exception)
            {
                // Any parse failure yields the preset defaults rather than null.
                return new Truck();
            }
        }
    }
}
