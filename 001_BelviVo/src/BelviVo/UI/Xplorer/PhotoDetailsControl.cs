/*
 * Shows the photos of the current details selection in a tab that builds its content only when
 * first loaded. The constructor registers InitLayout as the content factory. LazyLoad builds the
 * content and then calls Refresh, which passes the selection to the photo viewer and reports
 * loading progress. Refresh and SaveChanges return at once while the content is not yet built,
 * because the viewer and status controls exist only after InitLayout.
 */
using System.Collections.Generic;
using Eto.Forms;

namespace BelviVo.UI.Xplorer
{
    using LanraVia.Db;
    using LanraVia.Db.Style;
    using LanraVia.Localization;
    using QvxPhotos;

    public class PhotoDetailsControl : LazyTabPage, IDetails
    {
        ReportProgressControl _status;
        DetailsControl _details;

        QvxPhotos.PhotoViewerControl _photos;

        bool _geometryChanged;

        public PhotoDetailsControl(DetailsControl details)
        {
            Text = AppResources.TextDbPhoto;
            _isScrollable = false;
            _details = details;
            CreateContentFunc = InitLayout;
        }

        /// <summary>
        /// Returns a new empty list on each call, so the tab adds no toolbar commands.
        /// </summary>
        System.Collections.Generic.List<Eto.Forms.Command> IDetails.ToolbarCommands { get { return new System.Collections.Generic.List<Eto.Forms.Command>(); } }

        internal override void LazyLoad()
        {
            // The base call must run first so that the controls exist and NeedLazyLoad is cleared
            // before Refresh uses them.
            base.LazyLoad();
            Refresh();
        }

        public void Refresh()
        {
            if (NeedLazyLoad) return;

            _status.ReportProgress(string.Format(AppResources.TextLoading, ""), LanraVia.eReportStatus.Running, 0);

            _photos.SetPhotos(_details._selection);

            _status.ReportProgress("", LanraVia.eReportStatus.Finished, 0);
        }
        /// <summary>
        /// Nothing on this tab is edited, so there is nothing to write back.
        /// </summary>
        public void SaveChanges(ref WhatsChanging whatsChanging)
        {
            if (NeedLazyLoad) return;

        }

        private Control InitLayout()
        {

            _status = new ReportProgressControl(false, false, false)
            { Width = 350 };
            _photos = new PhotoViewerControl(toolbarcontrol: null);

            var layout = new Eto.Forms.TableLayout()
            {
                Padding = 0,
                Spacing = new Eto.Drawing.Size(3, 6)
            };


            layout.Rows.Add(
                new TableRow(
                    new TableCell(_photos)
                    )
                );

            return layout;
        }
    }
}
