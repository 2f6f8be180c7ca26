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
    /// Side-panel tool for map printing; activation starts the export control and deactivation
    /// closes it, with one lazily created instance.
    /// </summary>
    public class PrintMapControl : TableLayout, IControl, ITourPlanner
	{
		
		private MapExportControl _mapExportControl;
        private static PrintMapControl _instance { get; set; }
        public static PrintMapControl Instance => _instance = _instance == null ? new PrintMapControl() : _instance;

        /// <summary>
        /// The export panel of the active map window, with the parameters kept in the settings.
        /// </summary>
        public PrintMapControl()
        {
            var _parameter = QvxApp.Settings.MapExportParameter;
            _parameter.Format = SylaNor.Maps.Export.MapExportFormat.Printer;
            Title = LanraVia.Localization.AppResources.TextPrint;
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
