/*
 * Carries an eWhatWeather selector and an hour as plain get/set properties, with no validation and
 * no defaults beyond the types' zero values.
 */
using System.Runtime.CompilerServices;

namespace LanraVia.Portal.Weather
{
    public class Parameter
    {
        public eWhatWeather What
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        public int Hour
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
    }
}
