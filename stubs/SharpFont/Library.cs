// Stands in for SharpFont's Library (FreeType binding, not served by a registry). Glyphs are
// drawn with SkiaSharp; the library owns the faces opened with it.
using System;
using System.Collections.Generic;

namespace SharpFont
{
    public class Library : IDisposable
    {
        private readonly List<IDisposable> _owned = new List<IDisposable>();

        public bool IsDisposed { get; private set; }

        internal void Own(IDisposable item)
        {
            if (IsDisposed)
                throw new ObjectDisposedException(nameof(Library));
            _owned.Add(item);
        }

        public void Dispose()
        {
            if (IsDisposed)
                return;
            IsDisposed = true;
            foreach (var item in _owned)
                item.Dispose();
            _owned.Clear();
        }
    }
}
