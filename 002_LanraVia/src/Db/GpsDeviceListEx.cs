using LanraVia.Db;

namespace LanraVia.Gps
{
    /// <summary>
    /// The entry of the explorer that lists the connected GPS devices.
    /// </summary>
    public class GpsDeviceListEx : FolderEx
    {
        public GpsDeviceListEx(GpsDeviceListItem item) : base(item, null)
        {
        }

        public override EnumsConsts.eDatatypes Datatype => EnumsConsts.eDatatypes.GpsDevice;
    }
}
