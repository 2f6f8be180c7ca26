using Eto.Drawing;
using LanraVia;
using BelviVo;
using SylaNor.Maps.Scene;
using SylaNor.Maps.World;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RgbaImage = kG.RasterImage;

namespace SylaNor.Maps.Source
{
    /// <summary>
    /// Wraps a typed cache of halving copies of one image, so that callers can ask for a region
    /// without knowing the pixel format.
    /// </summary>
    public class BitmapPageCache : IDisposable
    {

        private IBitmapPageCacheX _cache;
        /// <summary>
        /// Unscaled bitmap size
        /// </summary>
        public Size BitmapSize { get; private set; }
        public BitmapPageCache(string imagePath, IMapControlQvx1 mapcontrol, ReportProgressDelegate progress, RepaintDelegate repaint, int minSizeOfImage = 0, int pageSize = 1000)
        {
            try
            {
                IImage image;
                // Only values from 1 to 23 select the second loader. A value of 0 means no minimum
                // was given.
                if (minSizeOfImage != 0 && minSizeOfImage < 24)
                    image = Images.LoadAnyBitmap2(imagePath);
                else
                    image = Images.LoadAnyBitmap(imagePath);

                // update the bmp size field
                this.BitmapSize = new Size(image.Width, image.Height);

                // create typed cache object and pass it here
                if (image is Img32<PixRgb<byte>>)
                {
                    // The second argument is bits per pixel and matches the pixel type: 24 for
                    // RGB, 32 for RGBA and 8 for gray.
                    _cache = new BitmapPageCacheX<PixRgb<byte>>(SmallImage.ToRgbPixels(image), 24, mapcontrol, progress, repaint, pageSize);
                }
                else if (image is Img32<PixRgba<byte>>)
                {
                    _cache = new BitmapPageCacheX<PixRgba<byte>>(SmallImage.ToRgbaPixels(image), 32, mapcontrol, progress, repaint, pageSize);
                }
                else if (image is Img32<PixGray<byte>>)
                {
                    // Any other pixel type creates no cache, so _cache stays null and
                    // getOneImageRect will throw.
                    _cache = new BitmapPageCacheX<PixGray<byte>>(SmallImage.ToGrayPixels(image), 8, mapcontrol, progress, repaint, pageSize);
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Only the reference is released. The cache has no unmanaged resources of its own to free.
        /// </summary>
        public void Dispose()
        {
            _cache = null;
        }

        /// <summary>
        /// Get a page from the cache
        /// </summary>
        /// <param name="relativeArea">the area of the original image (in pixels) to be copied</param>
        /// <param name="factor">out - the scale factor (zoom factor)</param>
        public RgbaImage getOneImageRect(RectangleF relativeArea, bool gray, out double factor)
        {
            return _cache.getImage(relativeArea, gray, out factor);
        }


        /// <summary>
        /// THis is a cache of diffent sizes (widths) of the source images.
        /// As soon as one of the successivley smaller images is 
        /// smaller than a max size we Take this image
        /// </summary>
        private class BitmapPageCacheX<T> : IBitmapPageCacheX
            where T : struct, IPixBase
        {

            /// <summary>
            /// The images shrinked from big to small at factor 2,2
            /// may be non square
            /// </summary>
            private List<T[,]> _pages;


            private Task _bmpTask;
            private int _maxWidthPage;
            private int _bbp;

            public BitmapPageCacheX(T[,] image, int bbp, IMapControlQvx1 mapcontrol, ReportProgressDelegate progress, RepaintDelegate repaint, int pageSize)
            {
                // The index in this list is the shrink level, so entry n is scaled by 1/2^n.
                _pages = new List<T[,]>();   // the number of items in this list is also the level
                _maxWidthPage = pageSize;
                _bbp = bbp;

                // shrink until the width is below max size
                T[,] currentImage = image;
                _pages.Add(currentImage);
                // Each level has half the width and half the height of the level before it, using
                // integer division. Level 0 is always the unscaled image, so _pages is never
                // empty.
                while (currentImage.Width() > _maxWidthPage)
                {
                    int w = currentImage.Width() / 2;
                    int h = currentImage.Height() / 2;
                    T[,] nextImg = ShrinkByHalfWithDigestion(currentImage, w, h);
                    _pages.Add(nextImg);
                    currentImage = nextImg;
                }
            }

            private T[,] ShrinkByHalfWithDigestion(T[,] old, int w, int h)
            {
                T[,] res = new T[h, w];

                using (var src = old.AsImage())
                {
                    var u = PixelAccess.Bgr(src);
                    using (var dest = res.AsImage())
                    {
                        var v = PixelAccess.Bgr(dest);
                        // The smaller image is sampled from the whole larger one in high quality
                        // instead of just dropping every other pixel.
                        DigestiveSampling.Digest(u, v, SamplingMode.HighQuality);
                    }
                }
                return res;
            }
            /// <summary>
            /// get the best image for the area given (pixel coordinates of the original image)
            /// factor gives the shrink factor (1/factor) 
            /// </summary>
            /// <param name="relativeArea"></param>
            public RgbaImage getImage(RectangleF relativeArea, bool gray, out double factor)
            {
                //calc level

                int level = 0;
                factor = 0d;

                // Find the smallest level whose copy of the requested width is at most the page
                // size. Example: width 4000 with page size 1000 gives 4000, 2000, 1000, so level
                // 2.
                while ((int)relativeArea.Width >> level > this._maxWidthPage)
                    level++;


                // Up to two levels past the smallest copy are still served from that copy; a
                // request three or more levels past it returns null and leaves factor at 0.
                if (level >= _pages.Count + 3)
                {
                    return null;
                }

                // Past this point the level is a valid index into _pages, so the crop may be wider
                // than the page size when the request is larger than the smallest copy can cover.
                HelperX.Clip(ref level, 0, _pages.Count - 1);

                // make the image availabele match the relative 
                // area we asked for
                int left = (int)relativeArea.Left >> level;
                // Shifting by level maps original-image pixels onto this page. The fractional part
                // of the area is dropped before the shift.
                int top = (int)relativeArea.Top >> level;
                int width = (int)relativeArea.Width >> level;
                int height = (int)relativeArea.Height >> level;

                T[,] sg = new T[height, width];
                NonFixedPagingWorld.CsharpCopyGrid(_pages[level], sg, new GridOffset(left, top));

                var sgCon = SmallImage.ConvertToRgba(sg);

                // The returned image is 1/2^level of the original size. For example, level 2 gives
                // a factor of 0.25, and the caller scales by the inverse.
                factor = 1d / (1 << level);
                return new RgbaImage(sgCon);
            }
        }

        /// <summary>
        /// A beautyfull interface for generic BitmapPageCache 
        /// </summary>
        interface IBitmapPageCacheX
        {
            RgbaImage getImage(RectangleF area, bool gray, out double factor);
        }
    }
}
