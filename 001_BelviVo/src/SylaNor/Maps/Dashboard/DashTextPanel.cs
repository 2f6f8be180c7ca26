/*
 * Base dashboard panel that rasterizes a text string and an optional icon into a bitmap, uploads
 * it as an OpenGL texture and draws it as a textured quad. Property setters only raise two dirty
 * flags: one for the texture and one for the quad vertices. Render creates the GL objects lazily,
 * rebuilds whatever is flagged, then binds and draws. Subclasses supply content through
 * RefreshData and SetText. Alignment flags let UpdateTexture size the panel from the rendered text
 * and pin it against ViewportSize. Dispose frees the GL resources and re-flags everything, so a
 * later Render rebuilds them.
 */
using OpenTK;
using OpenTK.Graphics.OpenGL;
using LanraVia;
using BelviVo;
using kG;
using SylaNor.Maps.OTK;
using SylaNor.Maps.Scene;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Vi = kG.RasterImage;

namespace SylaNor.Maps.Dashboard
{
    public class DashTextPanel : IDashPanel
    {
        private SharpfontLabelRenderer _labelRender;
        private ShaderProgram _shader;
        protected Pixel<byte> _backColor;
        protected Pixel<byte> _foreColor;
        protected bool _dontRender;
        /// <summary>
        /// Added to both sides of Width and Height, and used as the text's inset inside the bitmap.
        /// </summary>
        protected int _padding;

        private VertexBuffer<TextureVertex> _vertexBuffer;
        private VertexArray<TextureVertex> _vertexArray;
        private Vi _bmpTexture;
        private int _textureId;
        private string _text1;
        private Vi _icon;

        /// <summary>
        /// Set by anything that changes the bitmap content. Consumed by UpdateTexture during
        /// Render.
        /// </summary>
        protected bool _needTextureUpdate;
        private int _x;
        private int _y;
        private int _w;
        private int _h;
        private int _f;
        private int _i;
        private int _ty;
        private int _alpha;
        private IntRectangle _r;
        /// <summary>
        /// Set by anything that moves or resizes the quad. Consumed by UpdateVertexBuffer during
        /// Render.
        /// </summary>
        private bool _needVertexbufferupdate;
        private bool _isInit;

        /// <summary>
        /// Reads the bitmap, so it is only valid after UpdateTexture has created one.
        /// </summary>
        protected int RenderWidth
        {
            get
            {
                return _bmpTexture.Width;
            }
        }


        public virtual int X
        {
            get
            {
                return _x;
            }
            set
            {
                if (value != _x)
                {
                    _needVertexbufferupdate = true;
                    _x = value;
                }
            }
        }

        public virtual int Y
        {
            get
            {
                return _y;
            }
            set
            {
                if (value != _y)
                {
                    _needVertexbufferupdate = true;
                    _y = value;
                }
            }
        }


        public virtual int TopOffset
        {
            get
            {
                return _ty;
            }
            set
            {
                if (value != _ty)
                {
                    _needVertexbufferupdate = true;
                    _ty = value;
                }
            }
        }

        public virtual int Width
        {
            get
            {
                return _w;
            }
            set
            {
                // The stored width includes padding on both sides. With _padding 10, setting 100
                // stores 120. Values outside 0..100000 become 0 before padding is added.
                if (value + 2 * _padding != _w)
                {
                    _needVertexbufferupdate = true;
                    _w = ClampSize(value) + 2 * _padding;
                    _needTextureUpdate = true;
                }
            }
        }
        public virtual int Height
        {
            get
            {
                return _h;
            }
            set
            {
                // Like Width, the stored height includes 2 * _padding, but no size clamp is
                // applied.
                if (value + 2 * _padding != _h)
                {
                    _needVertexbufferupdate = true;
                    _h = value + 2 * _padding;
                }
            }
        }

        public virtual int Alpha
        {
            get
            {
                return _alpha;
            }
            set
            {
                if (value != _alpha)
                {
                    _alpha = value;
                    // Clipped to 0..255 because PrepareBitmap casts it to a byte as the background
                    // alpha.
                    HelperX.Clip(ref _alpha, 0, 255);
                    _needTextureUpdate = true;
                }
            }
        }

        public virtual int FontSize
        {
            get
            {
                return _f;
            }
            set
            {
                if (value != _f)
                {
                    _f = value;
                    _needTextureUpdate = true;
                }
            }
        }

        public virtual int IconSize
        {
            get
            {
                return _i;
            }
            set
            {
                if (value != _i)
                {
                    _needVertexbufferupdate = true;
                    _i = value;
                }
            }
        }

        public virtual DashElementInfos ElementInfos { get; set; }
        public virtual PanelAllign Allign { get; set; }

        private int ClampSize(int a)
        {
            if (a >= 0)
            {
                if (a <= 100000)
                {
                    return a;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                return 0;
            }
        }
        public virtual bool Hidden { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public virtual IntRectangle ViewportSize
        {
            get
            {
                return _r;
            }
            set
            {
                if (value != _r)
                {
                    _r = value;
                    _needTextureUpdate = true;
                    _needVertexbufferupdate = true;
                }
            }
        }
        [Newtonsoft.Json.JsonIgnore]
        public virtual DashElement Element { get; }
        [Newtonsoft.Json.JsonIgnore]
        public virtual List<DashElementInfos> AvailableInfos { get; }
        [Newtonsoft.Json.JsonIgnore]
        public virtual DashPopupDelegate PopupFunc { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public virtual object PopupFuncParams { get; set; }

        public void Init(bool force)
        {
            // Runs the virtual Init once per instance, or again when force is true.
            if (!_isInit | force)
            {
                Init();
                _isInit = true;
            }
        }
        internal virtual void Init()
        {
        }

        public IDashPanel Clone()
        {
            // Requires a public parameterless constructor on the concrete type.
            IDashPanel dashPanel = (IDashPanel)Activator.CreateInstance(GetType());
            CopySettings(this, dashPanel, addPosition: true);
            return dashPanel;
        }
        /// <summary>
        /// Width and Height are not copied. Position is copied only when addPosition is true.
        /// </summary>
        public static void CopySettings(IDashPanel a, IDashPanel b, bool addPosition)
        {
            if (addPosition)
            {
                b.X = a.X;
                b.Y = a.Y;
            }
            b.FontSize = a.FontSize;
            b.IconSize = a.IconSize;
            b.ElementInfos = a.ElementInfos;
            b.Hidden = a.Hidden;
            b.Allign = a.Allign;
            b.Alpha = a.Alpha;
        }

        public virtual bool CanInteract(int x, int y, ref List<object> result)
        {
            if (Hidden || _dontRender)
            {
                return false;
            }
            if (HelperX.IsBetween(x, X, X + Width) && HelperX.IsBetween(y, Y, Y + Height))
            {
                // A hit adds a PanelEx wrapping this panel to result.
                result.Add(new World.PanelEx(this));
                return true;
            }
            return false;
        }

        public async virtual Task RefreshData(params object[] parameter)
        {

        }

        protected void SetText(string a)
        {
            // Only a changed string marks the texture dirty, so repeating the same text does not
            // rebuild it.
            if (a != _text1)
            {
                _text1 = a;
                _needTextureUpdate = true;
            }
        }
        protected void SetIcon(Vi a)
        {
            _icon = a;
            _needTextureUpdate = true;
        }

        private void UpdateTexture()
        {
            // With no viewport size the texture flag stays set, and the next Render retries.
            if (ViewportSize.Width == 0 || ViewportSize.GetHeight() == 0)
            {
                return;
            }
            if (string.IsNullOrEmpty(_text1))
            {
                _text1 = Element.ToString();
            }
            if (_labelRender == null)
            {
                _labelRender = new SharpfontLabelRenderer();
            }

            if (FontSize == 0)
            {
                FontSize = 12;
            }
            // Pixel font size. FontSize 11 with a scale factor of 1.5 gives 16.
            int num = (int)((float)FontSize * QvxApp.Settings.Maps.RenderScaleFactor);
            _labelRender.PrepareScene(num, 0, 0f);
            Vi text = _labelRender.RenderString(_text1, _foreColor);
            
            if (text == null)
            {
                return;
            }
            if (((Enum)Allign).HasFlag((Enum)PanelAllign.DynamicWidth))
            {
                // With text 80 px wide and num 16 this sets 88, which the setter stores as 88 + 2
                // * _padding.
                Width = text.Width + num / 2;
            }
            if (((Enum)Allign).HasFlag((Enum)PanelAllign.DynamicHeight))
            {
                Height = text.Height + num / 4;
            }
            if (Height == 0)
            {
                Height = text.Height;
            }
            if (((Enum)Allign).HasFlag((Enum)PanelAllign.Top))
            {
                // Places the panel against the viewport edge at maximum Y, shifted inward by
                // TopOffset.
                Y = ViewportSize.GetHeight() - Height - TopOffset;
            }
            if (((Enum)Allign).HasFlag((Enum)PanelAllign.Right))
            {
                X = ViewportSize.Width - Width;
            }
            else if (((Enum)Allign).HasFlag((Enum)PanelAllign.CenterHorizontally))
            {
                // With viewport width 800 and panel width 120, X becomes 340.
                X = ViewportSize.Width / 2 - Width / 2;
            }
            PrepareBitmap();
            if (_icon != null)
            {
                _bmpTexture.DrawOverlayAt(_icon, 0, 0, false);
            }
            // The horizontal text offset is centred or 0. The vertical offset is centred,
            // bottom-aligned 2 px above the lower edge, or 1. Padding is added to both.
            int num2 = (((Enum)Allign).HasFlag((Enum)PanelAllign.CenterTextHorizontally) ? ((Width - text.Width) / 2) : 0);
            int num3 = (((Enum)Allign).HasFlag((Enum)PanelAllign.CenterTextVertically) ? ((Height - text.Height) / 2) : (((Enum)Allign).HasFlag((Enum)PanelAllign.AllignTextBottom) ? (Height - text.Height - 2) : 1));
            _bmpTexture.DrawOverlayAt(text, num2 + _padding, num3 + _padding, false);
            // Deletes the previous GL texture before a new one is created from the bitmap.
            ReleaseTexture();
            _textureId = _bmpTexture.CreateTexture(true, false);
            _needTextureUpdate = false;
            debugpaneltextureid = _textureId;
        }
        public static int debugpaneltextureid { get; set; }

        private void PrepareBitmap()
        {
            if (_bmpTexture == null)
            {
                // The bitmap is reused when its size is unchanged and replaced otherwise.
                _bmpTexture = new Vi(Width, Height);
            }
            else if (_bmpTexture.Width != Width || _bmpTexture.Height != Height)
            {
                ReleaseBitmap();
                _bmpTexture = new Vi(Width, Height);
            }
            Pixel<byte> backColor = _backColor;
            // The panel's Alpha replaces the background colour's own alpha.
            backColor.Alpha = (byte)Alpha;
            _bmpTexture.Fill(backColor);
        }

        /// <summary>
        /// Moves the panel by the given deltas and clamps it into the viewport. It then sets the
        /// Right or Top flag when the panel sits exactly on that edge, so UpdateTexture keeps it
        /// pinned there later.
        /// </summary>
        public void Resize(int x, int y)
        {

            X = X + x;
            Y = Y + y;
            ClampPosition();
            Allign = Allign.SetOrClearFlag(PanelAllign.Right, X == ViewportSize.Width - Width);
            Allign = Allign.SetOrClearFlag(PanelAllign.Top, Y == ViewportSize.GetHeight() - Height);
        }

        private void ClampPosition()
        {
            if (X <= 0)
            {
                X = 0;
            }
            else if (X + Width >= ViewportSize.Width)
            {
                X = ViewportSize.Width - Width;
            }
            if (Y <= 0)
            {
                Y = 0;
            }
            // Checked independently of the lower-edge test, so this adjustment wins when the panel
            // is taller than the viewport.
            if (Y + Height >= ViewportSize.GetHeight())
            {
                Y = ViewportSize.GetHeight() - Height;
            }
        }

        private void UpdateVertexBuffer()
        {
            ClampPosition();
            // Corner order matches the indices set in EnsureRenderResources.
            _vertexBuffer.SetPosition(0, new Vector3(X, Y, 0f));
            _vertexBuffer.SetPosition(1, new Vector3(X + Width, Y, 0f));
            _vertexBuffer.SetPosition(2, new Vector3(X + Width, Y + Height, 0f));
            _vertexBuffer.SetPosition(3, new Vector3(X, Y + Height, 0f));
            _vertexArray.Update(_shader);
            _needVertexbufferupdate = false;
        }

        private void EnsureRenderResources()
        {
            Init(force: false);
            if (_shader == null)
            {
                _shader = new ShaderProgram(new ShaderTexture());
            }
            if (_vertexBuffer == null)
            {
                // Each vertex is 20 bytes: 3 position floats at offset 0 and 2 texture floats at
                // offset 12.
                _vertexBuffer = new VertexBuffer<TextureVertex>(20, 4, 2);
                // The v coordinate runs opposite to Y, so bitmap row 0 lands on the Y + Height
                // edge.
                _vertexBuffer.AddVertex(new TextureVertex(new Vector3(X, Y, 0f), new Vector2(0f, 1f)));
                _vertexBuffer.AddVertex(new TextureVertex(new Vector3(X + Width, Y, 0f), new Vector2(1f, 1f)));
                _vertexBuffer.AddVertex(new TextureVertex(new Vector3(X + Width, Y + Height, 0f), new Vector2(1f, 0f)));
                _vertexBuffer.AddVertex(new TextureVertex(new Vector3(X, Y + Height, 0f), new Vector2(0f, 0f)));
                _needVertexbufferupdate = false;
                // The triangle strip 0,3,1,2 forms triangles (0,3,1) and (3,1,2), which together
                // cover the quad.
                _vertexBuffer.SetIndices(new ushort[4] { 0, 3, 1, 2 }, BeginMode.TriangleStrip);
                _vertexArray = new VertexArray<TextureVertex>(_vertexBuffer, new VertexAttribute("vertexPos_in", 3, VertexAttribPointerType.Float, 20, 0, false), new VertexAttribute("vertexTCoord_in", 2, VertexAttribPointerType.Float, 20, 12, false));
                _vertexArray.Update(_shader);
            }
            HelperOGL.CheckGLErrors();
        }

        public void Render(List<Tuple<string, object>> shader_params)
        {
            if (Hidden || _dontRender)
            {
                return;
            }
            EnsureRenderResources();
            _shader.SetUniformVariables(shader_params);
            // The texture is rebuilt before the quad because UpdateTexture can change X, Y, Width
            // or Height. Those setters flag the vertices, so the quad matches the new size in the
            // same frame.
            if (_needTextureUpdate)
            {
                UpdateTexture();
            }
            if (_needVertexbufferupdate)
            {
                UpdateVertexBuffer();
            }
            GL.BindTexture(TextureTarget.Texture2D, _textureId);
            HelperOGL.CheckGLErrors();
            _vertexArray.Render();
        }

        public void Dispose()
        {
            ReleaseBitmap();
            ReleaseTexture();
            // Re-flagging both updates lets a later Render recreate everything from scratch.
            _needTextureUpdate = true;
            _shader?.Dispose();
            _shader = null;
            HelperOGL.DeleteVertexArray(ref _vertexArray);
            _vertexBuffer = null;
            _needVertexbufferupdate = true;
        }

        private void ReleaseBitmap()
        {
            if (_bmpTexture != null)
            {
                _bmpTexture = null;
            }
        }

        protected void ReleaseTexture()
        {
            HelperOGL.DeleteTexture(ref _textureId);
        }

        public DashTextPanel()
        {
            // Its alpha of 200 is overridden at fill time by Alpha, which defaults to 128.
            _backColor = new Pixel<byte>(255, 255, 255, 200);
            _foreColor = Colors.TextColor;
            _padding = 2;
            _alpha = 128;
        }
    }
}
