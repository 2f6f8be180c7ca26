/*
 * Wraps a Categorie, one table of a database, as an IMarkEx, together with the ViewModel through
 * which it is saved and its marks are read. GetAllItems picks the ViewModel getter by the kind of
 * marks the table holds and wraps each mark it finds. Equality joins the table Id with the
 * ViewModel, while sorting goes by name alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanraVia.Geo;
using LanraVia.Maps;

namespace LanraVia.Db
{
    /// <summary>
    /// A categorie (table of a database) together with its database.
    /// </summary>
    public class CatEx : IMarkEx, IComparable
    {
        public CatEx(Categorie categorie, ViewModel viewmodel = null)
        {
            Mark = categorie;
            Viewmodel = viewmodel;
        }

        public IMark Mark { get; set; }
        public ViewModel Viewmodel { get; set; }
        /// <summary>
        /// Without a ViewModel, the categorie counts as writable.
        /// </summary>
        public bool IsReadOnly => Viewmodel?.IsReadOnly ?? false;
        public EnumsConsts.eDatatypes Datatype => EnumsConsts.eDatatypes.Categorie;

        /// <summary>
        /// The kind of marks the categorie holds.
        /// </summary>
        public EnumsConsts.eDatatypes CatDatatype => (Mark as Categorie).Datatype;

        /// <summary>
        /// A categorie has no geometry.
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

        public IMarkEx Clone => new CatEx(Mark.Clone as Categorie, Viewmodel);

        /// <summary>
        /// Saves the categorie in its database.
        /// </summary>
        public async Task Save(bool full_save)
        {
            // Without a ViewModel, nothing is saved and the returned task just completes.
            if (Viewmodel != null)
                Viewmodel.SaveMark(Mark);
        }

        public void SetVectorStart(Coordinate coo)
        {
        }

        /// <summary>
        /// The marks of the categorie, each with its database.
        /// </summary>
        public Selection GetAllItems()
        {
            var selection = new Selection();
            // Without a ViewModel, the selection comes back empty rather than null.
            if (Viewmodel == null)
                return selection;
            IEnumerable<IMark> marks;
            // The getter follows the table's kind; for example, a Route table calls GetRoutes with
            // its Id. Any other kind yields no marks.
            switch (CatDatatype)
            {
                case EnumsConsts.eDatatypes.Waypoint: marks = Viewmodel.GetWaypoints(Mark.Id); break;
                case EnumsConsts.eDatatypes.Route: marks = Viewmodel.GetRoutes(Mark.Id); break;
                case EnumsConsts.eDatatypes.Track: marks = Viewmodel.GetTracks(Mark.Id); break;
                case EnumsConsts.eDatatypes.Map: marks = Viewmodel.GetMaps(Mark.Id); break;
                case EnumsConsts.eDatatypes.Drawing: marks = Viewmodel.GetMarks<Drawing>(Mark.Id); break;
                case EnumsConsts.eDatatypes.Photo: marks = Viewmodel.GetMarks<Photo>(Mark.Id); break;
                case EnumsConsts.eDatatypes.Project: marks = Viewmodel.GetMarks<Project>(Mark.Id); break;
                default: marks = new List<IMark>(); break;
            }
            // Each mark is wrapped by DbHelper.NewMarkEx together with this ViewModel.
            selection.AddRange(marks.Select(m => DbHelper.NewMarkEx(m, Viewmodel)));
            return selection;
        }

        /// <summary>
        /// The same categorie of the same database.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as CatEx;
            if (other == null)
                return false;
            // Unsaved categories both have Id 0, so they match only when they wrap the very same
            // object; two new tables with the same name stay unequal.
            if (Mark.Id == 0 && other.Mark.Id == 0)
                return ReferenceEquals(Mark, other.Mark);
            // Saved categories match by Id and ViewModel, so the same Id in two databases means
            // two different tables.
            return Mark.Id == other.Mark.Id && Equals(Viewmodel, other.Viewmodel);
        }

        public override int GetHashCode()
        {
            // Mark.Id is XORed with the ViewModel's hash, or with 0 when there is none; for
            // example, Id 5 with no ViewModel hashes to 5.
            return Mark.Id ^ (Viewmodel?.GetHashCode() ?? 0);
        }

        public int CompareTo(object obj)
        {
            // Orders by name, ignoring case in the current culture; an argument that is not an
            // IMarkEx compares as null, which string.Compare puts before any name.
            return string.Compare(Mark.Name, (obj as IMarkEx)?.Mark.Name, StringComparison.CurrentCultureIgnoreCase);
        }

        public override string ToString()
        {
            return Mark.Name;
        }
    }
}
