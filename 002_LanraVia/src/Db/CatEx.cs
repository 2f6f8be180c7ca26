using System;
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
            if (Viewmodel != null)
                Viewmodel.SaveMark(Mark);
        }

        public void SetVectorStart(Coordinate coo)
        {
        }

        /// <summary>
        /// The same categorie of the same database.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as CatEx;
            if (other == null)
                return false;
            if (Mark.Id == 0 && other.Mark.Id == 0)
                return ReferenceEquals(Mark, other.Mark);
            return Mark.Id == other.Mark.Id && Equals(Viewmodel, other.Viewmodel);
        }

        public override int GetHashCode()
        {
            return Mark.Id ^ (Viewmodel?.GetHashCode() ?? 0);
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
