using System;
using System.Diagnostics;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;

namespace SylaNor.Maps.OTK
{
    /// <summary>
    /// Small OpenGL helpers shared by the renderers: error checks, colour conversion, textures and
    /// vertex arrays.
    /// </summary>
    public static class HelperOGL
    {
        /// <summary>
        /// Reads and clears every pending GL error and writes them to the debug output.
        /// </summary>
        public static void CheckGLErrors()
        {
            ErrorCode error;
            while ((error = GL.GetError()) != ErrorCode.NoError)
                Debug.WriteLine("OpenGL error: " + error);
        }

        /// <summary>
        /// A colour stored as int ARGB (alpha in the top byte) as a GL colour.
        /// </summary>
        public static Color4 ToColor4(int argb)
        {
            return new Color4((byte)(argb >> 16), (byte)(argb >> 8), (byte)argb, (byte)(argb >> 24));
        }

        /// <summary>
        /// RGBA as a vector, the form colour uniforms take.
        /// </summary>
        public static Vector4 ToVector4(Color4 color)
        {
            return new Vector4(color.R, color.G, color.B, color.A);
        }

        public static Vector3 NormalizeVector3(Vector3 v)
        {
            return Vector3.Normalize(v);
        }

        /// <summary>
        /// Pixel layout of a bitmap of bitsPerPixel bits in memory (BGR order).
        /// </summary>
        public static PixelFormat PixelFormatFromBits(int bitsPerPixel)
        {
            switch (bitsPerPixel)
            {
                case 32: return PixelFormat.Bgra;
                case 24: return PixelFormat.Bgr;
                case 8: return PixelFormat.Red;
                default: throw new ArgumentOutOfRangeException(nameof(bitsPerPixel), bitsPerPixel, null);
            }
        }

        /// <summary>
        /// GL storage format of a texture made from a bitmap of bitsPerPixel bits.
        /// </summary>
        public static PixelInternalFormat PixelInternalFormatFromBits(int bitsPerPixel)
        {
            switch (bitsPerPixel)
            {
                case 32: return PixelInternalFormat.Rgba;
                case 24: return PixelInternalFormat.Rgb;
                case 8: return PixelInternalFormat.R8;
                default: throw new ArgumentOutOfRangeException(nameof(bitsPerPixel), bitsPerPixel, null);
            }
        }

        /// <summary>
        /// Binds texture id unless it is already the bound one (lastId), and remembers it.
        /// </summary>
        public static void GetOrBindTexture(int id, ref int lastId)
        {
            if (id == lastId)
                return;
            GL.BindTexture(TextureTarget.Texture2D, id);
            lastId = id;
        }

        /// <summary>
        /// Deletes the texture and sets the id to 0; id 0 is left alone.
        /// </summary>
        public static void DeleteTexture(ref int id)
        {
            if (id == 0)
                return;
            GL.DeleteTexture(id);
            id = 0;
        }

        /// <summary>
        /// Disposes the vertex array with its GL buffers and sets the reference to null.
        /// </summary>
        public static void DeleteVertexArray<T>(ref VertexArray<T> vertexArray) where T : struct
        {
            vertexArray?.Dispose();
            vertexArray = null;
        }

        /// <summary>
        /// Uploads the bitmap as a texture and returns its id; smooth filters linearly, otherwise
        /// the nearest pixel is taken.
        /// </summary>
        public static int LoadTexture(Eto.Drawing.Bitmap bitmap, bool smooth)
        {
            return kG.EtoBitmapConverter.ToRasterImage(bitmap).CreateTexture(smooth);
        }

        /// <summary>
        /// Turns a symbol of size (in pixels) clockwise by angle degrees, for a billboard that is
        /// scaled to size after the turn: the turn is done in pixels, so the symbol keeps its
        /// shape.
        /// </summary>
        public static Matrix2 GetRotationMatrix2(double angle, Eto.Drawing.SizeF size)
        {
            var rotation = Matrix2.CreateRotation((float)(-angle * Math.PI / 180.0));
            if (size.Width == 0 || size.Height == 0)
                return rotation;
            return Matrix2.CreateScale(size.Width, size.Height) * rotation * Matrix2.CreateScale(1 / size.Width, 1 / size.Height);
        }

        private static int _emptyTexture;

        /// <summary>
        /// A 1 x 1 transparent texture, made on first use in the current context, to bind while a
        /// real texture is not ready.
        /// </summary>
        public static int EmptyTexture
        {
            get
            {
                if (_emptyTexture == 0)
                {
                    _emptyTexture = GL.GenTexture();
                    GL.BindTexture(TextureTarget.Texture2D, _emptyTexture);
                    GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, 1, 1, 0, PixelFormat.Bgra, PixelType.UnsignedByte, new byte[4]);
                    GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Nearest);
                    GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Nearest);
                    GL.BindTexture(TextureTarget.Texture2D, 0);
                }
                return _emptyTexture;
            }
        }
    }
}
