/*
 * Shows the map export control for printing inside a planner panel. It is bound to the map window
 * that is active when the panel is built and to the print export settings. Activating the panel
 * starts the export control, and deactivating it cancels the control's dialog. It plans no mark,
 * so adding a point does nothing.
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
    public class PrintMapControl : TableLayout, IControl, ITourPlanner
	{
		
		private MapExportControl _mapExportControl;
        private static PrintMapControl _instance { get; set; }
        /// <summary>
        /// Built on the first read and reused afterwards, so the export control stays tied to the
        /// map window that was active at that moment.
        /// </summary>
        public static PrintMapControl Instance => _instance = _instance == null ? new PrintMapControl() : _instance;

        /// <summary>
        /// The panel: the map export control for the active map window.
        /// </summary>
        public PrintMapControl()
        {
            Title = LanraVia.Localization.AppResources.TextPrint;
            _mapExportControl = new MapExportControl(QvxApp.MapsManager.Active._mapControlQvm3, QvxApp.Settings.MapExportParameter);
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
				// Start is awaited, so activation completes only when the export control's start
				// task does.
				await _mapExportControl.Start();
			}
			else
			{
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
