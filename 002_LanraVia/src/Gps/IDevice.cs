namespace LanraVia.Gps
{
	/// <summary>
	/// How a position device is connected or reached.
	/// </summary>
	public enum DeviceType
	{
		DriveLetter,
		WPD,
		Serial,
		USB,
		Sensor,
		WindowsLocation
	}

	public interface IDevice
	{
		/// <summary>
		/// Type of the device
		/// </summary>
		DeviceType Devicetype { get; set; }
		/// <summary>
		/// Has the type of the underlying object when DeviceType is 'Sensor'
		/// </summary>
		object Source { get; set; }
		/// <summary>
		/// Name of the device to show in GUI
		/// </summary>
		string Name { get; set; }
	}
}
