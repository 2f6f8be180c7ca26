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
    /// <summary>
    /// Side-panel tool that starts the map export control on activation and closes it on
    /// deactivation; one shared instance.
    /// </summary>
    public class PrintMapControlExport : TableLayout, IControl, ITourPlanner
    {
        
        private MapExportControl _mapExportControl;
        private static PrintMapControlExport _instance { get; set; }
        public static PrintMapControlExport Instance => _instance = _instance == null ? new PrintMapControlExport() : _instance;

        /// <summary>
        /// The export panel of the active map window, with the parameters kept in the settings.
        /// </summary>
        public PrintMapControlExport()
        {
            var _parameter = QvxApp.Settings.MapExportParameterExport;
            Title = LanraVia.Localization.AppResources.MapExport;
            _mapExportControl = new MapExportControl(QvxApp.MapsManager.ActiveInstance._mapControlQvm3, _parameter);
            Rows.Add(new TableRow(_mapExportControl) { ScaleHeight = true });
        }

        /// <summary>
        /// Printing and exporting plan no mark and take no points.
        /// </summary>
        public IMarkEx MarkEx => null;
        public Task AddPoint(IMarkPoint point, Action<Selection> afterundoaction, ReportProgressDelegate progress)
        {
            return Task.CompletedTask;
        }


        async public Task SetActive(bool active)
        {
            if (active)
            {
                // The close branch is not awaited, so deactivation returns as soon as Close
                // returns.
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

        public void SetFocus()
        {
        }

        public void Close()
        {
            _mapExportControl.CancelDialog();
        }

        public void ActiveChanged(bool active)
        {
        }

        public Task Init(UID content)
        {
            return Task.CompletedTask;
        }


    }
}
