using System.Collections.Generic;

using LanraVia.Gps;
using LanraVia.Db;

namespace ZensaLix.Usb
{
	/// <summary>
	/// Neue GPS Geräte sind verbunden oder angemeldete Geräte haben sich abgemeldet
	/// </summary>
	public delegate void DeviceListChangedDelegate(List<IGpsDataProvider> providers, List<IGpsDataProvider> closed);

	/// <summary>
	/// Die Liste der angeschlossenen GPS Geräte ist in Änderung
	/// </summary>
	public delegate void DeviceListChangingDelegate(bool busy, string name);
}
