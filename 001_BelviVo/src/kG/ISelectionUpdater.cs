/*
 * Declares four async updates, run after a selection is deleted, changed or added, or after units
 * change; each returns a Task.
 */
using LanraVia.Geo;
using LanraVia.Search;
using LanraVia.Db;
using System.Threading.Tasks;

namespace kG
{
    public interface ISelectionUpdater
    {
        Task UpdateAfterDelete(LanraVia.Db.Selection selection);
        Task UpdateAfterChange(LanraVia.Db.Selection selection, Eto.Forms.Control sender, LanraVia.Db.WhatsChanging change);
        Task UpdateAfterNew(LanraVia.Db.Selection selection, bool select);
        Task UpdateAfterUnitsChange();
    }
}
