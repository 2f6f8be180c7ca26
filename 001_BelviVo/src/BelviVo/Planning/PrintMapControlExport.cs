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
                _mapExportControl.Close();
            }
        }

        public int UniqueId { get; private set; }
        public string Title { get; set; }
        public int Order { get; set; }
        public UID Content { get; }

        public void SetFocus()
        {
        }


    }
}
