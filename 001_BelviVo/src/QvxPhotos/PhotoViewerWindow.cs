/*
 * Shows a photo selection in a PhotoDrawable, with a toolbar for zooming and a more-options menu
 * and a progress bar under the image. PhotoViewerWindow builds the control once and wraps it in a
 * new form on every Show. PhotoViewerControl stacks toolbar, drawable and progress control
 * vertically and passes photo selections on to the drawable.
 */
using System;
using Eto.Forms;
using Eto.Drawing;
using LanraVia;
using LanraVia.Db;
using BelviVo.UI;
using BelviVo.UI.Controls;
using LanraVia.Localization;
using BelviVo.UI.Icons;

namespace QvxPhotos
{
    public class PhotoViewerWindow
    {
        /// <summary>
        /// Created on the first Show and reused after that, so Photos is read only once; setting
        /// Photos after the first Show does not reach the control.
        /// </summary>
        PhotoViewerControl _control = null;

        public Selection Photos { get; set; }

        public void Show()
        {
            if (_control == null)
            {
                _control = new PhotoViewerControl(Photos);
            }
            // A new form opens on every call, at the top-left corner and 500 by 700 in size, and
            // each such form hosts the same control instance.
            var form = new BelviVo.UI.Controls.FormEx("core.photoviewerwindow", "Просмотр фотографий", _control, "");
            form.Location = new Point(0, 0);
            form.Size = new Size(500, 700);
            form.Show();
        }
    }

    public class PhotoViewerControl : Panel
    {
        internal PhotoDrawable _drawable;

        Label _status;
        BelviVo.UI.Controls.WrappingGroupedButtonToolbar _toolbar;

        /// <summary>
        /// SetPhotos is started without being awaited, so the constructor returns before the
        /// drawable has loaded the selection.
        /// </summary>
        public PhotoViewerControl(Selection photos) : this(toolbarcontrol: null)
        {
            SetPhotos(photos);
        }

        public PhotoViewerControl(Control toolbarcontrol = null)
        {
            // The same progress control is given to the drawable and placed at the bottom of the
            // layout, so reports from the drawable appear under the image.
            var progress = new BelviVo.UI.ReportProgressControl(false, false);
            _drawable = new PhotoDrawable(progress);
            _status = new Label { Text = "12345" };
            _status.BackgroundColor = Eto.Drawing.Colors.Yellow;

            // Must run before the layout is built, because _toolbar is placed in it.
            InitToolbar();

            // Only the drawable expands; the toolbar and the progress control keep their height
            // and stretch across.
            var layout = StandardLayouts.StdLayoutVLRStd(
                0,
                new Padding(0),
                new StackLayoutItem(_toolbar, alignment: HorizontalAlignment.Stretch),
                new StackLayoutItem(_drawable, alignment: HorizontalAlignment.Stretch, expand: true),
                new StackLayoutItem(progress, alignment: HorizontalAlignment.Stretch)
            );
            Content = layout;
        }

        public async System.Threading.Tasks.Task SetPhotos(Selection photos)
        {
            await _drawable.SetPhotos(photos);
        }

        private void InitToolbar()
        {
            var buttonZoom100 = new BelviVo.UI.StatusButtonEx((s, e) =>
            {
                _drawable.Zoom100();
            })
            {
                ToolTip = AppResources.ZoomOriginal + " (Ctrl+5)",
                Image = IconFactory.GetToolbarIcon(IconFactory.LightIcons.ZoomOriginalSvgFile, 0, 2),
                ToolbarGroup = "photoviewer"
            };

            var buttonZoomAll = new BelviVo.UI.StatusButtonEx((s, e) =>
            {
                _drawable.ZoomAll();
            })
            {
                ToolTip = AppResources.ZoomMap + " (Ctrl+3)",
                Image = IconFactory.GetToolbarIcon(IconFactory.LightIcons.ZoomMapSvgFile, 0, 2),
                ToolbarGroup = "photoviewer"
            };

            var buttonMore = new BelviVo.UI.StatusButtonEx((s, e) =>
            {
                // Passes the clicked button on as the sender for the drawable's options menu.
                _drawable.ShowMoreOptionsMenu(s);
                return;
            })
            {
                ToolTip = AppResources.More,
                Image = IconFactory.GetToolbarIcon(IconFactory.LightIcons.StackSquaresSvgFile, 0, 2),
                ToolbarGroup = "stack"
            };

            _toolbar = new BelviVo.UI.Controls.WrappingGroupedButtonToolbar(
                0.85f,
                buttonZoom100.Button,
                buttonZoomAll.Button,
                null,
                buttonMore.Button);
        }
    }
}
