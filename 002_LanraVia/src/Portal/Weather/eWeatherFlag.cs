using System;

namespace LanraVia.Portal.Weather
{
	/// <summary>
	/// Which values of a forecast are shown.
	/// </summary>
	[Flags]
	public enum eWeatherFlag
	{
		Temperature = 1,
		Windspeed = 1 << 1,
		Winddirection = 1 << 2,
		WindGusts = 1 << 3,
		TemperatureFeelsLike = 1 << 4,
		PrecipitationIntensityNumeric = 1 << 5,
		PrecipitationTypeNumeric = 1 << 6,
		PrecipitationAmountTotal = 1 << 7,
		MaritimeWaveDirection = 1 << 8,
		Tide = 1 << 9,
		MaritimeWaterTemperature = 1 << 10
	}
}
