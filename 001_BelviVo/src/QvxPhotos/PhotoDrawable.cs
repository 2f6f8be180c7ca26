/*
 * Shows one loaded photo, or a blank placeholder when several are selected, with mouse and
 * keyboard zoom and pan, and reports the cursor's image coordinates as status text. SetPhotos
 * loads the image and calls ZoomAll to fit it. Zoom and Scroll then change _zoom or move
 * _sourceRect, and Draw recomputes _sourceRect and _destRect. OnPaint scales the part of the image
 * inside _sourceRect into _destRect. _zoomPrev must hold the factor in use before each change,
 * because Draw shifts the source rectangle by the difference between the old and new zoom.
 */
using LanraVia.Db;
using LanraVia.Localization;
using BelviVo;
using BelviVo.Export;
using BelviVo.UI;
using BelviVo.UI.Icons;
using System;
using System.Linq;
using System.Threading.Tasks;
using LanraVia;

using Eto.Forms;
using Eto.Drawing;

// https://groups.google.com/forum/#!topic/eto/03MCjM-kYnQ


namespace QvxPhotos
{
    public class PhotoDrawable : Drawable
    {
        private Image _image;
        private PhotoEx _photo;
        private Selection _photos;
        private SizeF _imagesBoundingBox;
        /// <summary>
        /// Counts SetPhotos calls, so a load that finishes after a newer call started can tell it
        /// is stale.
        /// </summary>
        private int _loadId;

        internal CheckButtonEx _chkFullresolution;
        ReportProgressControl _progress;

        public delegate void MoveOverEventHandler(float Px, float Py);
        public event MoveOverEventHandler MoveOver;


        public delegate void ZoomChangedEventHandler(float CurZoom);
        public event ZoomChangedEventHandler ZoomChanged;

        #region zoom and pan

        /// <summary>
        /// Last pointer position while the primary button is held, used as the drag anchor.
        /// </summary>
        PointF _p;
        /// <summary>
        /// Part of the image to show, in image pixels. Its size is the client size divided by
        /// _zoom.
        /// </summary>
        RectangleF _sourceRect;
        RectangleF _destRect;
        PointF _mousePos;

        float _zoom = 1;//corrent
        float _zoomPrev = 1;// previos
        /// <summary>
        /// Each zoom step multiplies or divides _zoom by this value.
        /// </summary>
        float _zoomStepFactor = 1.2f;
        float _scrollDelta = 10f;

        #endregion zoom and pan


        #region Constructors

        public PhotoDrawable(ReportProgressControl progress)
        {
            _progress = progress;
            this.CanFocus = true;
        }
        #endregion Constructors

        /// <summary>
        /// Single selections are loaded asynchronously. Empty selections clear the image and
        /// repaint. Multiple selections get a placeholder.
        /// </summary>
        public async Task SetPhotos(Selection photos)
        {
            _image = null;
            _photos = photos;
            // Each call claims a new id. A slower earlier call that resumes after this one
            // compares its own id and gives up.
            var loadId = ++_loadId;
            if (_photos.Count > 1)
            {
                // Placeholder for a multi-selection: a 100x100 transparent bitmap, so painting and
                // fitting still have an image to work with.
                _image = new Bitmap(100, 100, PixelFormat.Format32bppRgba);
                using (var graphics = new Graphics(_image as Bitmap))
                {
                    graphics.Clear(new SolidBrush(Colors.Transparent));
                }
            }
            else
            {
                // With an empty selection this item is likely null, and nothing is loaded then.
                _photo = photos.MarkExFirstItem as PhotoEx;
                if (_photo == null)
                {
                    Invalidate();
                    return;
                }
                var img = await HelperPhotos.LoadImage(_photo.Mark as Photo, QvxApp.Settings.PhotoSettings.LoadFullImage, _progress);
                // A newer SetPhotos started while this load was awaited, so its result must not
                // overwrite the newer image.
                if (loadId != _loadId)
                    return;
                string path = img.Item2;
                _image = img.Item1;
            }
            if (_image != null)
            {
                _imagesBoundingBox = _image.Size;
                // The control may not be laid out yet. The flag makes the next OnSizeChanged fit
                // the image again with the real size.
                _needInit = true;
                ZoomAll();
            }
        }

        // https://github.com/picoe/Eto/issues/2481
        internal async Task ChangeFullPhotoSettings(bool fullphoto)
        {
            // Reloading only applies when a single photo is shown.
            if (_photo == null)
                return;
            QvxApp.Settings.PhotoSettings.LoadFullImage = fullphoto;
            // Reloads the current selection with the new setting.
            var p = _photos;
            await SetPhotos(p);
        }

        internal async Task RefreshPhotos()
        {
            _progress.ReportProgress("", eReportStatus.Processing);
            // Photos are refreshed one after another. A single UpdateAfterChange for the whole
            // selection follows, flagging coordinates and the photo cache.
            foreach (var photo in _photos)
                await HelperPhotos.RefreshPhoto(photo as PhotoEx);
            await QvxApp.CommandManager.UpdateAfterChange(_photos, null, WhatsChanging.Coordinates | WhatsChanging.PhotoCache);
            _progress.ReportProgress("", eReportStatus.Ready);
        }

        internal void ShowMoreOptionsMenu(object sender)
        {
            var context = new ContextMenuEx();

            Action openwithaction = () => new OpenWithDialog((_photo.Mark as Photo).PathFile).ShowDialog(this);
            // Open With uses _photo, so it is enabled only for a one-photo selection.
            context.Items.Add(new PopupMenuCommandEx((s, e) => openwithaction()) { Text = AppResources.OpenWith + "...", Enabled = _photos.Count == 1 }, 0);

            Action showondiscaction = () => QvxApp.CommandManager.ShowOnDisk((_photos.MarkFirstItem as Photo).PathFile);
            context.Items.Add(new PopupMenuCommandEx((s, e) => showondiscaction()) { Text = AppResources.TextShowOnDisc }, 0);

            context.Items.Add(new PopupMenuCommandEx(async (s, e) => await BelviVo.Export.Export.DispatchExportAsync(_photos, null)) { Text = AppResources.Export + "..." }, 0);

            context.Items.Add(new SeparatorMenuItem());

            // Stores the checked state, then reloads the image with the new setting.
            context.Items.Add(new PopupMenuCheckCommand(async (s, e) =>
            {
                QvxApp.Settings.PhotoSettings.LoadFullImage = (s as CheckCommand).Checked;
                await ChangeFullPhotoSettings(QvxApp.Settings.PhotoSettings.LoadFullImage);
            })
            { Text = AppResources.PhotoLoadOriginal, Checked = QvxApp.Settings.PhotoSettings.LoadFullImage }, 0);
            context.Items.Add(new PopupMenuCommandEx(async (s, e) =>
            {
                await RefreshPhotos();
            })
            { Text = AppResources.TextRefresh, Image = IconFactory.GetToolbarIcon("refresh") }, 0);

            context.Items.Add(new SeparatorMenuItem());

            context.Items.Add(new PopupMenuCommandEx(async (s, e) =>
            {
                await AssignCoordinates.ShowDialog(_photos);
            })
            { Text = AppResources.PhotoAssign2 }, 0);

            context.Show();
        }

        #region public

        public void Zoom(float newfactor, float zoom_center_x = 0, float zoom_center_y = 0, float scroll_offset_x = 0, float scroll_offset_y = 0)
        {
            // Draw needs the factor before the change to work out how far the view shifts.
            _zoomPrev = _zoom;
            _zoom = newfactor;
            // The factor is bounded via HelperX.Clip between the fit-to-window factor and 4.
            HelperX.Clip(ref _zoom, FactorZoomAll, 4);
            Draw(zoom_center_x, zoom_center_y, scroll_offset_x, scroll_offset_y);
        }

        public void ZoomAll()
        {
            _sourceRect.Location = PointF.Empty;
            var zoomfactor = FactorZoomAll;
            if (zoomfactor == 0)
                return;
            // Empty space on each side at the fit factor, converted to image pixels. Example:
            // client 800x600, image 1600x900, fit factor min(0.5, 0.667) = 0.5. The gap is (0,
            // 150)/2/0.5 = (0, 150), so the source starts at y = -150 and the image is centered
            // vertically.
            var sizefit = (ClientSize - _imagesBoundingBox * zoomfactor) / 2 / zoomfactor;
            Zoom(zoomfactor, scroll_offset_x: -sizefit.Width, scroll_offset_y: -sizefit.Height);
        }

        public void Zoom100()
        {
            Zoom(1, ClientSize.Width / 2, ClientSize.Height / 2);
        }

        public void Scroll(float dx, float dy)
        {
            // Screen pixels become image pixels. Dragging 12 px at zoom 2 moves the source by 6.
            _sourceRect.X += dx / _zoom;
            _sourceRect.Y += dy / _zoom;
            Draw();
        }

        PointF ToImageCoordinates(PointF mouse)
        {
            // Example: mouse (100,50), zoom 2, source origin (30,10) gives image point (80,35).
            return mouse / _zoom + _sourceRect.Location;
        }

        string FindPhotoInfo(PointF mouse)
        {
            if (_image == null)
                return "";
            // The point is converted to integer pixels before the bounds test. Outside the image,
            // only the name and size are reported.
            var p = (Point)ToImageCoordinates(mouse);
            if (_image.Size.Contains(p))
                return $"'{_photo?.Mark.Name}' {_image.Size} ({p})";
            else
                return $"'{_photo?.Mark.Name}' {_image.Size}";
        }

        /// <summary>
        /// Largest factor at which the whole bounding box fits the control. It is zero when the
        /// control has no width or height.
        /// </summary>
        float FactorZoomAll => (float)Math.Min(Width / _imagesBoundingBox.Width, Height / _imagesBoundingBox.Height);

        #endregion public

        #region events

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            switch (e.Key)
            {
                case Keys.F:
                    // Toggling the check button presumably fires its handler, which changes the
                    // full-resolution setting.
                    _chkFullresolution.Checked = !_chkFullresolution.Checked;
                    break;
                case Keys.D2:
                case Keys.Add:
                    // Keyboard zoom keeps the control's center fixed, unlike the wheel, which
                    // keeps the pointer fixed.
                    float factor = _zoom * _zoomStepFactor;
                    Zoom(factor, Width / 2f, Height / 2f);
                    break;
                case Keys.D3:
                case Keys.Subtract:
                    Zoom(_zoom / _zoomStepFactor, Width / 2f, Height / 2f);
                    break;
                case Keys.D1:
                    Zoom(1, Width / 2f, Height / 2f);
                    break;
                case Keys.D4:
                    ZoomAll();
                    break;
                case Keys.Left:
                    // Left and Right move the selection in the active list rather than panning.
                    QvxApp.XplorerManager.Active.ListControl.CursorSelectNext(-1);
                    break;
                case Keys.Right:
                    QvxApp.XplorerManager.Active.ListControl.CursorSelectNext(1);
                    break;
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Buttons == MouseButtons.Primary)
            {
                // Records the drag start, so the first move scrolls by the distance from here.
                _p.X = e.Location.X;
                _p.Y = e.Location.Y;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            Cursor = Cursors.Arrow;
        }

        private bool _needInit;

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Deferred fit requested by SetPhotos. Otherwise only redraw when there is a visible
            // area.
            if (_needInit)
            {
                _needInit = false;
                ZoomAll();
            }
            else if (Width > 0 && Height > 0)
                Draw();
        }


        protected override void OnMouseMove(MouseEventArgs e)
        {
            _mousePos = e.Location;
            UpdadeStatus();

            if (e.Buttons == MouseButtons.Primary)
            {
                Cursor = Cursors.Move;
                // Moving the pointer right scrolls the source left, so the image follows the
                // pointer. The anchor is then reset for the next move.
                Scroll(_p.X - e.Location.X, _p.Y - e.Location.Y);
                _p.X = e.Location.X;
                _p.Y = e.Location.Y;
            }
        }

        // https://github.com/picoe/Eto/issues/2418
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // Any positive vertical delta zooms in one step and anything else zooms out, centered
            // on the pointer.
            e.Handled = true;
            float newzoom = e.Delta.Height > 0 ? _zoom * _zoomStepFactor : _zoom / _zoomStepFactor;
            Zoom(newzoom, e.Location.X, e.Location.Y);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (_image == null)
            {
                _progress.ReportProgress("No photos loaded", eReportStatus.Default);
                return;
            }
            // Scales the visible source rectangle over the whole destination rectangle.
            e.Graphics.DrawImage(_image, _sourceRect, _destRect);
            UpdadeStatus();
        }

        #endregion eventsA



        void Draw(float zoom_center_x = 0, float zoom_center_y = 0, float scroll_offset_x = 0, float scroll_offset_y = 0)
        {
            if (_image == null)
                return;


            // X Y (mouse position - translate to image coordinates)
            var dissoX = (Width / _zoomPrev - Width / _zoom) / (Width / zoom_center_x);
            // Shifts the source so the point under the zoom center stays put. Example: width 800,
            // zoom 1 to 1.2, center 400: (800 - 666.67)/(800/400) = 66.67, and the new 666.67-wide
            // view is still centered at 400. With center 0, Width/0 is infinite in float math, so
            // the shift is zero.
            _sourceRect.X += (float)dissoX + scroll_offset_x;
            _sourceRect.Width = Width / _zoom;
            _destRect.X = 0;
            _destRect.Width = Width;

            // Same shift as for X, computed in double.
            var dissoY = ((double)Height / _zoomPrev - Height / _zoom) / (Height / zoom_center_y);
            _sourceRect.Y += (float)dissoY + scroll_offset_y;
            _sourceRect.Height = Height / _zoom;
            _destRect.Y = 0;
            _destRect.Height = Height;


            // Later calls compare against the factor now in use.
            _zoomPrev = _zoom;
            Invalidate();

        }

        void UpdadeStatus()
        {
            var info = FindPhotoInfo(_mousePos);
            // Status text is the photo info followed by the zoom factor.
            string s = $"{info} ({_zoom})";
            _progress.ReportProgress(s, eReportStatus.Default);
        }

    }
}
