/*
 * Exposes a raw image buffer as a pointer with width, height and stride, pointer lookup by row or
 * by pixel, and sub-rectangles.
 */
using System;
using System.Security.Cryptography;

namespace kG
{
    public interface IImageShared : IDisposable, IEquatable<IImageShared>
    {
        IntPtr ImageData { get; }
        int Width { get; }
        int Height { get; }
        int Stride { get; }
        SdK Size { get; }
        ColorInfo ColorInfo { get; }
        IntPtr GetData(int x, int y);
        IntPtr GetData(int y);
        IImageShared GetSubRect(IntRectangle rect);
    }
    /// <summary>
    /// Writes the converted pixel into the destination passed by ref, so nothing is returned.
    /// </summary>
    public delegate void PixelConverter<TSource, TDestination>(TSource source, ref TDestination destination) where TSource : struct where TDestination : struct;

}
