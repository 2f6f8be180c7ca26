using System;
using System.Collections.Generic;
using System.Linq;
using BelviVo;
using static LanraVia.Db.EnumsConsts;

namespace LanraVia.Db
{
    /// <summary>
    /// The default table of each kind of mark: new marks without a table go there. The user's
    /// choice is kept by kind in the explorer settings (DefaultTablesUid); without one the first
    /// table of that kind in the standard database of the user's marks (of maps, for maps) is the
    /// default.
    /// </summary>
    public static class DefaultTables
    {
        static Dictionary<int, string> Uids
        {
            get
            {
                var settings = QvxApp.Settings.XPlorer;
                if (settings.DefaultTablesUid == null)
                    settings.DefaultTablesUid = new Dictionary<int, string>();
                return settings.DefaultTablesUid;
            }
        }

        /// <summary>
        /// The table the user chose for the kind, null when none was chosen or it is gone.
        /// </summary>
        static IMarkEx ChosenTable(eDatatypes datatype)
        {
            if (!Uids.TryGetValue((int)datatype, out var uidstring) || string.IsNullOrEmpty(uidstring))
                return null;
            var table = QvxApp.DatabaseFactory.CreateFromUid(UID.Create(uidstring), out _);
            if (!(table?.Mark is Categorie cat) || cat.Datatype != datatype)
                return null;
            cat.IsActive = true;
            return table;
        }

        /// <summary>
        /// The default table of the kind; without create, null when there is none yet.
        /// </summary>
        static IMarkEx GetDefaultTable(eDatatypes datatype, bool create = true)
        {
            var table = ChosenTable(datatype);
            if (table != null)
                return table;
            var viewmodel = QvxApp.DatabaseFactory.StandardDb(datatype == eDatatypes.Map ? DefaultDbs.DbType.Map : DefaultDbs.DbType.Poi);
            var cat = create ? viewmodel.GetOrCreateCategorie(datatype) : viewmodel.GetCategories(datatype).FirstOrDefault();
            if (cat == null)
                return null;
            cat.IsActive = true;
            return new CatEx(cat, viewmodel);
        }

        /// <summary>
        /// Puts each mark into the default table of its kind.
        /// </summary>
        public static void AssignDefaultViewmodelAndCat(Selection selection)
        {
            foreach (var markex in selection)
                AssignDefaultViewmodelAndCat(markex);
        }

        public static void AssignDefaultViewmodelAndCat(IMarkEx markex)
        {
            var table = GetDefaultTable(markex.Datatype);
            markex.Viewmodel = table.Viewmodel;
            markex.Mark.IdCat = table.Mark.Id;
        }

        /// <summary>
        /// Puts each mark into the destination: a table takes marks of its kind, a database puts
        /// each mark into its first table of the mark's kind. Marks of another kind than a
        /// destination table go to their default table.
        /// </summary>
        public static void AssignViewmodelAndCat(Selection selection, Selection destination)
        {
            var dest = destination?.MarkExFirstItem;
            foreach (var markex in selection)
            {
                if (dest?.Mark is Categorie cat && cat.Datatype == markex.Datatype)
                {
                    markex.Viewmodel = dest.Viewmodel;
                    markex.Mark.IdCat = cat.Id;
                }
                else if (dest?.Viewmodel != null && !(dest.Mark is Categorie))
                {
                    markex.Viewmodel = dest.Viewmodel;
                    markex.Mark.IdCat = dest.Viewmodel.GetOrCreateCategorie(markex.Datatype).Id;
                }
                else
                    AssignDefaultViewmodelAndCat(markex);
            }
        }

        /// <summary>
        /// Makes the table the default of its kind and returns the table that was the default.
        /// </summary>
        public static IMarkEx SetNewDefaultTable(IMarkEx table)
        {
            var cat = (Categorie)table.Mark;
            var from = GetDefaultTable(cat.Datatype);
            (from.Mark as Categorie).IsActive = false;
            Uids[(int)cat.Datatype] = table.UidString();
            cat.IsActive = true;
            return from;
        }

        /// <summary>
        /// Whether the table is the one the user chose for its kind.
        /// </summary>
        public static bool Match(IMarkEx table)
        {
            if (!(table?.Mark is Categorie cat) || !Uids.TryGetValue((int)cat.Datatype, out var uidstring))
                return false;
            return UID.Create(table).IsEqual(UID.Create(uidstring));
        }

        /// <summary>
        /// Menu text and table of the default of the kind; null when there is no database or table
        /// for it (none is created).
        /// </summary>
        public static Tuple<string, IMarkEx> GetDefaultTableForMenu(eDatatypes datatype)
        {
            try
            {
                var table = GetDefaultTable(datatype, false);
                if (table == null)
                    return null;
                return Tuple.Create(DbHelper.DatatypesToString(datatype) + ": " + table.Mark.Name, table);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
