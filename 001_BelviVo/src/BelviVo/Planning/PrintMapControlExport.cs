/*
 * Shows the map export control for exporting inside a planner panel. It is bound to the map window
 * that is active when the panel is built and to the export parameter set. Activating the panel
 * starts the export control, and deactivating it cancels the control's dialog. It plans no mark,
 * so points added from the map have no effect.
 */
namespace BelviVo.Planning
{
	using System;
	using System.Threading.Tasks;
	using Eto.Drawing;
	using Eto.Forms;

	using LanraVia;
	using LanraVia.Db;
	using BelviVo.UI;
	using BelviVo.UI.Maps.Dialogs;
    public class PrintMapControlExport : TableLayout, IControl, ITourPlanner
    {
        
        private MapExportControl _mapExportControl;
        private static PrintMapControlExport _instance { get; set; }
        /// <summary>
        /// Built on the first read and reused afterwards, so the export control stays tied to the
        /// map window that was active at that moment.
        /// </summary>
        public static PrintMapControlExport Instance => _instance = _instance == null ? new PrintMapControlExport() : _instance;

        /// <summary>
        /// The panel: the map export control for the active map window.
        /// </summary>
        public PrintMapControlExport()
        {
            Title = LanraVia.Localization.AppResources.TextExport;
            // Apart from the title, this export parameter set is the only setup difference from
            // the print panel.
            _mapExportControl = new MapExportControl(QvxApp.MapsManager.Active._mapControlQvm3, QvxApp.Settings.MapExportParameterExport);
            Rows.Add(new TableRow(_mapExportControl) { ScaleHeight = true });
        }

        /// <summary>
        /// Printing plans no mark, so it takes no points from the map.
        /// </summary>
        public IMarkEx MarkEx => null;

        public async Task AddPoint(IMarkPoint point, Action<Selection> afterundoaction, ReportProgressDelegate progress)
        {
        }


        async public Task SetActive(bool active)
        {
            if (active)
            {
                await _mapExportControl.Start();
            }
            else
            {
                // This branch has no await, so deactivation returns an already completed task once
                // the dialog is cancelled.
                _mapExportControl.CancelDialog();
            }
        }

        public int UniqueId { get; private set; }
        public string Title { get; set; }
        public int Order { get; set; }
        public UID Content { get; }

        public void Close()
        {
        }

        public void ActiveChanged(bool active)
        {
        }

        public Task Init(UID uid)
        {
            return Task.CompletedTask;
        }

        public void SetFocus()
        {
        }


    }
}
