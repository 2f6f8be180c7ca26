/*
 * Provides a panel for downloading tours whose only content is a multi-search control set to tour
 * searches. A single shared instance is created on first use through Instance, and the IControl
 * lifecycle members do nothing, with Init completing at once.
 */
namespace BelviVo.Planning
{
    using System.Threading.Tasks;
    using Eto.Drawing;
    using Eto.Forms;
    using LanraVia;
    using LanraVia.Db;
    using LanraVia.Search;
    using BelviVo.Search;
    using BelviVo.UI;

    public class DownloadToursControl : TableLayout, IControl
	{

        private static DownloadToursControl _instance { get; set; }
        /// <summary>
        /// The panel is created on the first read, and that same object is returned on every later
        /// read.
        /// </summary>
        public static DownloadToursControl Instance => _instance = _instance == null ? new DownloadToursControl() : _instance;

        /// <summary>
        /// The panel: a search for tours.
        /// </summary>
        public DownloadToursControl()
        {
            Title = LanraVia.Localization.AppResources.DownloadTours;
            // ScaleHeight lets the search row take all remaining vertical space of the layout.
            Rows.Add(new TableRow(FormSearch()) { ScaleHeight = true });
        }


        private Control FormSearch()
        {
            return new MultiSearchControl(SearchParameter.Tours);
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
