using System;
using System.Threading.Tasks;
using LanraVia.Geo;
using LanraVia.Gps;
using LanraVia.Maps;

namespace LanraVia.Db
{
    /// <summary>
    /// A GPS device (or other provider of positions and marks) as an entry of the explorer; not a
    /// folder, so a selected device is the source of a backup, not its destination.
    /// </summary>
    public class GpsDeviceEx : IMarkEx, IComparable
    {
        public GpsDeviceEx(GpsDevice device)
        {
            Mark = device;
        }

        public GpsDeviceEx(IGpsDataProvider gps) : this(new GpsDevice(gps, null))
        {
        }

        public IMark Mark { get; set; }

        /// <summary>
        /// The temporary database the device's marks were received into.
        /// </summary>
        public ViewModel Viewmodel { get; set; }
        public bool IsReadOnly => false;
        public EnumsConsts.eDatatypes Datatype => EnumsConsts.eDatatypes.GpsDevice;

        /// <summary>
        /// A device has no geometry.
        /// </summary>
        public Segments Track { get; set; }
        public LocationArea BoundingBox => null;
        public Coordinate Startpoint => null;
        public bool Hidden { get; set; }
        public string Name2 { get; set; }
        public bool NeedRecalc { get; set; }
        public long ID { get; set; }
        public LocationVector Vector { get; set; }
        public MouseHit MouseHit { get; set; }

        public IMarkEx Clone => new GpsDeviceEx(Mark as GpsDevice) { Viewmodel = Viewmodel };

        /// <summary>
        /// The device is no record of a database: there is nothing of it to store.
        /// </summary>
        public Task Save(bool full_save)
        {
            return Task.CompletedTask;
        }

        public void SetVectorStart(Coordinate coo)
        {
        }

        public int CompareTo(object obj)
        {
            return string.Compare(Mark.Name, (obj as IMarkEx)?.Mark.Name, StringComparison.CurrentCultureIgnoreCase);
        }

        public override string ToString()
        {
            return Mark.Name;
        }
    }
}
