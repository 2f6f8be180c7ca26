using LanraVia.Gps;

namespace LanraVia.Db
{
    /// <summary>
    /// A GPS device (or other provider of positions and marks) as an entry of the explorer.
    /// </summary>
    public class GpsDeviceEx : FolderEx
    {
        public GpsDeviceEx(GpsDevice device) : base(device, null)
        {
        }

        public GpsDeviceEx(IGpsDataProvider gps) : this(new GpsDevice(gps, null))
        {
        }

        public override EnumsConsts.eDatatypes Datatype => EnumsConsts.eDatatypes.GpsDevice;
    }
}
