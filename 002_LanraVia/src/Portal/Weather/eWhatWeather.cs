/*
 * Weather display bits. OnlineWeatherIcons, 0x80400000, includes the Internal bit 0x80000000, so
 * HasFlag(Internal) is true for it.
 */
using System;

namespace LanraVia.Portal.Weather
{
	[Flags]
	public enum eWhatWeather
	{
		Default = 0x0,
		Internal = unchecked((int)0x80000000),
		IconRain = 0x01,
		IconWind = 0x02,
		TextRain = 0x04,
		TextWind = 0x08,
		UseYrNo = 0x10,
		UnitMS = 0x20,
		OnlineWeatherIcons = unchecked((int)0x80400000)
	}
}
