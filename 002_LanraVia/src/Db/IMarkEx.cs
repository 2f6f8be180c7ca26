/*
 * Pairs a stored record with its data type, its geometry (track, bounding box, start point),
 * display state such as Hidden and MouseHit, a distance vector, cloning and saving.
 */
using System.Threading.Tasks;
using LanraVia.Geo;
using LanraVia.Maps;

namespace LanraVia.Db
{
    /// <summary>
    /// A mark together with the database (ViewModel) it belongs to.
    /// </summary>
    public interface IMarkEx
    {
        IMark Mark { get; set; }
        ViewModel Viewmodel { get; set; }
        bool IsReadOnly { get; }
        EnumsConsts.eDatatypes Datatype { get; }
        Segments Track { get; set; }
        LocationArea BoundingBox { get; }
        Coordinate Startpoint { get; }
        bool Hidden { get; set; }
        string Name2 { get; set; }
        bool NeedRecalc { get; set; }
        long ID { get; set; }
        LocationVector Vector { get; set; }
        IMarkEx Clone { get; }
        MouseHit MouseHit { get; set; }
        /// <summary>
        /// GpsDeviceEx has no database record, so its Save completes at once and stores nothing.
        /// </summary>
        Task Save(bool full_save);
        void SetVectorStart(Coordinate coo);
    }
}
