using System;

namespace SylaNor.Maps.Source
{
    /// <summary>
    /// An image of some pixel type, as Images loads it.
    /// </summary>
    public interface IImage : IDisposable
    {
        int Width { get; }
        int Height { get; }
    }
}
