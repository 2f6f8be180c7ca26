/*
 * Wraps a two-dimensional array of Pixel<byte>, indexed as [row, column], as an editable raster
 * image that can be built from encoded bytes, an existing array, a blank size or pinned memory.
 * Operations either change Pixels in place, such as flipping, overlay drawing, blending, filling
 * and alpha or colour masking, or return a RasterImage, such as scaling, turning, rotating,
 * warping and cropping, though several return this same instance when there is nothing to change.
 * Geometric work locks the arrays as mCw views and passes BGR PixmapImage wrappers to
 * PixmapTransforms, while per-pixel passes run through ParallelRunner.vgG. The image can also be
 * uploaded as an OpenGL texture, read back from the framebuffer, or encoded to bytes through a
 * temporary file. DrawingExtensions converts between System.Drawing and kG geometry types, and
 * DelegateCache keeps one wrapped delegate per function in a shared concurrent dictionary.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;


namespace kG
{
    /// <summary>
    /// Convencience class to cover the bitmap
    /// </summary>
    public class RasterImage
    {
        /// <summary>
        /// The array is taken as given, rows first and columns second; Width and Height are read
        /// from its bounds on each access, so no size is stored separately.
        /// </summary>
        public RasterImage(global::kG.Pixel<global::System.Byte>[,] pixels)
        {
            global::kG.pya.KLDsXz();
            this.Pixels = pixels;
        }

        public RasterImage(byte[] Bitmap)
        {
            kG.pya.KLDsXz();
            this.Pixels = ImageCodec.Decode(Bitmap);
        }

        /// <summary>
        /// An empty cropRectangle keeps the whole decoded image; otherwise the crop is taken and
        /// then scaled before it replaces Pixels.
        /// </summary>
        public RasterImage(byte[] Bitmap, System.Drawing.Rectangle cropRectangle)
        {
            kG.pya.KLDsXz();
            this.Pixels = ImageCodec.Decode(Bitmap);
            if (!cropRectangle.IsEmpty)
            {
                global::kG.RasterImage cropped = this.Crop(cropRectangle.X, cropRectangle.Y, cropRectangle.Width, cropRectangle.Height);
                // The factor is an integer division of the full width by the crop width: an
                // 800-wide image cropped to 300 gives 800 / 300 = 2, so the result is 600 wide,
                // and a crop wider than half the image gives 1, which ScaleF returns unchanged.
                int factor = this.Width / cropped.Width;
                global::kG.RasterImage scaled = cropped.ScaleF((float)factor);
                this.Pixels = scaled.Pixels;
            }
        }

        public RasterImage(global::System.Runtime.InteropServices.GCHandle pinnedBitmap, int[] pixels, int w, int h,
            bool flipX, bool flipY)
        {
            kG.pya.KLDsXz();
            // The pinned address is read as w by h pixels with a row stride of one pixel size
            // times w, so rows are taken as packed with no padding; the handle and an action that
            // frees it are handed to mCw together with the address.
            mCw<Pixel<byte>> image =
                new mCw<Pixel<byte>>(pinnedBitmap.AddrOfPinnedObject(), w, h, ColorInfo.GetInfo<Pixel<byte>>().GetPixelSize() * w,
                    (object)pinnedBitmap, new Action<object>(handle => ((GCHandle)handle).Free()));
            // ImageArrayConverter.ToArray turns the mCw view into the pixel array, and Flip runs
            // only after Pixels has been set, since it works on this.Pixels.
            this.Pixels = ImageArrayConverter.ToArray(image);
            this.Flip(flipX, flipY);
        }

        public void Flip(bool flipX, bool flipY)
        {
            if (flipX)
            {
                // flipX passes the array through vCo.AHb with sC4.Vertical and keeps the array it
                // returns in place of the old one.
                this.Pixels = vCo.AHb<Pixel<byte>>(this.Pixels, sC4.Vertical);
            }

            if (flipY)
            {
                this.Pixels = eCE.dHn<Pixel<byte>, Pixel<byte>>(this.Pixels, new PixelConverter<Pixel<byte>, Pixel<byte>>(this.SwapRedBlue));
            }
        }

        /// <summary>
        /// Used as a PixelConverter: writes s into d with Red and Blue exchanged, while Green and
        /// Alpha pass through unchanged.
        /// </summary>
        private void SwapRedBlue(Pixel<byte> s, ref Pixel<byte> d)
        {
            d.Blue = s.Red;
            d.Green = s.Green;
            d.Red = s.Blue;
            d.Alpha = s.Alpha;
        }

        /// <summary>
        /// The array is allocated as [y, x], so x is the width and y the height, and every pixel
        /// starts as default(Pixel&lt;byte&gt;).
        /// </summary>
        public RasterImage(int x, int y)
        {
            kG.pya.KLDsXz();
            this.Pixels = new global::kG.Pixel<byte>[y, x];
        }

        /// <summary>
        /// Runs the (x, y) constructor first, so the array exists before Fill writes color into
        /// every pixel.
        /// </summary>
        public RasterImage(int x, int y, Pixel<byte> color)
            : this(x, y)
        {
            kG.pya.KLDsXz();
            this.Fill(color);
        }

        public global::kG.RasterImage Clone()
        {
            // The array that BufferFactory.KHI returns for the current Pixels is wrapped in a new
            // RasterImage.
            return new global::kG.RasterImage(global::kG.BufferFactory.KHI<global::kG.Pixel<byte>>(this.Pixels));
        }

        public void DrawOverlay(global::kG.RasterImage overlay)
        {
            // The target rectangle is this image's full size, so DrawOverlayScaled resizes the
            // overlay to match whenever the sizes differ.
            this.DrawOverlayScaled(overlay, new Eto.Drawing.RectangleF(0f, 0f, (float)this.Width, (float)this.Height));
        }

        public void DrawOverlayAt(global::kG.RasterImage overlay, global::kG.IntPoint pos, bool centered = false)
        {
            this.DrawOverlayAt(overlay, pos.X, pos.Y, centered);
        }

        public void DrawOverlayAt(global::kG.RasterImage overlay, int x, int y, bool centered = false)
        {
            // With centered, the given point becomes the overlay's centre; the halving is integer
            // division, so a 7-wide overlay at x = 10 starts at 10 - 3 = 7.
            if (centered)
            {
                x -= overlay.Width / 2;
                y -= overlay.Height / 2;
            }

            // ApplyPixels clips whatever falls outside this image, and each overlay pixel's Alpha
            // decides whether it is copied, skipped or blended.
            this.ApplyPixels(overlay.Pixels, x, y);
        }

        public void DrawOverlayScaled(global::kG.RasterImage overlay, Eto.Drawing.RectangleF ovR)
        {
            Pixel<byte>[,] overlayToApply;
            // The sizes are compared as floats, so an ovR.Width of 30.5 against a 30-wide overlay
            // still calls Resize, with (int)30.5 = 30, and Resize then returns the same overlay
            // because the size already matches.
            bool resize = overlay.Width != ovR.Width || overlay.Height != ovR.Height;
            if (resize)
            {
                overlayToApply = overlay.Resize((int)ovR.Width, (int)ovR.Height, true).Pixels;
            }
            else
            {
                overlayToApply = overlay.Pixels;
            }

            // The casts truncate toward zero, so a Left of -0.5 becomes 0 and a Left of 2.9
            // becomes 2.
            this.ApplyPixels(overlayToApply, (int)ovR.Left, (int)ovR.Top);
        }

        /// <summary>
        /// sourceIdx and destIdx are flat offsets (row * width + column) into the overlay and this
        /// image, and each clipping step moves them and shrinks the copied region sRegW by sRegH.
        /// Example: a 30x20 overlay at left -5, top 70 on a 100x80 image gives destIdx 7000, sRegH
        /// 10 (since 70 + 20 &gt; 80), sourceIdx 5 and sRegW 25, so overlay columns 5 to 29 of rows
        /// 0 to 9 land on columns 0 to 24 of rows 70 to 79.
        /// </summary>
        private void ApplyPixels(global::kG.Pixel<byte>[,] pixelsToApply, int left, int top)
        {
            int destIdx = 0;
            int imgH = this.Height;
            int imgW = this.Width;
            int sourceIdx = 0;
            int sH = global::kG.BufferFactory.Height<global::kG.Pixel<byte>>(pixelsToApply);
            int sW = global::kG.BufferFactory.Width<global::kG.Pixel<byte>>(pixelsToApply);
            int sRegW = sW;
            int sRegH = sH;
            if (top < 0)
            {
                // A negative top skips that many whole overlay rows, each sW pixels long, and
                // removes them from the row count.
                int topOffset = global::System.Math.Abs(top) * sW;
                sourceIdx += topOffset;
                sRegH -= global::System.Math.Abs(top);
            }
            else if (top > 0)
            {
                int destTop = top * imgW;
                destIdx += destTop;
                // Bottom clipping is checked only for top > 0; when top is 0 or negative, the
                // Height cap further down bounds the row count.
                if (top + sRegH > imgH)
                {
                    sRegH = imgH - top;
                }
            }

            if (left < 0)
            {
                int xSourceOffset = global::System.Math.Abs(left);
                sourceIdx += xSourceOffset;
                sRegW -= xSourceOffset;
            }
            else if (left > 0)
            {
                int xDestLeft = left;
                destIdx += xDestLeft;
                // left is positive here, so sRegW still equals sW, and the width is cut back to
                // what fits right of xDestLeft.
                if (xDestLeft + sW > imgW)
                {
                    sRegW = imgW - xDestLeft;
                }
            }

            // An overlay lying wholly off any side of the image leaves a region of zero or less,
            // and nothing is drawn.
            if (sRegW < 1 || sRegH < 1)
            {
                return;
            }

            // These caps matter when an offset is 0 or negative and the overlay is larger than
            // this image, a case the clipping above leaves unbounded.
            if (sRegH > this.Height)
            {
                sRegH = this.Height;
            }

            if (sRegW > this.Width)
            {
                sRegW = this.Width;
            }

            for (int rH = 0; rH < sRegH; rH++)
            {
                // Row and column are recovered from the flat offsets at the start of each row;
                // both offsets grow by one full row width per pass, so their column parts stay at
                // the starting column.
                int destOffsetY = destIdx / imgW;
                int destOffsetX = destIdx % imgW;
                int sourceOffsetY = sourceIdx / sW;
                int sourceOffsetX = sourceIdx % sW;
                for (int rW = 0; rW < sRegW; rW++)
                {
                    global::kG.Pixel<byte> px = pixelsToApply[sourceOffsetY, sourceOffsetX + rW];
                    // A fully opaque pixel (Alpha == 255) is copied as is. A pixel with Alpha of 0 is
                    // skipped, which leaves the destination unchanged. Anything in between is
                    // blended.
                    if (px.Alpha == byte.MaxValue)
                    {
                        this.Pixels[destOffsetY, destOffsetX + rW] = px;
                    }
                    else if (px.Alpha > 0)
                    {
                        this.Pixels[destOffsetY, destOffsetX + rW] =
                            global::kG.RasterImage.BlendOver(px, this.Pixels[destOffsetY, destOffsetX + rW]);
                    }
                }

                sourceIdx += sW;
                destIdx += imgW;
            }
        }

        /// <summary>
        /// Composites mask over dst, using Alpha as coverage for each. Example: a mask with Red 200
        /// and Alpha 128 over a dst with Red 100 and Alpha 255 gives Red = 200*128/255 +
        /// 100*255*127/65025 = 100 + 49 = 149, and Alpha = 128 + 255*127/255 = 255. Products fit in
        /// int, and the result is truncated to byte.
        /// </summary>
        public static Pixel<byte> BlendOver(Pixel<byte> mask, Pixel<byte> dst)
        {
            // With mask.Alpha 255 the dst term is 0 and mask's colours come through unchanged;
            // with mask.Alpha 0 the result is dst's colours scaled by dst.Alpha / 255.
            return new Pixel<byte>()
            {
                Red = (byte)((int)mask.Red * mask.Alpha / 255 + dst.Red * dst.Alpha * (255 - (int)mask.Alpha) / 65025),
                Green = (byte)((int)mask.Green * mask.Alpha / 255 + dst.Green * dst.Alpha * (255 - (int)mask.Alpha) / 65025),
                Blue = (byte)((int)mask.Blue * mask.Alpha / 255 + dst.Blue * dst.Alpha * (255 - (int)mask.Alpha) / 65025),
                Alpha = (byte)((int)mask.Alpha + dst.Alpha * (255 - (int)mask.Alpha) / 255)
            };
        }

        public void BlendWith(global::kG.RasterImage mask)
        {
            // The delegate reads and writes the pixel at row Qg9 and column AgO of the ThreadRange
            // it is given. This image is passed as BlendOver's mask and the other image as its
            // dst, so this image's pixels are composited over mask's, and mask must be at least as
            // large as this image because it is indexed with this image's coordinates.
            global::kG.ParallelRunner.vgG(new global::System.Action<global::kG.ThreadRange>(thread =>
                {
                    this.Pixels[thread.Qg9, thread.AgO] =
                        global::kG.RasterImage.BlendOver(this.Pixels[thread.Qg9, thread.AgO], mask.Pixels[thread.Qg9, thread.AgO]);
                }),
                global::kG.BufferFactory.Width<global::kG.Pixel<byte>>(this.Pixels),
                global::kG.BufferFactory.Height<global::kG.Pixel<byte>>(this.Pixels));
        }

        /// <summary>
        /// This is a linear mix weighted by src.Alpha. At 255, rt is 0 and src is returned. At 0, rt
        /// is 1 and dst is returned. At 128, the result lies about half way between the two. Alpha
        /// always comes from dst.
        /// </summary>
        public Pixel<byte> Mix(Pixel<byte> src, Pixel<byte> dst)
        {
            // The byte cast truncates: src Red 0, dst Red 255 and src Alpha 128 give rt of about
            // 0.498 and Red 127.
            float rt = 1f - src.Alpha / 255f;
            return new Pixel<byte>()
            {
                Red = (byte)((float)src.Red + rt * ((float)dst.Red - (float)src.Red)),
                Green = (byte)((float)src.Green + rt * ((float)dst.Green - (float)src.Green)),
                Blue = (byte)((float)src.Blue + rt * ((float)dst.Blue - (float)src.Blue)),
                Alpha = dst.Alpha
            };
        }

        /// <summary>
        /// Any exception while saving, reading or deleting makes the method return null rather than
        /// throw.
        /// </summary>
        public byte[] ToBytes(string imgFormat = "png")
        {
            byte[] result;
            try
            {
                // The image is written to a temporary file and read back, so the encoding is
                // whatever ImageCodec.Save chooses for the extension. The hash code in the name keeps
                // different instances from sharing a file name.
                string tempPath =
                    System.IO.Path.Combine(BelviVo.QvxApp.TempDir,
                        lyn.QeBC(1288) + this.GetHashCode().ToString() + lyn.QeBC(1298) + imgFormat.ToLower());
                global::kG.ImageCodec.Save(this.Pixels, tempPath);
                byte[] data = System.IO.File.ReadAllBytes(tempPath);
                System.IO.File.Delete(tempPath);
                result = data;
            }
            catch (global::System.Exception)
            {
                result = (byte[])null;
            }

            return result;
        }

        public void Save(string path = "")
        {
        }

        /// <summary>
        /// When the size already matches or either new dimension is 0, this same instance is
        /// returned instead of a new image, so later changes to the result also change the
        /// original. Any other size goes to ResizeCore, which builds a new image.
        /// </summary>
        public global::kG.RasterImage Resize(int newWidth, int newHeight, bool pixelize = true)
        {
            if (newWidth == this.Width && newHeight == this.Height)
            {
                return this;
            }

            if (newWidth == 0 || newHeight == 0)
            {
                return this;
            }

            return this.ResizeCore(newWidth, newHeight);
        }

        public global::kG.RasterImage Scale(double factor, bool pixelize = true)
        {
            if (factor == 1.0)
            {
                return this;
            }

            // The new dimensions are truncated: a 101x75 image at factor 0.5 becomes 50x37 (50.5
            // and 37.5 cut down), and a factor of 0 reaches Resize with zero sizes and gets this
            // back.
            return this.Resize((int)((double)this.Width * factor), (int)((double)this.Height * factor), true);
        }

        public global::kG.RasterImage ScaleF(float factor)
        {
            if (factor == 1f)
            {
                return this;
            }

            // Same truncation as Scale, but the arithmetic is done in float.
            return this.Resize((int)((float)this.Width * factor), (int)((float)this.Height * factor), true);
        }

        private global::kG.RasterImage ResizeCore(int newWidth, int newHeight)
        {
            // Both pixel arrays are locked as mCw views and wrapped as BGR PixmapImage objects, so
            // PixmapTransforms.Scale can write straight into the new image with X4.Best. The
            // nested using blocks release the target lock before the source lock.
            global::kG.RasterImage newBmp = new global::kG.RasterImage(newWidth, newHeight);
            using (mCw<Pixel<byte>> Imb = kG.BufferFactory.Lock<Pixel<byte>>(Pixels))
            {
                PixmapImage source = PixmapImageFactory.Bgr(Imb);
                using (mCw<Pixel<byte>> Imb2 = kG.BufferFactory.Lock<Pixel<byte>>(newBmp.Pixels))
                {
                    PixmapImage target = PixmapImageFactory.Bgr(Imb2);
                    global::kG.PixmapTransforms.Scale(source, target, X4.Best);
                }
            }

            return newBmp;
        }

        /// <summary>
        /// The image scaled so that its longer side is size pixels.
        /// </summary>
        public global::kG.RasterImage mS(int size)
        {
            // The division is done in double, so an integer size does not truncate the factor: a
            // 400x300 image with size 200 gets factor 0.5 and becomes 200x150.
            return this.Scale((double)size / global::System.Math.Max(this.Width, this.Height));
        }

        /// <summary>
        /// The image turned counter-clockwise by angle degrees in quarter turns (90, 180, 270);
        /// width and height change places for 90 and 270.
        /// </summary>
        public global::kG.RasterImage OY(double angle)
        {
            // Angles round to the nearest quarter turn and are folded into 0 to 3, and the extra +
            // 4 handles negatives: -90 gives -1 % 4 = -1, then 3, the same as 270. Math.Round
            // rounds halves to even, so 45 gives 0 turns and 135 gives 2.
            int turns = ((int)global::System.Math.Round(angle / 90.0) % 4 + 4) % 4;
            if (turns == 0)
            {
                return this;
            }

            int w = this.Width;
            int h = this.Height;
            // For one or three turns the new array has w rows and h columns; for two it keeps the
            // source's shape.
            global::kG.Pixel<byte>[,] turned = turns == 2 ? new global::kG.Pixel<byte>[h, w] : new global::kG.Pixel<byte>[w, h];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    // For one turn, pixel (x, y) lands at row w - 1 - x, column y: in a 3-wide
                    // image the top-left pixel goes to row 2, column 0, the bottom-left corner.
                    if (turns == 1)
                        turned[w - 1 - x, y] = this.Pixels[y, x];
                    else if (turns == 2)
                        turned[h - 1 - y, w - 1 - x] = this.Pixels[y, x];
                    else
                        turned[x, h - 1 - y] = this.Pixels[y, x];
                }
            }

            return new global::kG.RasterImage(turned);
        }

        public global::kG.RasterImage Rotate(double angle)
        {
            // The output keeps the source's width and height whatever the angle, and
            // PixmapTransforms.Rotate fills it from the locked source.
            global::kG.RasterImage newBmp = new global::kG.RasterImage(this.Width, this.Height);
            using (mCw<Pixel<byte>> Imb = kG.BufferFactory.Lock<Pixel<byte>>(Pixels))
            {
                PixmapImage source = PixmapImageFactory.Bgr(Imb);
                using (mCw<Pixel<byte>> Imb2 = kG.BufferFactory.Lock<Pixel<byte>>(newBmp.Pixels))
                {
                    PixmapImage target = PixmapImageFactory.Bgr(Imb2);
                    global::kG.PixmapTransforms.Rotate(source, target, angle);
                }
            }

            return newBmp;
        }

        public global::kG.RasterImage Warp(FloatPoint[] a, FloatPoint[] b)
        {
            global::kG.RasterImage newBmp = new global::kG.RasterImage(this.Width, this.Height);
            using (mCw<Pixel<byte>> Imb = kG.BufferFactory.Lock<Pixel<byte>>(Pixels))
            {
                PixmapImage source = PixmapImageFactory.Bgr(Imb);
                using (mCw<Pixel<byte>> Imb2 = kG.BufferFactory.Lock<Pixel<byte>>(newBmp.Pixels))
                {
                    PixmapImage target = PixmapImageFactory.Bgr(Imb2);
                    // The point arrays a and b are passed straight to PixmapTransforms.Warp, and
                    // the output has the source's size.
                    global::kG.PixmapTransforms.Warp(source, target, a, b);
                }
            }

            return newBmp;
        }

        public global::kG.RasterImage Crop(int left, int top, int width, int height)
        {
            // The source is locked only over rect, and ImageCopier.Copy moves that region into a
            // new image of the same width and height.
            global::kG.IntRectangle rect = new global::kG.IntRectangle(left, top, width, height);
            global::kG.RasterImage cropped = new global::kG.RasterImage(rect.Width, rect.GetHeight());
            using (mCw<Pixel<byte>> Imb = kG.BufferFactory.Lock<Pixel<byte>>(Pixels, rect))
            using (mCw<Pixel<byte>> Imb2 = kG.BufferFactory.Lock<Pixel<byte>>(cropped.Pixels))
            {
                kG.ImageCopier.Copy<Pixel<byte>>(Imb, Imb2);
            }

            return cropped;
        }

        public void Fill(Eto.Drawing.Color v)
        {
            // The Color's Bb, Gb, Rb and Ab values are each cast to byte and passed to the
            // Pixel<byte> constructor in that order.
            kG.BufferFactory.Fill<Pixel<byte>>(Pixels, new Pixel<byte>((byte)v.Bb, (byte)v.Gb, (byte)v.Rb, (byte)v.Ab));
        }

        public bool IsBlank
        {
            get
            {
                // True only when every channel of every pixel is 0, so a fully transparent pixel
                // that still holds colour counts as not blank; an image with no pixels is blank.
                global::kG.Pixel<byte>[,] pixs = this.Pixels;
                int maxY = pixs.GetUpperBound(0);
                int maxX = pixs.GetUpperBound(1);
                for (int y = pixs.GetLowerBound(0); y <= maxY; y++)
                {
                    for (int x = pixs.GetLowerBound(1); x <= maxX; x++)
                    {
                        global::kG.Pixel<byte> px = pixs[y, x];
                        if (px.Alpha != 0 || px.Red != 0 || px.Green != 0 || px.Blue != 0)
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
        }

        public void Fill(Pixel<byte> color)
        {
            kG.BufferFactory.Fill<Pixel<byte>>(Pixels, color);
        }

        /// <summary>
        /// Whether a pixel lets what lies below show through (Alpha below 255).
        /// </summary>
        public bool LxY()
        {
            // Returns at the first pixel whose Alpha is below 255; an image with no pixels gives
            // false.
            global::kG.Pixel<byte>[,] pixs = this.Pixels;
            int maxY = pixs.GetUpperBound(0);
            int maxX = pixs.GetUpperBound(1);
            for (int y = 0; y <= maxY; y++)
            {
                for (int x = 0; x <= maxX; x++)
                {
                    if (pixs[y, x].Alpha != byte.MaxValue)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// A copy of the pixels as bytes in the order red, green, blue, alpha, row by row. Changing
        /// the copy does not change the image.
        /// </summary>
        public byte[] PixelBytesRGBA()
        {
            int w = this.Width;
            int h = this.Height;
            // Each pixel takes four bytes, so a 3x2 image gives 24 bytes, and pixel (x, y) starts
            // at index (y * w + x) * 4.
            byte[] bytes = new byte[w * h * 4];
            int i = 0;
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    global::kG.Pixel<byte> px = this.Pixels[y, x];
                    bytes[i++] = px.Red;
                    bytes[i++] = px.Green;
                    bytes[i++] = px.Blue;
                    bytes[i++] = px.Alpha;
                }
            }

            return bytes;
        }

        /// <summary>
        /// The source's pixels replace this image's from its top left corner, without blending.
        /// </summary>
        public void CopyFrom(global::kG.RasterImage source)
        {
            this.CopyFrom(source, new Eto.Drawing.Rectangle(0, 0, source.Width, source.Height));
        }

        /// <summary>
        /// The source's pixels replace this image's within rect, without blending; what falls
        /// outside this image is left out.
        /// </summary>
        public void CopyFrom(global::kG.RasterImage source, Eto.Drawing.Rectangle rect)
        {
            // Only the overlap of rect and source is copied, and destination coordinates outside
            // this image are skipped one at a time. Example: rect (-2, 0, 5, 5) with a 5x5 source
            // skips source columns 0 and 1 and puts columns 2 to 4 at x 0 to 2.
            int w = global::System.Math.Min(rect.Width, source.Width);
            int h = global::System.Math.Min(rect.Height, source.Height);
            for (int y = 0; y < h; y++)
            {
                int dy = rect.Y + y;
                if (dy < 0 || dy >= this.Height)
                {
                    continue;
                }

                for (int x = 0; x < w; x++)
                {
                    int dx = rect.X + x;
                    if (dx >= 0 && dx < this.Width)
                    {
                        this.Pixels[dy, dx] = source.Pixels[y, x];
                    }
                }
            }
        }

        public void LimitAlpha(byte alpha)
        {
            // Each pixel is checked and changed in place through ParallelRunner.vgG over this
            // image's width and height.
            global::kG.ParallelRunner.vgG(new global::System.Action<global::kG.ThreadRange>(thread =>
                {
                    // Pixels with Alpha of 0 stay as they are. Any other pixel has its Alpha capped at
                    // alpha, and its other channels are left alone.
                    if (this.Pixels[thread.Qg9, thread.AgO].Alpha != 0 &&
                        this.Pixels[thread.Qg9, thread.AgO].Alpha > alpha)
                    {
                        this.Pixels[thread.Qg9, thread.AgO].Alpha = alpha;
                    }
                }),
                global::kG.BufferFactory.Width<global::kG.Pixel<byte>>(this.Pixels),
                global::kG.BufferFactory.Height<global::kG.Pixel<byte>>(this.Pixels));
        }

        public void MakeTransparent(global::System.Collections.Generic.List<global::kG.Pixel<byte>> colors)
        {
            // Only fully opaque pixels are tested, each against the entries of colors through
            // cT5.a7O until one matches, so an empty list changes nothing.
            global::kG.ParallelRunner.vgG(new global::System.Action<global::kG.ThreadRange>(thread =>
                {
                    global::kG.Pixel<byte> pixel = this.Pixels[thread.Qg9, thread.AgO];
                    if (pixel.Alpha != byte.MaxValue)
                    {
                        return;
                    }

                    if (colors.Any(c => global::kG.cT5.a7O(pixel, c)))
                    {
                        // Only Alpha is cleared, so the colour channels of the pixel remain.
                        this.Pixels[thread.Qg9, thread.AgO].Alpha = 0;
                    }
                }),
                global::kG.BufferFactory.Width<global::kG.Pixel<byte>>(this.Pixels),
                global::kG.BufferFactory.Height<global::kG.Pixel<byte>>(this.Pixels));
        }

        public void ApplyColorMask(int mask, int? dest)
        {
            // mask and dest are turned into pixels by Pixel<byte>.y7v once, before the parallel
            // pass, and a null dest is passed to y7v as 0.
            global::kG.Pixel<byte> maskColor = global::kG.Pixel<byte>.y7v(mask);
            global::kG.Pixel<byte> destColor = global::kG.Pixel<byte>.y7v((dest != null) ? dest.Value : 0);
            global::kG.ParallelRunner.vgG(new global::System.Action<global::kG.ThreadRange>(thread =>
                {
                    global::kG.Pixel<byte> dst = this.Pixels[thread.Qg9, thread.AgO];
                    // Pixels with a nonzero Alpha get the mask bits ORed into every channel. Pixels
                    // with Alpha of 0 are replaced by destColor, but only when destColor itself has
                    // a nonzero Alpha.
                    if (dst.Alpha != 0)
                    {
                        dst.Blue |= maskColor.Blue;
                        dst.Green |= maskColor.Green;
                        dst.Red |= maskColor.Red;
                        dst.Alpha |= maskColor.Alpha;
                    }
                    else if (destColor.Alpha != 0)
                    {
                        dst.Blue = destColor.Blue;
                        dst.Green = destColor.Green;
                        dst.Red = destColor.Red;
                        dst.Alpha = destColor.Alpha;
                    }

                    this.Pixels[thread.Qg9, thread.AgO] = dst;
                }),
                global::kG.BufferFactory.Width<global::kG.Pixel<byte>>(this.Pixels),
                global::kG.BufferFactory.Height<global::kG.Pixel<byte>>(this.Pixels));
        }

        public int CreateTexture(bool smooth, bool newT = false)
        {
            // A texture name of 0 from GenTexture is requested a second time.
            int texture = global::OpenTK.Graphics.OpenGL.GL.GenTexture();
            if (texture == 0)
            {
                texture = global::OpenTK.Graphics.OpenGL.GL.GenTexture();
            }

            global::OpenTK.Graphics.OpenGL.GL.BindTexture(global::OpenTK.Graphics.OpenGL.TextureTarget.Texture2D,
                texture);
            float maxAF;
            // The anisotropic filtering level is set to the maximum that the driver reports.
            global::OpenTK.Graphics.OpenGL.GL.GetFloat(
                (global::OpenTK.Graphics.OpenGL.GetPName)global::OpenTK.Graphics.OpenGL.ExtTextureFilterAnisotropic.MaxTextureMaxAnisotropyExt,
                out maxAF);
            global::OpenTK.Graphics.OpenGL.GL.TexParameter(global::OpenTK.Graphics.OpenGL.TextureTarget.Texture2D,
                (global::OpenTK.Graphics.OpenGL.TextureParameterName)global::OpenTK.Graphics.OpenGL.ExtTextureFilterAnisotropic.TextureMaxAnisotropyExt,
                maxAF);
            // smooth chooses Linear or Nearest, and the same value is used for both magnification
            // and minification.
            int filter = smooth
                ? (int)global::OpenTK.Graphics.OpenGL.TextureMinFilter.Linear
                : (int)global::OpenTK.Graphics.OpenGL.TextureMinFilter.Nearest;
            global::OpenTK.Graphics.OpenGL.GL.TexParameter(global::OpenTK.Graphics.OpenGL.TextureTarget.Texture2D,
                global::OpenTK.Graphics.OpenGL.TextureParameterName.TextureMagFilter, filter);
            global::OpenTK.Graphics.OpenGL.GL.TexParameter(global::OpenTK.Graphics.OpenGL.TextureTarget.Texture2D,
                global::OpenTK.Graphics.OpenGL.TextureParameterName.TextureMinFilter, filter);
            // Both texture axes clamp to the edge, so sampling near the border does not wrap
            // around to the opposite side.
            global::OpenTK.Graphics.OpenGL.GL.TexParameter(global::OpenTK.Graphics.OpenGL.TextureTarget.Texture2D,
                global::OpenTK.Graphics.OpenGL.TextureParameterName.TextureWrapS,
                (int)global::OpenTK.Graphics.OpenGL.TextureWrapMode.ClampToEdge);
            global::OpenTK.Graphics.OpenGL.GL.TexParameter(global::OpenTK.Graphics.OpenGL.TextureTarget.Texture2D,
                global::OpenTK.Graphics.OpenGL.TextureParameterName.TextureWrapT,
                (int)global::OpenTK.Graphics.OpenGL.TextureWrapMode.ClampToEdge);
            // The pixel array stays locked only while TexImage2D uploads it as 32-bit data with
            // unsigned bytes per channel.
            using (mCw<Pixel<byte>> Imb = kG.BufferFactory.Lock<Pixel<byte>>(Pixels))
            {
                global::OpenTK.Graphics.OpenGL.GL.TexImage2D(
                    global::OpenTK.Graphics.OpenGL.TextureTarget.Texture2D, 0,
                    SylaNor.Maps.OTK.HelperOGL.PixelInternalFormatFromBits(32),
                    this.Width, this.Height, 0, SylaNor.Maps.OTK.HelperOGL.PixelFormatFromBits(32),
                    global::OpenTK.Graphics.OpenGL.PixelType.UnsignedByte, Imb.ImageData);
            }

            // The new texture is still bound to Texture2D when its name is returned.
            return texture;
        }

        public static global::kG.RasterImage FromFrameBuffer(int width, int height)
        {
            // ReadPixels reads width by height pixels starting at the framebuffer's lower-left
            // corner into the locked buffer of a new image.
            global::kG.RasterImage bmp = new global::kG.RasterImage(width, height);
            using (mCw<Pixel<byte>> Imb = kG.BufferFactory.Lock<Pixel<byte>>(bmp.Pixels))
            {
                global::OpenTK.Graphics.OpenGL.GL.ReadPixels(0, 0, width, height,
                    SylaNor.Maps.OTK.HelperOGL.PixelFormatFromBits(32),
                    global::OpenTK.Graphics.OpenGL.PixelType.UnsignedByte, Imb.ImageData);
            }

            // OpenGL returns the bottom row first, so the array is passed through vCo.AHb with
            // sC4.Vertical, as Flip does for flipX, and the result is wrapped in another
            // RasterImage.
            global::kG.RasterImage result = new global::kG.RasterImage(global::kG.vCo.AHb<global::kG.Pixel<byte>>(bmp.Pixels, sC4.Vertical));
            return result;
        }

        public global::kG.RasterImage Resample(int newWidth, int newHeight, bool pixelize = true)
        {
            if (newWidth == this.Width && newHeight == this.Height)
            {
                return this;
            }

            // When pixelize is true, the hand-written bilinear path is used. Otherwise GridResampler.Resample does
            // the resampling.
            if (pixelize)
            {
                return this.ResizeBilinear(newWidth, newHeight);
            }

            // GridResampler.Resample gets the target size as an SdK and Xe.Default, and its array
            // becomes a new RasterImage.
            return new global::kG.RasterImage(GridResampler.Resample<Pixel<byte>>(this.Pixels, new global::kG.SdK(newWidth, newHeight), Xe.Default));
        }

        private global::kG.RasterImage ResizeBilinear(int newWidth, int newHeight)
        {
            if (newWidth == this.Width && newHeight == this.Height)
            {
                return this;
            }

            global::kG.RasterImage newBmp = new global::kG.RasterImage(newWidth, newHeight);
            // The ratios use Width - 1 and Height - 1 so that x + 1 and y + 1 stay inside the
            // source: with Width 4 and newWidth 8, xRatio is 0.375, and the last column j = 7 maps
            // to 2.625, so x = 2, x_diff = 0.625 and columns 2 and 3 are read.
            float xRatio = (float)(this.Width - 1) / (float)newWidth;
            float yRatio = (float)(this.Height - 1) / (float)newHeight;
            for (int i = 0; i < newHeight; i++)
            {
                for (int j = 0; j < newWidth; j++)
                {
                    int x = (int)(xRatio * (float)j);
                    int y = (int)(yRatio * (float)i);
                    float x_diff = xRatio * (float)j - (float)x;
                    float y_diff = yRatio * (float)i - (float)y;
                    global::kG.Pixel<byte> a = this.Pixels[y, x];
                    global::kG.Pixel<byte> b = this.Pixels[y, x + 1];
                    global::kG.Pixel<byte> c = this.Pixels[y + 1, x];
                    global::kG.Pixel<byte> d = this.Pixels[y + 1, x + 1];
                    // Each colour channel is a weighted sum of the four neighbours, where the
                    // weights add up to 1, while Alpha is copied from the top-left neighbour a
                    // without being interpolated.
                    global::kG.Pixel<byte> pixel =
                        new global::kG.Pixel<byte>
                        {
                            Red = (byte)((float)a.Red * (1f - x_diff) * (1f - y_diff) +
                                         (float)b.Red * x_diff * (1f - y_diff) +
                                         (float)c.Red * y_diff * (1f - x_diff) +
                                         (float)d.Red * (x_diff * y_diff)),
                            Green = (byte)((float)a.Green * (1f - x_diff) * (1f - y_diff) +
                                         (float)b.Green * x_diff * (1f - y_diff) +
                                         (float)c.Green * y_diff * (1f - x_diff) +
                                         (float)d.Green * (x_diff * y_diff)),
                            Blue = (byte)((float)a.Blue * (1f - x_diff) * (1f - y_diff) +
                                         (float)b.Blue * x_diff * (1f - y_diff) +
                                         (float)c.Blue * y_diff * (1f - x_diff) +
                                         (float)d.Blue * (x_diff * y_diff)),
                            Alpha = a.Alpha
                        };
                    newBmp.Pixels[i, j] = pixel;
                }
            }

            return newBmp;
        }

        private global::kG.RasterImage ResizeBilinearParallel(int newWidth, int newHeight)
        {
            if (newWidth == this.Width && newHeight == this.Height)
            {
                return this;
            }

            // Uses the same bilinear weights as ResizeBilinear but runs them through
            // ParallelRunner.vgG, with newHeight and newWidth passed as the extent.
            global::kG.RasterImage resized = new global::kG.RasterImage(newWidth, newHeight);
            float xRatio = (float)(this.Width - 1) / (float)newWidth;
            float yRatio = (float)(this.Height - 1) / (float)newHeight;
            global::kG.ParallelRunner.vgG(new global::System.Action<global::kG.ThreadRange>(thread =>
            {
                int xCoord = thread.AgO;
                int yCoord = thread.Qg9;
                int ox = (int)(xRatio * (float)yCoord);
                int oy = (int)(yRatio * (float)xCoord);
                float x_diff = xRatio * (float)yCoord - (float)ox;
                float y_diff = yRatio * (float)xCoord - (float)oy;
                global::kG.Pixel<byte> A = this.Pixels[oy, ox];
                global::kG.Pixel<byte> B = this.Pixels[oy, ox + 1];
                global::kG.Pixel<byte> C = this.Pixels[oy + 1, ox];
                global::kG.Pixel<byte> D = this.Pixels[oy + 1, ox + 1];
                global::kG.Pixel<byte> pixel =
                    new global::kG.Pixel<byte>
                    {
                        Red = (byte)((float)A.Red * (1f - x_diff) * (1f - y_diff) +
                                     (float)B.Red * x_diff * (1f - y_diff) +
                                     (float)C.Red * y_diff * (1f - x_diff) + (float)D.Red * (x_diff * y_diff)),
                        Green = (byte)((float)A.Green * (1f - x_diff) * (1f - y_diff) +
                                     (float)B.Green * x_diff * (1f - y_diff) +
                                     (float)C.Green * y_diff * (1f - x_diff) + (float)D.Green * (x_diff * y_diff)),
                        Blue = (byte)((float)A.Blue * (1f - x_diff) * (1f - y_diff) +
                                     (float)B.Blue * x_diff * (1f - y_diff) +
                                     (float)C.Blue * y_diff * (1f - x_diff) + (float)D.Blue * (x_diff * y_diff)),
                        Alpha = A.Alpha
                    };
                resized.Pixels[xCoord, yCoord] = pixel;
            }), newHeight, newWidth);
            return resized;
        }

        /// <summary>
        /// Setting Pixels swaps in a new array, and Width and Height follow at once because they
        /// read that array's bounds each time.
        /// </summary>
        public global::kG.Pixel<byte>[,] Pixels
        {
            get { return this.pixels; }
            set { this.pixels = value; }
        }

        public int Width
        {
            get { return kG.BufferFactory.Width<Pixel<byte>>(this.Pixels); }
        }

        public int Height
        {
            get { return global::kG.BufferFactory.Height<global::kG.Pixel<byte>>(this.Pixels); }
        }

        public int BytesPerPixel
        {
            // Fixed at 4, matching the four byte channels that PixelBytesRGBA writes for each
            // pixel.
            get { return 4; }
        }

        private global::kG.Pixel<byte>[,] pixels;
    }

    /// <summary>
    /// Converts in both directions between System.Drawing points, rectangles and sizes and the kG
    /// geometry types, copying coordinates one field at a time; IntRectangle and SdK heights come
    /// from GetHeight(), and fdj's from klY().
    /// </summary>
    public static class DrawingExtensions
    {
        public static IntPoint ToIntPoint(this Point which)
        {
            return new IntPoint(which.X, which.Y);
        }
        public static FloatPoint ToFloatPoint(this PointF which)
        {
            return new FloatPoint(which.X, which.Y);
        }
        public static Point ToDrawingPoint(this IntPoint which)
        {
            return new Point(which.X, which.Y);
        }
        public static PointF ToDrawingPointF(this FloatPoint which)
        {
            return new PointF(which.X, which.Y);
        }
        public static IntRectangle ToIntRect(this Rectangle which)
        {
            return new IntRectangle(which.X, which.Y, which.Width, which.Height);
        }
        public static Rectangle ToDrawingRectangle(this IntRectangle which)
        {
            return new Rectangle(which.X, which.Y, which.Width, which.GetHeight());
        }
        public static RectangleF ToDrawingRectangleF(this FloatRectangle which)
        {
            return new RectangleF(which.X, which.Y, which.Width, which.GetHeight());
        }
        public static FloatRectangle ToFloatRect(this RectangleF which)
        {
            return new FloatRectangle(which.X, which.Y, which.Width, which.Height);
        }
        public static SdK ToIntSize(this Size which)
        {
            return new SdK(which.Width, which.Height);
        }
        public static Size ToDrawingSize(this SdK which)
        {
            return new Size(which.Width, which.GetHeight());
        }
        public static SizeF ToDrawingSizeF(this fdj which)
        {
            return new SizeF(which.Width, which.klY());
        }
        public static fdj ToFloatSize(this SizeF which)
        {
            return new fdj(which.Width, which.Height);
        }
    }
    
    /// <summary>
    /// Stores one wrapper delegate per original delegate: the first Call with a given function
    /// stores what the matching GGO method builds from it, and later calls with an equal delegate
    /// reuse the stored wrapper and invoke it with the arguments.
    /// </summary>
    internal class DelegateCache
    {
        static DelegateCache()
        {
            pya.KLDsXz();
            // The static constructor creates the shared Instance once, before the class is first
            // used.
            DelegateCache.Instance = new DelegateCache();
        }
        public DelegateCache()
        {
            pya.KLDsXz();
            this.cache = new ConcurrentDictionary<Delegate, Delegate>();
        }
        public TResult Call<TResult>(Func<TResult> function)
        {
            // Keys compare by delegate equality (same method and same target), so a lambda that
            // captures locals gets a new closure target each time it is evaluated, and with it a
            // separate entry. Under contention GetOrAdd may run the factory more than once, but
            // only one result is stored. The cast succeeds only if the GGO method returns a
            // delegate of the same Func type.
            return ((Func<TResult>)this.cache.GetOrAdd(function,
                new Func<Delegate, Delegate>(d => GGO.hx3<TResult>(function))))();
        }
        public TResult Call<T, TResult>(Func<T, TResult> function, T arg)
        {
            return ((Func<T, TResult>)this.cache.GetOrAdd(function,
                new Func<Delegate, Delegate>(d => GGO.axz<T, TResult>(function))))(arg);
        }
        public TResult Call<T1, T2, TResult>(Func<T1, T2, TResult> function, T1 arg1, T2 arg2)
        {
            return ((Func<T1, T2, TResult>)this.cache.GetOrAdd(function,
                new Func<Delegate, Delegate>(d => GGO.W0h<T1, T2, TResult>(function))))(arg1, arg2);
        }
        public TResult Call<T1, T2, T3, TResult>(Func<T1, T2, T3, TResult> function, T1 arg1, T2 arg2, T3 arg3)
        {
            return ((Func<T1, T2, T3, TResult>)this.cache.GetOrAdd(function,
                new Func<Delegate, Delegate>(d => GGO.T0e<T1, T2, T3, TResult>(function))))(arg1, arg2, arg3);
        }
        public TResult Call<T1, T2, T3, T4, TResult>(Func<T1, T2, T3, T4, TResult> function, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
        {
            return ((Func<T1, T2, T3, T4, TResult>)this.cache.GetOrAdd(function,
                new Func<Delegate, Delegate>(d => GGO.s0x<T1, T2, T3, T4, TResult>(function))))(arg1, arg2, arg3, arg4);
        }

        public static readonly DelegateCache Instance;

        private readonly ConcurrentDictionary<Delegate, Delegate> cache;
    }
}
