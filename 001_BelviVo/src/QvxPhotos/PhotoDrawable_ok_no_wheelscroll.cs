/*
 * Simpler photo viewer that draws the whole first photo, scaled by Zoom and placed from the scroll
 * offset and a zoom center. Zoom and Scroll only store values and invalidate. OnPaint computes the
 * image origin from the client size, the zoom center and the scroll, then raises
 * DrawableStatusChanged with the pixel info and the raw values. Mouse drag, the wheel and keys
 * change these values. ZoomAll clears scroll, mouse position and zoom center before fitting.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Eto.Forms;
using Eto.Drawing;
using LanraVia.Db;
using BelviVo;
using BelviVo.UI;
using BelviVo.UI.Icons;
using LanraVia.Localization;
using LanraVia;

namespace QvxPhotos
{
    public class PhotoDrawable_ok_no_wheelscroll : Drawable
    {
        Photo _photo;
        Image _image;
        SizeF _imagesBoundingBox;



        // Status update when dragging the zoom
        public delegate void DrawableStatusChangedDelegate(string status);
        public event DrawableStatusChangedDelegate DrawableStatusChanged;

        #region Scroll zoom Variables

        /// <summary>
        /// Controls how much the zoom is changed; zoom is calculated by zoom*ZoomChange^VerticalScroll
        /// </summary>
        private float _zoomChangeFactor;

        /// <summary>
        /// Arrow keys scroll by this many units. Scroll is multiplied by Zoom at paint, so at zoom
        /// 2 a step moves 20 px.
        /// </summary>
        private float _deltaScroll;

        private float _zoom;
        private float _oldzoom;

        #endregion Scroll zoom Variables

        #region Constructors

        public PhotoDrawable_ok_no_wheelscroll()
        {
            // Initialize Scroll zoom
            _zoomChangeFactor = 2.0f;
            _deltaScroll = 10.0f;
            _zoom = 1.0f;
            _oldzoom = 1.0f;
            CanFocus = true;

        }

        #endregion Constructors

        #region Properties

        public List<Photo> Photos
        {
            set
            {
                // Only the first photo is shown. It is read from its file into a bitmap.
                _photo = value.First();
                _image = new Bitmap(_photo.PathFile);
                _imagesBoundingBox = _image.Size;

                // Clears scroll and zoom center and sets zoom to 1.
                ResetZoom();
            }
        }


        /// <summary>
        /// Gets the current zoom value for the scroll zoom
        /// </summary>
        public float Zoom
        {
            get
            {
                return this._zoom;
            }
            set
            {
                _oldzoom = _zoom;
                _zoom = value;
                // Bounded via HelperX.Clip between 0.1 and 4 before repainting.
                HelperX.Clip(ref _zoom, 0.1f, 4.0f);
                this.Invalidate();
            }
        }

        private PointF _scroll;

        /// <summary>
        /// Gets and sets the current scroll offset
        /// </summary>
        public PointF Scroll
        {
            get { return _scroll; }
            set
            {
                _scroll = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Gets and sets the current scroll offset in the scroll bar for the horizontal scrollbar
        /// </summary>
        public float ScrollX
        {
            get
            {
                return this._scroll.X;
            }
            set
            {
                _scroll.X = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Gets and sets the current scroll offset in the scroll bar for the vertical scrollbar
        /// </summary>
        public float ScrollY
        {
            get
            {
                return this._scroll.Y;
            }
            set
            {
                _scroll.Y = value;
                this.Invalidate();
            }
        }

        #endregion Properties

        #region Public

        public void ZoomAll()
        {
            _scroll = PointF.Empty;
            _mousePos = PointF.Empty;
            _zoomCenter = PointF.Empty;
            // Fit factor is the smaller of the width and height ratios. It falls back to 1 when
            // the control has no size yet.
            float fitHeight = Bounds.Width / _imagesBoundingBox.Width;
            float fitWidth = Bounds.Height / _imagesBoundingBox.Height;
            _oldzoom = _zoom;
            _zoom = Math.Min(fitHeight, fitWidth);
            if (_zoom <= 0)
                _zoom = 1;
            Invalidate();
        }

        public void ResetZoom()
        {
            ZoomAll();
            // ZoomAll first clears scroll and centers. Zoom 1 then records the fit factor as
            // _oldzoom.
            Zoom = 1.0f;
        }
        #endregion Public

        #region Private

        private PointF ToImageCoordinates(PointF mouse)
        {
            // Depends on _sourceLeftTop from the last paint.
            return (mouse - _sourceLeftTop) / Zoom;
        }

        string FindPhotoInfo(PointF mouse)
        {
            var p = (Point)ToImageCoordinates(mouse);
            // Outside the image, the localized resource text is returned instead of coordinates.
            if (_image.Size.Contains(p))
                return $"{_photo.Name} {_image.Size} ({p})";
            else
                return AppResources.TextThere_are_no_GPS_position_in_the_image; ;
        }

        #endregion Private

        #region events

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Every key is marked handled, including ones with no case here.
            e.Handled = true;
            switch (e.Key)
            {
                // zoom in
                case Keys.D2:
                case Keys.Add:
                    Zoom *= _zoomChangeFactor;
                    break;
                // zoom out
                case Keys.D3:
                case Keys.Subtract:
                    Zoom /= _zoomChangeFactor;
                    break;

                case Keys.D1:
                    Zoom = 1.0f;
                    break;
                // Zoom all
                case Keys.D4:
                    ZoomAll();
                    break;

                // Zoom reset
                case Keys.Escape:
                    ResetZoom();
                    break;

                case Keys.Up:
                    // Up and Left add to the offset, moving the image down or right.
                    ScrollY += _deltaScroll;
                    break;

                case Keys.Down:
                    ScrollY -= _deltaScroll;
                    break;

                // scroll in drawing
                case Keys.Left:
                    ScrollX += _deltaScroll;
                    break;
                case Keys.Right:
                    ScrollX -= _deltaScroll;
                    break;
            }
        }

        PointF _mousePos;
        PointF _zoomCenter;

        protected override void OnMouseMove(MouseEventArgs e)
        {
            e.Handled = true;
            // The empty check skips the first move after ZoomAll, which clears _mousePos, so the
            // image does not jump.
            if (e.Buttons == MouseButtons.Primary && _mousePos != PointF.Empty)
            {
                var d = (e.Location - _mousePos);
                // Screen movement is divided by Zoom because OnPaint multiplies the scroll by Zoom
                // again.
                _scroll += d / Zoom;
            }
            _mousePos = e.Location;
            this.Invalidate();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            e.Handled = true;
            // The wheel zoom is anchored at the pointer and steps by a factor of 2.
            _zoomCenter = e.Location;
            if (e.Delta.Height > 0)
                this.Zoom *= _zoomChangeFactor; 
            else
                this.Zoom /= _zoomChangeFactor; 
        }



        PointF _sourceLeftTop;

        protected override void OnPaint(PaintEventArgs e)
        {
            if (_image == null)
                return;

            var clientCenter = new PointF((SizeF)(ClientSize / 2));
            // An empty center, as after ZoomAll, means zooming around the client center.
            if (_zoomCenter == PointF.Empty)
                _zoomCenter = clientCenter;


            // zoom in relation to _zoomCenter
            var zoomeXYfactor = _zoomCenter / ClientSize;
            // delta is computed but then cleared and only appears in the status string.
            var delta = (ToImageCoordinates(clientCenter) - ToImageCoordinates(_zoomCenter)) * 2;
            
            // by some reason, it doesn't work properly x2 on every axis
            delta = PointF.Empty;
            var scrolled = Scroll * Zoom;
            var imageSize = _imagesBoundingBox * Zoom;
            
            // The origin places the zoomCenter fraction of the leftover space before the image,
            // then adds the scroll. Example: client 800x600, image 1000x500 at zoom 1, center
            // (400,300): (-200,100)*0.5 = (-100,50), which centers the image.
            _sourceLeftTop = new PointF((SizeF)ClientSize - imageSize);
            _sourceLeftTop *= zoomeXYfactor;
            _sourceLeftTop += scrolled;

            var rects = new RectangleF(_sourceLeftTop, imageSize);
            e.Graphics.DrawImage(_image, rects);
            // Gray crosshair marks the zoom center.
            e.Graphics.DrawLine(Colors.Gray, 0, _zoomCenter.Y, ClientSize.Width, _zoomCenter.Y);
            e.Graphics.DrawLine(Colors.Gray, _zoomCenter.X, 0, _zoomCenter.X, ClientSize.Height);

            // Debug status: zoom, center, delta, scroll, mouse position, X factor and image
            // origin, appended to the pixel info.
            var st = $"{Zoom}Z, {(Point)_zoomCenter}ZC, {(Point)delta} delta, {(Point)_scroll}SCR,{(Point)_mousePos}MP, {zoomeXYfactor.X}ZF,{(Point)_sourceLeftTop}OFF";
            var info = FindPhotoInfo(_mousePos);
            DrawableStatusChanged?.Invoke(info + ", " + st);
        }

        #endregion
    }
}
